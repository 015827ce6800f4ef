/*
 * Builds monitoring session folders by hand, record by record, and checks how EventReader decodes
 * them. The cases are batches across .mev files, lookup of process paths, a truncated record being
 * dropped, and refusal of an unsupported format or a record with a differing completion byte.
 * Record wraps a payload from Payload in the common header, and Marker builds the session's
 * opening record carrying the format number. WriteMev concatenates records into one file of the
 * session folder, which each test instance creates and Dispose deletes.
 */
using System;
using System.IO;
using System.Text;
using RennoLix.RTX64;
using RennoLix.RTX64.Monitor;
using Xunit;

namespace RennoLix.RTX64.Tests
{
    /// <summary>
    /// EventReader on session folders written here in the layout its own decoder reads (format 1005).
    /// </summary>
    public class EventReaderTests : IDisposable
    {
        /// <summary>
        /// A GUID suffix keeps each test instance's session folder apart.
        /// </summary>
        private readonly string _session = Path.Combine(Path.GetTempPath(), "mon-" + Guid.NewGuid().ToString("N"));

        public EventReaderTests()
        {
            Directory.CreateDirectory(_session);
        }

        public void Dispose()
        {
            Directory.Delete(_session, true);
        }

        // The 40-byte common header, then the payload; ValidBytes covers both.
        private static byte[] Record(MF_EVENT_KIND kind, byte[] payload, byte writeComplete = 171)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // The completion byte, a zero byte, then the 16-bit total length. A 16-byte
            // context-switch payload, for example, gives 56.
            w.Write(writeComplete); w.Write((byte)0); w.Write((ushort)(40 + payload.Length));
            // The header fields add up to 40 bytes (1+1+2+4+8+4+4+4+4+8). The timestamp is 1000
            // plus the kind's numeric value; the context switch is read back with 1002, so its
            // kind value is 2.
            w.Write((uint)kind); w.Write(1000UL + (ulong)kind); w.Write(5); w.Write(7u); w.Write(1u); w.Write(0u); w.Write(0UL);
            w.Write(payload);
            return ms.ToArray();
        }

        private static byte[] Payload(Action<BinaryWriter> write)
        {
            var ms = new MemoryStream();
            write(new BinaryWriter(ms));
            return ms.ToArray();
        }

        private static byte[] Marker(uint version) => Record(MF_EVENT_KIND.MF_EVENT_KIND_MARKER, Payload(w =>
        {
            // Marker payload: the marker kind, a zero int, then two 64-bit values, of which the
            // second is read back as TSCFrequency. After that come a four-byte ASCII tag, the
            // format version, then 6 and 2, read back as the Windows and RTSS processor counts.
            w.Write((int)MonitorMarkerKind.MARKER_KIND_MONITORING_STARTED); w.Write(0); w.Write(123UL); w.Write(3000000000UL);
            w.Write(Encoding.ASCII.GetBytes("FLIZ")); w.Write(version); w.Write(6u); w.Write(2u);
        }));

        private static void Chars(BinaryWriter w, string s, int count)
        {
            // Pads with NULs to count characters and writes UTF-16, so a field takes 2 × count
            // bytes: 520 for the 260-character path.
            w.Write(Encoding.Unicode.GetBytes(s.PadRight(count, '\0')));
        }

        private void WriteMev(string name, params byte[][] records)
        {
            // File.Create overwrites, so a test can rewrite 0001.mev for a second case.
            using (var f = File.Create(Path.Combine(_session, name)))
            {
                foreach (byte[] r in records)
                {
                    f.Write(r, 0, r.Length);
                }
            }
        }

        [Fact]
        public void ReadEvents_DecodesEachKindInBatchesAcrossTheSessionFiles()
        {
            // The marker and a context switch go in the first file and two records in the second,
            // so reading has to cross from one file to the next.
            WriteMev("0001.mev", Marker(1005),
                Record(MF_EVENT_KIND.MF_EVENT_KIND_CONTEXTSWITCH, Payload(w => { w.Write(11); w.Write(12); w.Write(21u); w.Write(22u); })));
            WriteMev("0002.mev",
                Record(MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM, Payload(w => { w.Write(42u); w.Write(3u); w.Write(new byte[] { 1, 2, 3, 0 }); })),
                Record(MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_CREATE, Payload(w =>
                {
                    Chars(w, @"C:\rt\app.rtss", 260); Chars(w, "app.rtss -x", 256);
                    // Process ID 9 is later found in the PID map, and 0x77 is read back as Handle.
                    w.Write(9u); w.Write(90u); w.Write(0x4UL); w.Write(2u); w.Write(true); w.Write((byte)0); w.Write((ushort)1);
                    w.Write(0u); w.Write(0u); w.Write(0x77UL);
                    w.Write(0UL); w.Write(0UL); w.Write(0u); w.Write(0u); w.Write(new byte[6]);
                })));
            // rtpidmap.dat: 265-byte records, a PID and a NUL-padded UTF-8 path.
            File.WriteAllBytes(Path.Combine(_session, "rtpidmap.dat"),
                Payload(w => { w.Write(3u); w.Write(Encoding.UTF8.GetBytes(@"C:\rt\old.rtss".PadRight(261, '\0'))); }));

            // Opened by the path of the second file, yet the first batch begins with the marker
            // from 0001.mev, so the reader covers the whole folder.
            using (var reader = EventReader.GetEventReader(Path.Combine(_session, "0002.mev")))
            {
                // A batch of two ends after the first file's two records.
                MonitorEvent[] first = reader.ReadEvents(2);
                var marker = Assert.IsType<MonitorEventMarker>(first[0]);
                Assert.Equal((1005u, 2u, 6u, 3000000000UL), (reader.SessionVersion, marker.RtssProcessorCount, marker.WindowsProcessorCount, marker.TSCFrequency));
                var cs = Assert.IsType<MonitorEventContextSwitch>(first[1]);
                Assert.Equal((11, 12, 21u, 22u, 1002UL), (cs.OldThreadID, cs.NewThreadID, cs.OldProcessID, cs.NewProcessID, cs.TimeStampCounter));
                Assert.Equal(2, first.Length);

                // Ten are asked for and only the two left are returned.
                MonitorEvent[] rest = reader.ReadEvents(10);
                Assert.Equal(2, rest.Length);
                var custom = Assert.IsType<MonitorEventCustom>(rest[0]);
                Assert.Equal((42u, 3u), (custom.UserKind, custom.Size));
                Assert.Equal(new byte[] { 1, 2, 3 }, custom.Data);
                var pc = Assert.IsType<MonitorEventProcessCreate>(rest[1]);
                Assert.Equal((@"C:\rt\app.rtss", "app.rtss -x", 9u, 0x77UL), (pc.ExecutablePath, pc.CommandLine, pc.ProcessID, pc.Handle));

                // The map holds the file's entry and the process created in the session.
                Assert.Equal(@"C:\rt\old.rtss", reader.GetProcessPathnameByPID(3));
                Assert.Equal(@"C:\rt\app.rtss", reader.GetProcessPathnameByPID(9));
            }
        }

        [Fact]
        public void ReadEvents_DropsARecordCutShortAndGoesOnInTheNextFile()
        {
            byte[] cut = Record(MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM, Payload(w => { w.Write(7u); w.Write(4u); w.Write(new byte[4]); }));
            // Cut to 20 bytes, half of the 40-byte header. The record is dropped and reading goes
            // on in 0002.mev.
            Array.Resize(ref cut, 20);
            WriteMev("0001.mev", Marker(1005), cut);
            WriteMev("0002.mev", Record(MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM, Payload(w => { w.Write(42u); w.Write(3u); w.Write(new byte[] { 1, 2, 3, 0 }); })));

            using (var reader = new EventReader(_session))
            {
                MonitorEvent[] events = reader.ReadEvents(10);
                Assert.Equal(2, events.Length);
                Assert.IsType<MonitorEventMarker>(events[0]);
                Assert.Equal(42u, Assert.IsType<MonitorEventCustom>(events[1]).UserKind);
                // Past the session's end a batch is empty.
                Assert.Empty(reader.ReadEvents(10));
            }
        }

        [Fact]
        public void ReadEvents_RefusesAnUnsupportedFormatAndACorruptRecord()
        {
            // A session whose marker announces format 999.
            WriteMev("0001.mev", Marker(999));
            using (var reader = new EventReader(_session))
            {
                Assert.Contains("(999) is unsupported", Assert.Throws<RTX64Exception>(() => reader.ReadEvents(10)).Message);
            }

            // A record whose WriteComplete byte differs from the session's (171 from format 1001 on).
            WriteMev("0001.mev", Marker(1005), Record(MF_EVENT_KIND.MF_EVENT_KIND_TLS_ALLOC, new byte[8], writeComplete: 1));
            // A new reader reads the rewritten folder from its start.
            using (var reader = new EventReader(_session))
            {
                Assert.Contains("corrupted", Assert.Throws<RTX64Exception>(() => reader.ReadEvents(10)).Message);
            }
        }
    }
}
