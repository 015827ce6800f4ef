/*
 * Produces a hard-coded scan result of I/O modules and axes after a short delay, and can copy that
 * result into a TestSubsystem. Scan fills the result from one of two sample sets chosen by a
 * static flag. It then numbers the I/O modules first and the axes after them, giving each entry a
 * running slave id. TuningScan awaits Scan and appends a TestIo or TestAxis to the subsystem for
 * each entry, copying identity fields and attaching a slave in OP state.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KsTuning
{
    public static class FakeScanner
    {
        /// <summary>
        /// Chooses the sample set for both I/O and axes; true selects SetIoScanResult1 and
        /// SetAxisScanResult1.
        /// </summary>
        private static readonly bool useFirstSampleSets = true;
        /// <summary>
        /// Milliseconds awaited by Scan before it builds its result.
        /// </summary>
        private static readonly int FAKE_SCAN_DELAY = 200;


        public static async Task TuningScan(TestSubsystem subsystem)
        {
            var scanResult = await Scan();

            // Entries are added to the subsystem's lists without clearing them first, so calling
            // TuningScan twice on one subsystem adds every module again.
            foreach (var io in scanResult.GalvoDor)
            {
                // Simulation is true only when the name begins with "Simulated", which none of the
                // sample names do; Scan sets SlaveId on every entry, so each TestIo gets a
                // TestSlave in ecatOP.
                subsystem.IoModulesInteral.Add(new TestIo
                {
                    Index = io.Index,
                    Name = io.Name,
                    VendorId = io.VendorId,
                    ProductCode = io.ProductCode,
                    RevisionNumber = io.RevisionNumber,
                    SerialNumber = io.SerialNumber,
                    AliasAddress = io.AliasAddress,
                    InputLength = io.InputLength,
                    OutputLength = io.OutputLength,
                    Simulation = io.Name.StartsWith("Simulated"),
                    InternalSlave = io.SlaveId == null ? null : new TestSlave
                    {
                        Index = io.SlaveId.Value,
                        State = EthercatState.ecatOP
                    }
                });
            }

            foreach (var axis in scanResult.Axes)
            {
                // Same mapping as for I/O, except that TestAxis takes Resolution cast to uint and
                // has no input or output lengths.
                subsystem.AxesInternal.Add(new TestAxis
                {
                    Index = axis.Index,
                    Name = axis.Name,
                    VendorId = axis.VendorId,
                    ProductCode = axis.ProductCode,
                    RevisionNumber = axis.RevisionNumber,
                    SerialNumber = axis.SerialNumber,
                    AliasAddress = axis.AliasAddress,
                    Resolution = (uint)axis.Resolution,
                    Simulation = axis.Name.StartsWith("Simulated"),
                    InternalSlave = axis.SlaveId == null ? null : new TestSlave
                    {
                        Index = axis.SlaveId.Value,
                        State = EthercatState.ecatOP
                    }
                });
            }
        }

        public static async Task<ScanResult> Scan()
        {
            await Task.Delay(FAKE_SCAN_DELAY);

            var result = new ScanResult();
            // The same flag is read again below, so I/O and axes always come from matching sample
            // sets.
            if (useFirstSampleSets)
                SetIoScanResult1(result);
            else
                SetIoScanResult2(result);

            if (useFirstSampleSets)
                SetAxisScanResult1(result);
            else
                SetAxisScanResult2(result);

            // Slave ids run across both lists while Index restarts per list: with the first sample
            // sets, the three I/O modules get slave ids 0, 1 and 2, and the four axes get 3, 4, 5
            // and 6 with Index 0 to 3.
            int slaveId = 0;

            for (int i = 0; i < result.GalvoDor.Count; i++)
            {
                // Index is overwritten with the list position, whatever the sample entry held.
                result.GalvoDor[i].Index = i;
                result.GalvoDor[i].SlaveId = slaveId;
                slaveId++;
            }

            for (int i = 0; i < result.Axes.Count; i++)
            {
                result.Axes[i].Index = i;
                result.Axes[i].SlaveId = slaveId;
                slaveId++;
            }

            return result;
        }

        /// <summary>
        /// A single-axis sample list whose identity values are set by the object initializer after
        /// the constructor.
        /// </summary>
        private static void SetAxisScanResult2(ScanResult scanResult)
        {
            //Teco Nimotio JSDG2-E
            scanResult.Axes = new List<ConnectedAxis>
            {
                new ConnectedAxis(getTestAxis(1048576))
                {
                    Name = "TECO JSDG2-E",
                    VendorId = 11,
                    ProductCode = 111,
                    RevisionNumber = 1111,
                    SerialNumber = 11111,
                    AliasAddress = 0
                }
            };
        }

        /// <summary>
        /// The first and third entries have identical names, identity values and alias 6, so in
        /// this set only the Index and slave id assigned by Scan tell them apart.
        /// </summary>
        private static void SetAxisScanResult1(ScanResult scanResult)
        {
            //Omron
            scanResult.Axes = new List<ConnectedAxis>
            {
                new ConnectedAxis(getTestAxis(131072))
                {
                    Name = "OMRON R88D-KN04H-ECT G5",
                    VendorId = 10,
                    ProductCode = 100,
                    RevisionNumber = 1000,
                    SerialNumber = 10000,
                    AliasAddress = 6
                },

                //Panasonic
                new ConnectedAxis(getTestAxis(0))
                {
                    Name = "Panasonic MBDHT2510BD1",
                    VendorId = 20,
                    ProductCode = 200,
                    RevisionNumber = 2000,
                    SerialNumber = 20000,
                    AliasAddress = 7
                },

                //Omron
                new ConnectedAxis(getTestAxis(131072))
                {
                    Name = "OMRON R88D-KN04H-ECT G5",
                    VendorId = 10,
                    ProductCode = 100,
                    RevisionNumber = 1000,
                    SerialNumber = 10000,
                    AliasAddress = 6
                },

                //Mitsubishi Servo Amplifier MR J4
                new ConnectedAxis(getTestAxis(131072))
                {
                    Name = "Mitsubishi MR J4",
                    VendorId = 2590,
                    ProductCode = 513,
                    RevisionNumber = 131074,
                    SerialNumber = 2687376428,
                    AliasAddress = 8
                },
            };
        }

        private static void SetIoScanResult2(ScanResult scanResult)
        {
            scanResult.GalvoDor = new List<ConnectedIO>
            {
                new ConnectedIO(getTestIo(128,128))
                {
                    Name = "Beckhoff EL4038",
                    VendorId = 2,
                    ProductCode = 264646738,
                    RevisionNumber = 1310720,
                    SerialNumber = 0,
                    AliasAddress = 0
                }
            };
        }

        /// <summary>
        /// Three I/O samples, each built with 16 for both lengths; the first two share alias 11.
        /// </summary>
        private static void SetIoScanResult1(ScanResult scanResult)
        {
            scanResult.GalvoDor = new List<ConnectedIO>
            {
                new ConnectedIO(getTestIo(16,16))
                {
                    Name = "NI 9215",
                    VendorId = 505,
                    ProductCode = 9215,
                    RevisionNumber = 0,
                    SerialNumber = 0,
                    AliasAddress = 11
                },

                new ConnectedIO(getTestIo(16,16))
                {
                    Name = "SYN TEK ESC 8124",
                    VendorId = 6661,
                    ProductCode = 33060,
                    RevisionNumber = 1048576,
                    SerialNumber = 0,
                    AliasAddress = 11
                },

                new ConnectedIO(getTestIo(16,16))
                {
                    Name = "Beckhoff EL3008",
                    VendorId = 2,
                    ProductCode = 197144658,
                    RevisionNumber = 1114112,
                    SerialNumber = 537985297,
                    AliasAddress = 0
                }
            };
        }

        /// <summary>
        /// Creates a TestAxis carrying only a resolution and passes it to ConnectedAxis's
        /// constructor; the object initializer at each call site then sets the name and identity
        /// fields.
        /// </summary>
        private static TestAxis getTestAxis(int resolution)
        {
            return new TestAxis()
            {
                Resolution = (uint)resolution
            };
        }

        /// <summary>
        /// Counterpart of getTestAxis for I/O, carrying only the input and output lengths into
        /// ConnectedIO's constructor.
        /// </summary>
        private static TestIo getTestIo(uint inputLength, uint outputLength)
        {
            return new TestIo()
            {
                InputLength = inputLength,
                OutputLength = outputLength
            };
        }
    }

   
}
