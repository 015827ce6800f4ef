using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using RennoLix.RTX64.RTFW;


namespace RennoLix.RTX64.Monitor
{
    /// <summary>
    /// Enables reading of previously monitored activity.
    /// </summary>
    /// <remarks>
    /// <b>About EventReader</b><br />
    /// Events stored by the Monitoring Subsystem are read via an instance of the <see cref="RennoLix.RTX64.Monitor.EventReader"/> class.<br />
    /// An instance of the <see cref="RennoLix.RTX64.Monitor.EventReader"/> class is created using one of two constructors or one of two factory methods:<br />
    /// - <see cref="EventReader()"/>: Opens the most recently recorded session.<br />
    /// - <see cref="EventReader(String)"/>: Opens a specific session given the folder in which the session was stored.<br />
    /// - <see cref="GetEventReader(String)"/> and <see cref="GetEventReader(FileInfo)"/>: Open a specific session given one of the monitoring files that was stored via monitoring.
    /// 
    /// <b>Reading Monitored Events</b><br />
    /// Monitored events are accessed via the classes derived from <see cref="RennoLix.RTX64.Monitor.MonitorEvent"/> and
    /// received from the EventReader.ReadEvents method (<see cref="RennoLix.RTX64.Monitor.EventReader.ReadEvents"/>).<br />
    /// Each invocation of this  method will attempt to return the specified maximum number of events.<br />
    /// Repeated use of this object over time can be used to download all of the monitored events.<br />
    /// If the return value is empty, then all events have been returned.
    /// 
    /// <b>New RTX64 v3.1 Features</b><br />
    /// 1 (new)
    /// An event type may be used to correlate the occurance of other events.  This is achieved via Marker events (<see cref="RennoLix.RTX64.Monitor.MonitorEventMarker"/>).  A
    /// Marker event contains a MarkerKind value of MARKER_KIND_MARKER (<see cref="RennoLix.RTX64.Monitor.MonitorMarkerKind.MARKER_KIND_MARKER"/>).  The Marker event allows a user to
    /// notate this particular point in time in the monitoring session.
    /// 
    /// 2. (enhanced)
    /// As no extra information was required for the Marker event, appropriate values have been assigned to the <see cref="RennoLix.RTX64.Monitor.MonitorEventMarker.RtssProcessorCount"/> 
    /// and <see cref="RennoLix.RTX64.Monitor.MonitorEventMarker.WindowsProcessorCount"/> members.  Previously, an unsupported method of
    /// enumerating CPUs was utilized that left out any CPUs that were numbered 32 or higher.
    /// 
    /// 3. (new)
    /// Version information is now stored within each monitoring event file.  Instead of checking the version number of
    /// the entire monitoring session, it is possible to check this for each individual event.
    /// 
    /// 4. (new)
    /// Monitoring of Windows synchronization API is now up to date with Version 3.1.  For pre-3.1, Windows sync API will not be monitored using managed code.
    /// 
    /// 5. (Enhanced)
    /// A change was made with the RTX64 v3.1 runtime.  For monitored APIs that succeeded, no event was logged.  As of
    /// RTX64 v3.1, an event is logged (<see cref="RennoLix.RTX64.Monitor.MonitorEvent.ReturnValue"/>) regardless of whether or not the API succeeded or failed.  With this feature
    /// it is possible to trace the full execution of an RTX process under monitoring versus only to the point where an error occurred.
    /// 
    /// 6. (New)
    /// The class hierarchy has been extended to allow access to fields at a lower level.  Previously, an instance of a class derived from MonitorEvent was only possible if the type of the
    /// monitoring event was able to be determined; otherwise an instance of MonitorEvent (not derived) was returned.  Now, by checking the version of the monitoring session data via the
    /// <see cref="RennoLix.RTX64.Monitor.MonitorEvent.Version"/> property, an instance via the lowest level MonitorEvent.<see cref="RennoLix.RTX64.Monitor.MonitorEvent.Kind"/> type may be
    /// obtained.  In this way, access to the low-level information is possible.<br />
    /// See the <see cref="RennoLix.RTX64.Monitor"/> namespace documentation for the new class hierarchy or browse through the various XXDerived properties of MonitorEvent such as
    /// <see cref="RennoLix.RTX64.Monitor.MonitorEvent.SRIToWindowsDerived"/> <see cref="RennoLix.RTX64.Monitor.MonitorEvent.ThreadCreateDerived"/>,
    /// <see cref="RennoLix.RTX64.Monitor.MonitorEvent.ExceptionInterruptDerived"/> and
    /// <see cref="RennoLix.RTX64.Monitor.MonitorEvent.SRIToWindowsReturnDerived"/>.
    /// 
    /// 7. (New)
    /// A number of new APIs are supported in this version of the RTX64 Monitor.  Several intentionally un-supported SRI APIs,
    /// is also monitored (for ex, ExitProcess).
    /// </remarks>
    public class EventReader : IDisposable
    {
        /// <summary>
        /// Attempt to use this version of the monitoring session data
        /// </summary>
        private const uint MinimumSupportedEventFormatVersion = 1000;
        /// <summary>
        /// Most likely the last version of the monitoring session data that this object will properly interpret
        /// </summary>
        private const uint MaximumSupportedEventFormatVersion = 1007;

        /// <summary>
        /// The WriteComplete value expected for each event of the monitored session
        /// </summary>
        private byte _versionedWriteComplete = 0;

        /// <summary>
        /// The layout branches in ReadNextMfEvent compare SessionVersion against these values, so
        /// each constant marks the first format that has a given field.
        /// </summary>
        private const uint SessionVersion1000 = 1000;
        private const uint SessionVersion1001 = 1001;
        private const uint SessionVersion1002 = 1002;
        private const uint SessionVersion1003 = 1003;
        private const uint SessionVersion1004 = 1004;
        private const uint SessionVersion1005 = 1005;
        private const uint SessionVersion1006 = 1006;
        private const uint SessionVersion1007 = 1007;

        #region Private Fields
        /// <summary>
        /// Number of records to discard at the start of the session, taken from the FirstEventIndex
        /// line of metadata.txt. It stays 0 when that file or line is absent or the value does not
        /// parse.
        /// </summary>
        private int _eventsToSkip = 0;
        /// <summary>
        /// Byte offset in the current .mev file at which the next ReadEvents call resumes. It is
        /// meaningful only together with _filePath, because the stream is closed and reopened
        /// between batches.
        /// </summary>
        private long _streamPosition = 0;
        private bool _isDisposed;
        private Stream _data;  // The current file being read
        private string _folderPath;  // The monitoring session folder name where the files are stored
        private string _filePath;  // The file name last read from
        /// <summary>
        /// While false, an end of stream inside a record makes ReadNextMfEvent continue with the
        /// next .mev file; while true, it returns null instead.
        /// </summary>
        private bool _readingFromMemory;
        // This contains mappings of PIDs to executable pathnames
        // rtpidmap.bin is the file that contains this information
        private Dictionary<UInt32,string> _PIDToPathname;
        /// <summary>
        /// Makes metadata.txt parsed only once per object. ResetToStart does not clear this flag,
        /// so after a reset the skip count read earlier is reused.
        /// </summary>
        private bool _firstRead = true;
        /// <summary>
        /// ResetToStart sets this again, so the leading records are skipped anew after a reset.
        /// </summary>
        private bool _skipUnwantedEvents = true;
         #endregion

        #region Properties
         /// <summary>
         /// Get the version of the most recently read event
         /// </summary>
         public UInt32 SessionVersion { get; internal set; }

        /// <summary>
        /// Returns an object that allows reading of a specific monitoring session file.
        /// </summary>
        /// <param name="SessionFile"></param>
        /// <returns></returns>
        public static EventReader GetEventReader(String SessionFile)
        {
            FileInfo file = new FileInfo(SessionFile);
            if (!file.Exists)
            {
                throw new RTX64Exception("Could not find the session data.  File does not exist.\n " + file.FullName);
                
            }
            // The extension test ignores case, so ".MEV" and ".MONX" pass as well.
            if (!file.Extension.ToLower().Equals(".monx") && !file.Extension.ToLower().Equals(".mev"))
            {
                throw new RTX64Exception("Could not find the session data.  Invalid file extension.\n " + file.FullName);
            }
        // Only the containing folder is kept, so reading starts at the first .mev file of the
        // session rather than at the file passed in.
        return new EventReader(file.Directory.FullName);
        }

        /// <summary>
        /// Returns an object that allows reading of a specific monitoring session file.
        /// </summary>
        /// <param name="SessionFile"></param>
        /// <returns></returns>
        public static EventReader GetEventReader(FileInfo SessionFile)
        {
            // A null argument fails here with NullReferenceException before any RTX64Exception can
            // be raised.
            if (! SessionFile.Exists)
            {
                throw new RTX64Exception("Could not find the session data.  File does not exist.\n "+SessionFile.FullName);
               
            }
            if (!SessionFile.Extension.ToLower().Equals(".monx") && !SessionFile.Extension.ToLower().Equals(".mev"))
            {
                throw new RTX64Exception("Could not find the session data.  Invalid file extension.\n " + SessionFile.FullName);
            }

            return new EventReader(SessionFile.Directory.FullName);
        }

        #endregion



        /// <summary>
        /// Construct a new instance of the <see cref="EventReader"/> class to read the most recently recorded session.
        /// </summary>
        public EventReader()
        {
            this._readingFromMemory = false;
            this._isDisposed = false;
            if (string.IsNullOrEmpty(this._folderPath))
            {
                Subsystem subsystem = new Subsystem();
                // The log folder comes from the Subsystem settings. An empty value leaves no
                // default location, so callers must use the folder overload.
                if (string.IsNullOrEmpty(subsystem.LogFolder))
                {
                    throw new RTX64Exception("Unable to obtain location of monitoring session folders!\nThis can happen if the RTX64 Runtime is not installed or if property\nRennoLix.RTX64.Monitor.Subsystem.LogFolder is set to the empty string.\nUse overload EventReader(string) instead.");
                }
                try
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(subsystem.LogFolder);
                    // The session folder whose name sorts last under the default string comparison
                    // is taken as the most recent, so folder names must sort in recording order.
                    // An empty log folder makes First throw, which becomes the
                    // RTX64ConfigReadException below.
                    this._folderPath = directoryInfo.GetDirectories().OrderByDescending(x => x.Name).First().FullName;
                }
                catch (Exception ex)
                {
                    throw new RTX64ConfigReadException(string.Format("Failed to find any monitoring session folders in folder '{0}'!", subsystem.LogFolder), ex);
                }
            }
            this.OpenMEVFile();
        }

        /// <summary>
        /// Construct a new instance of the <see cref="EventReader"/> class to read a specified session by directory.
        /// </summary>
        /// <param name="folderPath"></param>
        public EventReader(string folderPath)
        {
            this._isDisposed = false;
            this._readingFromMemory = false;
            if (!Directory.Exists(folderPath))
            {
                throw new RTX64Exception(string.Format("Monitoring session folder '{0}' not found!", folderPath));
            }
            // The folder is checked only for existence. A folder without .mev files fails in
            // OpenMEVFile, where looking up the first file throws.
            this._folderPath = folderPath;
            this.OpenMEVFile();
        }

        /// <summary>
        /// The finalizer passes false, which marks the object disposed without touching _data,
        /// because other managed objects must not be used from a finalizer.
        /// </summary>
        ~EventReader()
        {
            this.Dispose(false);
        }

        #region Class methods
        /// <summary>
        /// Implementation of the IDisposable interface for an object of class EventReader.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Once Dispose(true) has closed the stream, the finalizer has nothing left to do, so
            // it is suppressed.
            GC.SuppressFinalize(this);
        }

        private object _disposeLock = new object();

        internal virtual void Dispose(bool disposing)
        {
            // The lock and the _isDisposed flag ensure that repeated or concurrent Dispose calls
            // close the stream at most once.
            lock (this._disposeLock)
            {
                if (this._isDisposed)
                    return;
                this._isDisposed = true;
                if (!disposing)
                    return;
                this.CloseData();
            }
        }

        /// <summary>
        /// Reset the EventReader object to the first event of the first monitoring session file.
        /// </summary>
        public void ResetToStart()
        {
            if (this._isDisposed)
            {
                throw new RTX64Exception("This EventReader object has been disposed!");
            }
            // A reset requires an open stream. After CloseData or DeleteSession, _data is null and
            // the reset is refused.
            if (this._data == null)
            {
                throw new RTX64Exception("INTERNAL ERROR: _data == null!");
            }
            if (string.IsNullOrEmpty(this._folderPath))
            {
                throw new RTX64Exception("INTERNAL ERROR: _folderPath is empty or null!");
            }
            // The stream is closed before _filePath is cleared, because OpenMEVFile refuses to
            // open while _data is set and picks the first file only when _filePath is blank.
            this.CloseData();
            this._filePath = null;
            this._readingFromMemory = false;
            // Offset 0 matches the first file that OpenMEVFile is about to choose.
            this._streamPosition = 0L;
            this._skipUnwantedEvents = true;
            if (!Directory.Exists(this._folderPath))
            {
                throw new RTX64Exception("Monitoring session folder '" + this._folderPath + "' not found!");
            }
            this.OpenMEVFile();
        }

        // Create a map of PIDs to executable pathnames from the rtpidmap.bin file
        private Dictionary<UInt32, string> CreatePIDMap()
        {
            if (String.IsNullOrEmpty(_folderPath))
            {
                throw new RTX64Exception("CreatePIDMap: Internal error: _folderPath is null or the empty string!");
            }
            // The map is read from rtpidmap.dat in the session folder; Windows accepts the forward
            // slash as a separator.
            String pidMapPathname = this._folderPath+"/rtpidmap.dat";
            BinaryReader reader = null;

            try
            {
                Dictionary<UInt32, string> pidMap = new Dictionary<UInt32, string>();
                try
                {
                    reader = new BinaryReader(File.Open(pidMapPathname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                }
                catch (Exception ex)
                {
                    if (ex is System.IO.FileNotFoundException)
                    {
                        // A missing map file is not an error. An empty map is returned so that
                        // process-create records can still fill it during reading.
                        return pidMap;
                    }
                    throw new RTX64Exception("CreatePIDMap: Failed to open file '" + pidMapPathname + "'!\n" + ex.Message, ex);
                }

                // Each record is a fixed 265 bytes: a 4-byte PID followed by a 261-byte NUL-padded
                // UTF-8 pathname. For example, a 530-byte file holds two records, while a 531-byte
                // file is rejected before anything is read.
                if ((reader.BaseStream.Length % 265) != 0)
                {
                    throw new RTX64Exception("CreatePIDMap: PID map file length is not correct!");
                }

                try
                {
                    while (reader.BaseStream.Position < reader.BaseStream.Length)
                    {
                        UInt32 PID = reader.ReadUInt32();
                        // PID 0, or a pathname starting with NUL, aborts the whole map, not just
                        // that record.
                        if (PID == 0)
                        {
                            throw new RTX64Exception("CreatePIDMap: PID 0 found in PID map file!");
                        }
                        byte[] arr = reader.ReadBytes(261);
                        if (arr[0] == 0)
                        {
                            throw new RTX64Exception("CreatePIDMap: Empty pathname found in PID map file for PID " + PID + "!");
                        }
                        // Only the bytes before the first NUL form the pathname. A 261-byte field
                        // with no NUL makes IndexOf return -1, GetString throws
                        // ArgumentOutOfRangeException, and it surfaces as the RTX64Exception
                        // below.
                        String pathname = System.Text.Encoding.UTF8.GetString(arr, 0, Array.IndexOf(arr, (byte)0));
                        // A PID that appears twice keeps the pathname of its last record.
                        pidMap[PID] = pathname;
                    }
                }
                catch (Exception ex)
                {
                    throw new RTX64Exception("CreatePIDMap: Unexpected exception reading PID-to-pathname map file!\n" + ex.Message, ex);
                }
                return pidMap;
            }
            finally
            {
                // The finally also runs on the early return for a missing file, where reader is
                // still null.
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Return a dictionary that maps PIDs to executable pathnames
        /// </summary>
        public Dictionary<UInt32, string> PIDToPathname
        {
            get
            {
                // The map is built on first access under a lock on this object, so concurrent
                // first readers build it only once. The dictionary returned here is the same
                // instance that ReadNextMfEvent adds created processes to.
                lock (this)
                {
                    if (_PIDToPathname == null)
                    {
                        _PIDToPathname = CreatePIDMap();
                    }
                    return _PIDToPathname;
                }
            }
        }

        public string GetProcessPathnameByPID(UInt32 pid)
        {
            // An unknown PID throws KeyNotFoundException from the dictionary indexer. The map
            // holds the rtpidmap.dat entries plus the processes created in the records read so
            // far, so results depend on how far reading has progressed.
            return PIDToPathname[pid];
        }

        // Opens the current monitoring data file of the session
        private void OpenMEVFile()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("This EventReader object has been disposed!");
            }

            DirectoryInfo monitoredSessionFolderInfo = new DirectoryInfo(this._folderPath);


            // A session.lck file in the folder means the session is still being written. Opening
            // is refused with a plain Exception rather than an RTX64Exception.
            FileInfo[] lckFiles = monitoredSessionFolderInfo.GetFiles("session.lck");
            if (lckFiles.Length > 0)
            {
                throw new Exception("RTX64 monitoring session '" + this._folderPath + "' is currently being updated!  Please stop monitoring before you open this session.");
            }

            // A blank _filePath selects the first .mev file of the session. A path that is already
            // set is reopened as is, which is how ReadEvents resumes in the same file after a
            // batch.
            if (String.IsNullOrWhiteSpace(this._filePath))
            {
                this._filePath = GetNextFile();
            }
            // Callers must call CloseData before reopening; otherwise the open FileStream would be
            // replaced while still open.
            if (this._data != null)
            {
                throw new RTX64Exception("Attempt to open a monitoring session when one is already open!");
            }
            // Open the data stream for the file
            this._data = (Stream)new FileStream(this._filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _readingFromMemory = false;
        }

        /// <summary>
        /// Deletes the monitoring session associated with this object.  You may call this to clear all monitored data
        /// without having to manually ask the user to clear any existing monitoring events.
        /// </summary>
        /// <returns><b>true</b> if the MEV files were deleted; otherwise <b>false</b></returns>
        public Boolean DeleteSession()
        {
            try
            {
                // The stream is closed first so that this reader holds no handle on the files
                // being deleted.
                this.CloseData();
                // The native result is passed through unchanged; the finally disposes the object
                // whether this call returns or throws.
                return RTFWNativeMethods.RtfwDeleteMonitorSessionW(this._folderPath);
            }
            finally
            {
                this.Dispose(true); // this object cannot be re-used post delete
            }
        }

        // Opens a monitoring data file from another session folder
        private void OpenMEVFile(string newFolderpath)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("This EventReader object has been disposed!");
            }
            if (File.Exists(this._folderPath))
            {
                this._folderPath = newFolderpath;
            }
            else
            {
                throw new RTX64Exception("Attempt to open a monitoring session when one is already open!");
            }
            _readingFromMemory = false;
            this.OpenMEVFile();
        }


        /// <summary>
        /// Deletes the currently open data stream
        /// </summary>
        public void CloseData()
        {
            // With no stream open, this does nothing, so it may be called repeatedly.
            if (this._data != null)
            {
                this._data.Close();
                this._data.Dispose();
                this._data = (Stream) null;
            }
        }

        /// <summary>
        /// Get a array of the next monitor events from the data stream.
        /// </summary>
        /// <param name="sizeOfArray">The maximum number of events to return from the stream.</param>
        /// <returns>A array of the next monitor events from the data stream.</returns>
        public MonitorEvent[] ReadEvents(uint sizeOfArray)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("This EventReader object has been disposed!");
            }
            List<MonitorEvent> list = new List<MonitorEvent>();
            if (this._data == Stream.Null)
            {
                throw new RTX64Exception("INTERNAL ERROR: _data == Stream.Null in ReadEvents!");
            }
            BinaryReader binaryReader;
            try
            {
                // The reader decodes chars as UTF-16, so every ReadChars(260) in the decoder
                // consumes 520 bytes. A null or unreadable _data makes the constructor throw, and
                // an empty array is returned.
                binaryReader = new BinaryReader(this._data, Encoding.Unicode);
            }
            catch (Exception)
            {
                return list.ToArray();
            }
            // Each batch starts by seeking back to the offset saved when the previous batch ended,
            // because the stream was reopened in between.
            binaryReader.BaseStream.Seek(this._streamPosition, SeekOrigin.Begin);
            try
            {
                // The loop runs only while the current file has unread bytes. A file already at
                // its end returns an empty array without trying the next file.
                while (binaryReader.BaseStream.Length > binaryReader.BaseStream.Position)
                {
                    try
                    {
                        MonitorEvent nextMfEvent;
                        // metadata.txt is consulted only on the first record read by this object,
                        // and only if it exists. Its lines are decoded as UTF-16.
                        if (this._firstRead && File.Exists(this._folderPath + "\\metadata.txt"))
                        {
                            this._firstRead = false;
                            StreamReader streamReader = new StreamReader(this._folderPath + "\\metadata.txt", Encoding.Unicode);
                            try
                            {
                                if (streamReader != null)
                                {
                                    string str1;
                                    do
                                    {
                                        // Scanning stops at the FirstEventIndex line or at the
                                        // first blank line, so an entry below a blank line is
                                        // never seen.
                                        str1 = streamReader.ReadLine();
                                        if (!string.IsNullOrWhiteSpace(str1))
                                        {
                                            string[] strArray = str1.Split('=');
                                            // The key is matched without regard to case.
                                            if (string.Compare(strArray[0], "FirstEventIndex", StringComparison.CurrentCultureIgnoreCase) == 0)
                                            {
                                                // TryParse leaves _eventsToSkip at 0 when the value
                                                // is not a number.
                                                int.TryParse(strArray[1], out this._eventsToSkip);
                                                break;
                                            }
                                        }
                                    } while (!string.IsNullOrWhiteSpace(str1));
                                }
                            }
                            finally
                            {
                                if (streamReader != null)
                                {
                                    streamReader.Close();
                                }
                            }
                        }
                        // Leading records are skipped by decoding them rather than by seeking.
                        // This way Markers among them still set SessionVersion and the expected
                        // WriteComplete byte, and process-create records still reach the PID map.
                        if (this._skipUnwantedEvents)
                        {
                            // The flag is cleared before skipping, so an exception part way
                            // through does not make the next call repeat the skip.
                            this._skipUnwantedEvents = false;
                            bool markerKept = false;
                            for (int index = 0; index < this._eventsToSkip; ++index)
                            {
                                MonitorEvent evt = this.ReadNextMfEvent(binaryReader);
                                if (this._data != null && binaryReader.BaseStream != this._data)
                                {
                                    binaryReader = new BinaryReader(this._data, Encoding.Unicode);
                                }
                                // Of the skipped records, only the first Marker is kept, so the
                                // batch still tells the caller the session format and processor
                                // counts. For example, with FirstEventIndex=5 and Markers at
                                // positions 0 and 3, the batch starts with the Marker at 0
                                // followed by the record at position 5.
                                if (evt is MonitorEventMarker && !markerKept)
                                {
                                    list.Add(evt);
                                    markerKept = true;
                                }
                                // A skip count longer than the current file carries on into the
                                // following .mev files. When no file is left, the skip loop ends.
                                if (binaryReader.BaseStream.Length == binaryReader.BaseStream.Position)
                                {
                                    this._filePath = this.GetNextFile();
                                    // BinaryReader.Close also closes _data, so a new reader is
                                    // built over the stream that OpenMEVFile creates for the next
                                    // file.
                                    binaryReader.Close();
                                    if (string.IsNullOrWhiteSpace(this._filePath))
                                    {
                                        break;
                                    }
                                    this.CloseData();
                                    this.OpenMEVFile();
                                    binaryReader = new BinaryReader(this._data, Encoding.Unicode);
                                }
                            }
                        }
                        // A null from ReadNextMfEvent means the last file is exhausted; the batch
                        // ends with whatever has been collected.
                        if ((nextMfEvent = this.ReadNextMfEvent(binaryReader)) != null)
                        {
                            list.Add(nextMfEvent);
                        }
                        else
                        {
                            break;
                        }
                        if (this._data != null && binaryReader.BaseStream != this._data)
                        {
                            binaryReader = new BinaryReader(this._data, Encoding.Unicode);
                        }
                        // The reader moves to the next file as soon as the current one is fully
                        // read. A batch therefore never ends positioned at the end of a file, and
                        // _streamPosition always refers to _filePath.
                        if (binaryReader.BaseStream.Length == binaryReader.BaseStream.Position)
                        {
                            this._filePath = this.GetNextFile();
                            binaryReader.Close();
                            if (!string.IsNullOrWhiteSpace(this._filePath))
                            {
                                this.CloseData();
                                this.OpenMEVFile();
                                binaryReader = new BinaryReader(this._data, Encoding.Unicode);
                            }
                            else
                            {
                                break;
                            }
                        }
                        // The cast to ulong compares the uint limit with the int count without
                        // sign trouble. The limit is checked only after a record has been added,
                        // so a limit of 0 still returns one record. A kept Marker can make a batch
                        // one longer than asked; for example, a limit of 1 can return the Marker
                        // plus one record.
                        if ((ulong)sizeOfArray <= (ulong)list.Count)
                        {
                            // The offset is saved before closing because BinaryReader.Close closes
                            // _data as well. The same file is reopened at once, leaving an open
                            // stream for the next call and for ResetToStart, and the next call
                            // seeks back to this offset.
                            this._streamPosition = binaryReader.BaseStream.Position;
                            binaryReader.Close();
                            this.CloseData();
                            this.OpenMEVFile();
                            return list.ToArray();
                        }
                    }
                    catch (EndOfStreamException)
                    {
                        // A truncated record ends the batch and resets the saved offset to 0 in
                        // whichever file is current.
                        this._streamPosition = 0L;
                        return list.ToArray();
                    }
                }
            }
            finally
            {
                binaryReader.Dispose();
            }
            // An empty array is returned once no file has records left; callers take it as the end
            // of the session.
            return list.ToArray();
        }
        
        /// <summary>
        /// Decodes one record at the current position and leaves the stream at the first byte of
        /// the next record. The layout of each kind depends on SessionVersion, so records must be
        /// read in file order after the Marker that sets it.
        /// </summary>
        private MonitorEvent ReadNextMfEvent(BinaryReader bytes)
        {
            // The wait records first held 16 handle slots, and format 1004 appended 48 more to
            // reach 64. The arrays are always allocated with 64 elements, so callers see the same
            // length for every version.
            const int MAX_WAITED_OBJECTS_32 = 16;
            const int MAX_WAITED_OBJECTS_64 = 64;

            if (_isDisposed)
            {
                throw new ObjectDisposedException("ReadNextMfEvent: This EventReader object has been disposed!");
            }

            MonitorEvent baseEvent = new MonitorEvent();
            // monx event offsets are from the beginning, so we need to save where we are so we can go back
            long startOfThisEvent = bytes.BaseStream.Position;
            // Version is copied from the reader's state before the payload is read. Every record
            // after a Marker therefore carries that Marker's format, and records read before any
            // Marker carry 0.
            baseEvent.Version = this.SessionVersion; // All events of a session share the session's version
            byte writeComplete = 0;
            try
            {
                // The common header is: the WriteComplete byte, one unused byte, 2-byte
                // ValidBytes, 4-byte Kind, 8-byte time stamp counter, 4-byte thread, process and
                // processor ids, 4-byte flags, then the 8-byte UniqueID. That is 40 bytes in all.
                writeComplete = bytes.ReadByte();
                bytes.ReadByte();
                baseEvent.ValidBytes = bytes.ReadUInt16();
                baseEvent.Kind = bytes.ReadUInt32();
                baseEvent.TimeStampCounter = bytes.ReadUInt64();
                baseEvent.EventThreadID = bytes.ReadInt32();
                baseEvent.EventProcessID = bytes.ReadUInt32();
                baseEvent.Processor = bytes.ReadUInt32();
                // Bit 0 of _mFlags is used by the named-object cases below. From format 1003, a
                // set bit means the record carries no 260-character name field.
                baseEvent._mFlags = bytes.ReadUInt32();

                // 40 is the size of the common header, so a smaller ValidBytes cannot describe
                // even an empty record. The check runs before UniqueID is read.
                if (baseEvent.ValidBytes < 40)
                {
                    throw new RTX64Exception(String.Format("EventReader: Monitoring event data is corrupt (ValidBytes = {0}).  Cannot continue reading monitoring events.",
                        baseEvent.ValidBytes));
                }

                baseEvent.UniqueID = bytes.ReadUInt64();

                // Every case below ends by skipping ValidBytes minus the bytes consumed since
                // startOfThisEvent. For example, with ValidBytes 96 and 60 bytes decoded, 36 bytes
                // are skipped. This is how fields that a given layout does not know are passed
                // over. If a case decodes more than ValidBytes, the count is negative and
                // ReadBytes throws ArgumentOutOfRangeException, which the handler at the end of
                // this method turns into a seek back.
                switch ((MF_EVENT_KIND)baseEvent.Kind)
                {
                    case MF_EVENT_KIND.MF_EVENT_KIND_RESERVED:
                        MonitorEventReserved meRsrvd = new MonitorEventReserved(baseEvent);
                        meRsrvd.data1 = bytes.ReadInt32();
                        meRsrvd.data2 = bytes.ReadInt16();
                        meRsrvd.data3 = bytes.ReadInt16();
                        // All 300 bytes are decoded, so any trailing NULs stay part of the string.
                        meRsrvd.data4 = Encoding.UTF8.GetString(bytes.ReadBytes(300));
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meRsrvd;

                    case MF_EVENT_KIND.MF_EVENT_KIND_DATALOST:
                        MonitorEventDataLost meDL = new MonitorEventDataLost(baseEvent);
                        meDL.lostEvent = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meDL;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CONTEXTSWITCH:
                        MonitorEventContextSwitch meCS = new MonitorEventContextSwitch(baseEvent);
                        meCS.OldThreadID = bytes.ReadInt32();
                        meCS.NewThreadID =bytes.ReadInt32();
                        meCS.OldProcessID = bytes.ReadUInt32();
                        meCS.NewProcessID = bytes.ReadUInt32();

                        // Format 1007 appended two class ids. For older data they are not assigned
                        // here.
                        if (this.SessionVersion >= SessionVersion1007)
                        {
                            meCS.OldHFIClassID = bytes.ReadUInt32();
                            meCS.NewHFIClassID = bytes.ReadUInt32();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_AFFINITY_MASK_SET:
                        MonitorEventProcessAffinityMaskSet meAMS = new MonitorEventProcessAffinityMaskSet(baseEvent);
                        meAMS.TargetProcessID = bytes.ReadUInt32();
                        // The 4 bytes after TargetProcessID align the 8-byte masks that follow and
                        // are discarded.
                        UInt32 reserved0 = bytes.ReadUInt32();
                        meAMS.NewAffinityMask = bytes.ReadUInt64();
                        meAMS.PreviousAffinityMask = bytes.ReadUInt64();
                        meAMS.AffinedProcessor = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meAMS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_AFFINITY_MASK_SET:
                        MonitorEventThreadAffinityMaskSet meTAMS = new MonitorEventThreadAffinityMaskSet(baseEvent);
                        meTAMS.TargetThreadID = bytes.ReadUInt32();
                        meTAMS.TargetProcessID = bytes.ReadUInt32();
                        meTAMS.NewAffinityMask = bytes.ReadUInt64();
                        meTAMS.PreviousAffinityMask = bytes.ReadUInt64();
                        meTAMS.AffinedProcessor = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTAMS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_CREATE:
                        MonitorEventMutexCreate meMC = new MonitorEventMutexCreate(baseEvent);
                        meMC.Count = bytes.ReadInt32();
                        meMC.Abandoned = bytes.ReadBoolean();
                        meMC.InitiallyLocked = bytes.ReadBoolean();
                        // Two padding bytes after the two flags keep the owner ids on a 4-byte
                        // boundary.
                        byte[] pad3 = bytes.ReadBytes(2);
                        meMC.OwnerProcessID = bytes.ReadUInt32();
                        meMC.OwnerThreadID = bytes.ReadUInt32();
                        meMC.Priority = bytes.ReadInt32();
                        meMC.WaitingThreadCount = bytes.ReadUInt32();
                        meMC.ReferenceCount = bytes.ReadUInt16();
                        // The name field is present in every format before 1003. From 1003 it is
                        // present only when bit 0 of the header flags is clear; with the bit set,
                        // the field is absent from the record and Name is empty. Each char is
                        // UTF-16, so the field takes 520 bytes. A name with no NUL in its 260
                        // chars makes IndexOf return -1 and the string constructor throw
                        // ArgumentOutOfRangeException.
                        if ((this.SessionVersion >= SessionVersion1003) && ((baseEvent._mFlags & 1u) == 0) ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] name1 = bytes.ReadChars(260); // Name
                            meMC.Name = new string(name1, 0, Array.IndexOf(name1, '\0'));
                        }
                        else
                        {
                            meMC.Name = String.Empty;
                        }
                        // The 6 padding bytes after the name are read whether or not the name was
                        // present.
                        byte[] pad4 = bytes.ReadBytes(6);
                        meMC.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meMC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_EVENT_DESTROY:
                        MonitorEventEventDestroy meED = new MonitorEventEventDestroy(baseEvent);
                        meED.State = bytes.ReadBoolean();
                        meED.ManualReset = bytes.ReadBoolean();
                        short pad = bytes.ReadInt16();
                        meED.Waiters = bytes.ReadInt32();
                        // This uses the same name rule as mutex creation, as do all the
                        // named-object cases below.
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 || 
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] name = bytes.ReadChars(260);
                            meED.Name = new string(name, 0, Array.IndexOf(name, '\0'));
                        }
                        else
                        {
                            meED.Name = String.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meED;

                    case MF_EVENT_KIND.MF_EVENT_KIND_TIMER_CREATE:
                        MonitorEventTimerCreate meTC = new MonitorEventTimerCreate(baseEvent);
                        meTC.StackSize = bytes.ReadUInt32();
                        UInt32 padTC0 = bytes.ReadUInt32();
                        meTC.FunctionAddress = bytes.ReadUInt64();
                        meTC.Context = bytes.ReadUInt64();
                        meTC.TimerThreadPriority = bytes.ReadUInt32();
                        meTC.ClockType = (CLOCK)bytes.ReadUInt32();
                        meTC.ProcAffinityMask = bytes.ReadUInt64();
                        meTC.AffinedProcNum = bytes.ReadUInt32();
                        meTC.TimerPeriod = bytes.ReadUInt32();
                        meTC.TimerThreadID = bytes.ReadInt32();
                        UInt32 padTC1 = bytes.ReadUInt32();
                        meTC.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_TIMER_SET:
                        MonitorEventTimerSet meTS = new MonitorEventTimerSet(baseEvent);
                        meTS.FunctionAddress = bytes.ReadUInt64();
                        meTS.Context = bytes.ReadUInt64();
                        meTS.Relative = bytes.ReadBoolean();
                        bytes.ReadBytes(3);    // Padding
                        meTS.ClockType = (CLOCK)bytes.ReadUInt32();

                        // Before 1002 the record holds one 4-byte TimerPeriod. From 1002 it holds
                        // 8-byte expiration and interval values instead, and TimerPeriod is not
                        // assigned. The Handle appears only from 1003.
                        if (this.SessionVersion >= SessionVersion1002)
                        {
                            meTS.ExpirationPeriod = bytes.ReadInt64();
                            meTS.IntervalPeriod = bytes.ReadInt64();
                        }
                        else
                        {
                            meTS.TimerPeriod = bytes.ReadUInt32();
                        }
                        meTS.TimerThreadID = bytes.ReadInt32();
                        meTS.TimerThreadPriority = bytes.ReadUInt32();
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            meTS.Handle = bytes.ReadUInt64();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_TIMER_DESTROY:
                        MonitorEventTimerDestroy meTD = new MonitorEventTimerDestroy(baseEvent);
                        meTD.FunctionAddress = bytes.ReadUInt64();
                        meTD.Context = bytes.ReadUInt64();
                        meTD.ClockType = (CLOCK)bytes.ReadUInt32();
                        meTD.TimerPeriod = bytes.ReadUInt32();
                        meTD.TimerThreadID = bytes.ReadInt32();
                        meTD.TimerThreadPriority = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTD;

                    case MF_EVENT_KIND.MF_EVENT_KIND_TIMER_CANCEL:
                        MonitorEventCancelTimer meCT = new MonitorEventCancelTimer(baseEvent);
                        meCT.FunctionAddress = bytes.ReadUInt64();
                        meCT.Context = bytes.ReadUInt64();
                        meCT.ClockType = (CLOCK)bytes.ReadUInt32();
                        meCT.TimerPeriod = bytes.ReadUInt32();
                        meCT.TimerThreadID = bytes.ReadInt32();
                        meCT.TimerThreadPriority = bytes.ReadUInt32();
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            meCT.Handle = bytes.ReadUInt64();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCT;

                    case MF_EVENT_KIND.MF_EVENT_KIND_TIMER_EXPIRATION:
                        MonitorEventTimerExpire meTE = new MonitorEventTimerExpire(baseEvent);
                        meTE.FunctionAddress = bytes.ReadUInt64();
                        meTE.Context = bytes.ReadUInt64();
                        meTE.ClockType = (CLOCK)bytes.ReadUInt32();
                        meTE.TimerPeriod = bytes.ReadUInt32();
                        meTE.TimerThreadID = bytes.ReadInt32();
                        meTE.TimerThreadPriority = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTE;

                    case MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_LINEBASED_ATTACH:
                        // A record read before any Marker is still decoded, but ISTThreadID is
                        // left unread and the warning is attached.
                        if (this.SessionVersion == 0)
                        {
                            baseEvent.ErrorMsg = "Unable to determine version of event - ISTThreadID will be set to 0.";
                        }
                        MonitorEventAttachInterruptLineBased meIalb = new MonitorEventAttachInterruptLineBased(baseEvent);
                        meIalb.Handle = bytes.ReadUInt64();
                        meIalb.StackSize = bytes.ReadUInt32();
                        UInt32 reserved_353 = bytes.ReadUInt32();
                        meIalb.ISRFunctionAddress = bytes.ReadUInt64();
                        meIalb.Context = bytes.ReadUInt64();
                        meIalb.ISTThreadPriority = bytes.ReadUInt32();
                        meIalb.InterfaceType = (INTERFACE_TYPE)bytes.ReadInt32();
                        meIalb.BusNumber = bytes.ReadUInt32();
                        meIalb.SlotNumber = bytes.ReadUInt32();
                        meIalb.BusInterruptLevel = bytes.ReadUInt32();
                        meIalb.BusInterruptVector = bytes.ReadUInt32();
                        meIalb.Shared = bytes.ReadBoolean();
                        bytes.ReadBytes(3);
                        meIalb.InterruptMode = bytes.ReadInt32();
                        meIalb.ISTFunctionAddress = bytes.ReadUInt64();
                        meIalb.ProcessorAffinityMask = bytes.ReadUInt64();

                        // get 4 byte int, in version 1.0 we only had 64bit address (so these were 8 with padding)
                        if (this.SessionVersion > MinimumSupportedEventFormatVersion)
                        {
                            meIalb.ISTThreadID = bytes.ReadInt32();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meIalb;

                    case MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_MESSAGEBASED_ATTACH:
                        if (this.SessionVersion == 0)
                        {
                            baseEvent.ErrorMsg = "Unable to determine version of event - ISTThreadID will be set to 0.";
                        }
                        MonitorEventAttachInterruptMessageBased meIamb = new MonitorEventAttachInterruptMessageBased(baseEvent);
                        meIamb.Handle = bytes.ReadUInt64();
                        meIamb.PreferMSI = bytes.ReadBoolean();
                        bytes.ReadBytes(7); // Padding
                        meIamb.ISTFunctionAddress = bytes.ReadUInt64();
                        meIamb.ISRFunctionAddress = bytes.ReadUInt64();
                        meIamb.Context = bytes.ReadUInt64();
                        meIamb.StackSize = bytes.ReadUInt32();
                        meIamb.ISTThreadPriority = bytes.ReadUInt32();
                        meIamb.BusNumber = bytes.ReadUInt32();
                        meIamb.SlotNumber = bytes.ReadUInt32();
                        meIamb.ProcAffinityMask = bytes.ReadUInt64();
                        // As with line-based attach, ISTThreadID is present only after format
                        // 1000.
                        if (this.SessionVersion > MinimumSupportedEventFormatVersion)
                        {
                            meIamb.ISTThreadID = bytes.ReadInt32();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meIamb;

                    case MF_EVENT_KIND.MF_EVENT_KIND_IST_HANDLER:
                        MonitorEventIstHandler meIH = new MonitorEventIstHandler(baseEvent);
                        meIH.HandlerFunctionAddress = bytes.ReadUInt64();
                        meIH.Context = bytes.ReadUInt64();
                        meIH.ThreadID = bytes.ReadUInt32();
                        meIH.Vector = bytes.ReadUInt32();
                        meIH.Mask = bytes.ReadUInt32();
                        meIH.Shared = bytes.ReadBoolean();
                        bytes.ReadBytes(3);
                        meIH.MsixTableAddress = bytes.ReadUInt64();
                        meIH.AffinedProcessorNumber = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meIH;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_ENTER:
                        MonitorEventCriticalSectionEnter meCSE = new MonitorEventCriticalSectionEnter(baseEvent);
                        meCSE.CriticalSectionAddress = bytes.ReadUInt64();
                        // Set on utility mutex that back a critical section (for compatibility with older .dlls)
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            meCSE.MutexHandle = bytes.ReadUInt64();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCSE;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_DELETE:
                        MonitorEventCriticalSectionDelete meCD = new MonitorEventCriticalSectionDelete(baseEvent);
                        meCD.CriticalSectionAddress = bytes.ReadUInt64();
                        // Set on utility mutex that back a critical section (for compatibility with older .dlls)
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            meCD.MutexHandle = bytes.ReadUInt64();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCD;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_INIT:
                        MonitorEventCriticalSectionInit meCI = new MonitorEventCriticalSectionInit(baseEvent);
                        meCI.CriticalSectionAddress = bytes.ReadUInt64();
                        // Set on utility mutex that back a critical section (for compatibility with older .dlls)
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            meCI.MutexHandle = bytes.ReadUInt64();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCI;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_LEAVE:
                        MonitorEventCriticalSectionLeave meCL = new MonitorEventCriticalSectionLeave(baseEvent);
                        meCL.CriticalSectionAddress = bytes.ReadUInt64();
                        // Set on utility mutex that back a critical section (for compatibility with older .dlls)
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            meCL.MutexHandle = bytes.ReadUInt64();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCL;

                    case MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_ACQUIRE:
                        MonitorEventFastSemaphoreAcquire meFSA = new MonitorEventFastSemaphoreAcquire(baseEvent);
                        meFSA.FastSemaphoreAddress = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meFSA;

                    case MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_INIT:
                        MonitorEventFastSemaphoreInit meFSI = new MonitorEventFastSemaphoreInit(baseEvent);
                        meFSI.FastSemaphoreAddress = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meFSI;

                    case MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_RELEASE:
                        MonitorEventFastSemaphoreRelease meFSR = new MonitorEventFastSemaphoreRelease(baseEvent);
                        meFSR.FastSemaphoreAddress = bytes.ReadUInt64();
                        meFSR.Count = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meFSR;

                    case MF_EVENT_KIND.MF_EVENT_KIND_FAST_SEMAPHORE_RELEASE_ALL:
                        MonitorEventFastSemaphoreReleaseAll meFSRA = new MonitorEventFastSemaphoreReleaseAll(baseEvent);
                        meFSRA.FastSemaphoreAddress = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meFSRA;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CUSTOM:
                        MonitorEventCustom meC = new MonitorEventCustom(baseEvent);
                        meC.UserKind = bytes.ReadUInt32();
                        meC.Size = bytes.ReadUInt32();
                        // The payload is capped at 500 bytes, and Size is lowered to match. For
                        // example, a recorded Size of 800 yields 500 data bytes, and the rest of
                        // the record is skipped through ValidBytes.
                        if (meC.Size > 500)
                        {
                            meC.Size = 500;
                        }
                        meC.Data = bytes.ReadBytes((int)meC.Size);
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_UNHANDLED_EXCEPTION_FILTER_SET:
                        MonitorEventUnhandledExceptionFilterSet meUFS = new MonitorEventUnhandledExceptionFilterSet(baseEvent);
                        meUFS.NewFilterFunction = bytes.ReadUInt64();
                        meUFS.PreviousFilterFunction = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meUFS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_UNHANDLED_EXCEPTION_FILTER_CALL:
                        MonitorEventUnhandledExceptionFilterCalled meUFC = new MonitorEventUnhandledExceptionFilterCalled(baseEvent);
                        meUFC.FilterFunction = bytes.ReadUInt64();
                        meUFC.ExceptionAddress = bytes.ReadUInt64();
                        meUFC.ExceptionCode = bytes.ReadUInt32();
                        meUFC.ExceptionFlags = bytes.ReadUInt32();
                        // All 15 parameter slots are read whatever NumberParameters says, so the
                        // unused slots hold whatever the record carries.
                        meUFC.NumberParameters = bytes.ReadUInt32();
                        UInt32 reserved3 = bytes.ReadUInt32();
                        for (int i = 0; i < 15; i++)  // EXCEPTION_MAXIMUM_PARAMETERS
                        {
                            meUFC.ExceptionInformation[i] = bytes.ReadUInt64();
                        }
                        meUFC.FilterReturnValue = bytes.ReadInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meUFC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_RESUME:
                        MonitorEventThreadResume meTR = new MonitorEventThreadResume(baseEvent);
                        meTR.ThreadID = bytes.ReadInt32();
                        meTR.ProcessID = bytes.ReadUInt32();
                        meTR.PreviousSuspendCount = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTR;

                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SUSPEND:
                        MonitorEventSuspendThread meS = new MonitorEventSuspendThread(baseEvent);
                        meS.ThreadID = bytes.ReadInt32();
                        meS.ProcessID = bytes.ReadUInt32();
                        meS.PreviousSuspendCount = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_PRIORITY_SET:
                        MonitorEventThreadPrioritySet mePS = new MonitorEventThreadPrioritySet(baseEvent);
                        mePS.ThreadID = bytes.ReadInt32();
                        mePS.ProcessID = bytes.ReadUInt32();
                        mePS.NewPriority = bytes.ReadUInt32();
                        mePS.PreviousPriority = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return mePS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_QUANTUM_SET:
                        MonitorEventThreadQuantumSet mePQS = new MonitorEventThreadQuantumSet(baseEvent);
                        mePQS.ThreadID = bytes.ReadInt32();
                        mePQS.ProcessID = bytes.ReadUInt32();
                        // Both quantum values widened from 4 to 8 bytes in format 1003.
                        if (this.SessionVersion < SessionVersion1003)
                        {
                            mePQS.NewTimeQuantum = bytes.ReadUInt32();
                            mePQS.PreviousTimeQuantum = bytes.ReadUInt32();
                        }
                        else
                        {
                            mePQS.NewTimeQuantum = bytes.ReadUInt64();
                            mePQS.PreviousTimeQuantum = bytes.ReadUInt64();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return mePQS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_EVENT_SET:
                        MonitorEventEventSet meES = new MonitorEventEventSet(baseEvent);
                        meES.State = bytes.ReadBoolean();
                        meES.ManualReset = bytes.ReadBoolean();
                        short pad1 = bytes.ReadInt16();
                        meES.Waiters = bytes.ReadInt32();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 || 
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] mbstr = bytes.ReadChars(260); // Name
                            meES.Name = new string(mbstr, 0, Array.IndexOf(mbstr, '\0'));
                        }
                        else
                        {
                            meES.Name = String.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meES;

                    case MF_EVENT_KIND.MF_EVENT_KIND_EVENT_PULSE:
                        MonitorEventEventPulse mePul = new MonitorEventEventPulse(baseEvent);
                        mePul.OriginalState = bytes.ReadBoolean();
                        mePul.ManualReset = bytes.ReadBoolean();
                        short pad2 = bytes.ReadInt16();
                        mePul.Waiters = bytes.ReadInt32();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 || 
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] strback = bytes.ReadChars(260); // Name
                            mePul.Name = new string(strback, 0, Array.IndexOf(strback, '\0'));
                        }
                        else
                        {
                            mePul.Name = String.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return mePul;

                    case MF_EVENT_KIND.MF_EVENT_KIND_EVENT_RESET:
                        MonitorEventEventReset meER = new MonitorEventEventReset(baseEvent);
                        meER.OriginalState = bytes.ReadBoolean();
                        meER.ManualReset = bytes.ReadBoolean();
                        short pad5 = bytes.ReadInt16();
                        meER.Waiters = bytes.ReadInt32();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 || 
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] name3 = bytes.ReadChars(260); // Name
                            meER.Name = new string(name3, 0, Array.IndexOf(name3, '\0'));
                        }
                        else
                        {
                            meER.Name = String.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meER;

                    case MF_EVENT_KIND.MF_EVENT_KIND_PRIORITY_PROMOTION:
                        MonitorEventPriorityPromotion mePP = new MonitorEventPriorityPromotion(baseEvent);
                        mePP.PromotedThreadID = bytes.ReadInt32();
                        mePP.PromotedProcessID = bytes.ReadUInt32();
                        mePP.NewPriority = bytes.ReadInt32();
                        mePP.OldPriority = bytes.ReadInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return mePP;

                    case MF_EVENT_KIND.MF_EVENT_KIND_PRIORITY_DEMOTION:
                        MonitorEventPriorityDemotion meDP = new MonitorEventPriorityDemotion(baseEvent);
                        meDP.PromotedThreadID = bytes.ReadInt32();
                        meDP.PromotedProcessID = bytes.ReadUInt32();
                        meDP.NewPriority = bytes.ReadInt32();
                        meDP.OldPriority = bytes.ReadInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meDP;

                    case MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_ALLOC:
                        MonitorEventLocalMemoryAlloc meLMA = new MonitorEventLocalMemoryAlloc(baseEvent);
                        meLMA.Address = bytes.ReadUInt64();
                        meLMA.RequestedSize = bytes.ReadUInt32();
                        meLMA.Flags = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meLMA;

                    case MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_ALLOC_FAIL:
                        MonitorEventLocalMemoryAllocFailed meLMAF = new MonitorEventLocalMemoryAllocFailed(baseEvent);
                        meLMAF.Error = bytes.ReadUInt32();
                        meLMAF.RequestedSize = bytes.ReadUInt32();
                        meLMAF.Flags = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meLMAF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_TLS_ALLOC:
                        MonitorEventTLSAlloc meTLSA = new MonitorEventTLSAlloc(baseEvent);
                        meTLSA.Index = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTLSA;

                    case MF_EVENT_KIND.MF_EVENT_KIND_TLS_FREE:
                        MonitorEventTLSFree meTLSF = new MonitorEventTLSFree(baseEvent);
                        meTLSF.Index = bytes.ReadUInt32();
                        // The fields after Index are consumed and discarded.
                        bytes.ReadBoolean();
                        bytes.ReadBytes(3);
                        bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTLSF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_TLS_FREE_FAIL:
                        MonitorEventTLSFreeFail meTLSFF = new MonitorEventTLSFreeFail(baseEvent);
                        meTLSFF.Index = bytes.ReadUInt32();
                        meTLSFF.Error = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTLSFF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_MARKER:

                        MonitorEventMarker meMarker = new MonitorEventMarker(baseEvent);
                        // MarkerKind is followed by 4 padding bytes, so MarkerSystemTime starts at
                        // byte 48 of the record, an 8-byte boundary.
                        meMarker.MarkerKind = (MonitorMarkerKind)bytes.ReadInt32();
                        bytes.ReadBytes(4);  // padding

                        // Found to be helpful in reconciling windows time vs RTX64 time
                        meMarker.MarkerSystemTime = bytes.ReadUInt64();
                        // The format is detected from where a four-byte tag appears. In format
                        // 1000 the tag "IZFL" follows MarkerSystemTime directly. Otherwise those 4
                        // bytes are put back and an 8-byte counter frequency comes first. "IZFL"
                        // after the frequency means 1001. "FLIZ" after it is followed by an
                        // explicit 4-byte version number, which is checked against the supported
                        // range below. Any other tag throws.
                        byte[] text = bytes.ReadBytes(4);
                        if ((text[0] == 'I') && (text[1] == 'Z') && (text[2] == 'F') && (text[3] == 'L'))
                        {
                            // This branch sets only SessionVersion and leaves the expected
                            // WriteComplete byte as it was.
                            this.SessionVersion = SessionVersion1000;
                        }
                        else
                        {
                            // Seeking back 4 makes those bytes the first half of the 8-byte
                            // frequency.
                            bytes.BaseStream.Seek(-4, SeekOrigin.Current);
                            // Determine which version of data was logged to the file
                            meMarker.TimeStampCounterFrequency = bytes.ReadUInt64();
                            meMarker.TSCFrequency = meMarker.TimeStampCounterFrequency;
                            text = bytes.ReadBytes(4);
                            if ((text[0] == 'I') && (text[1] == 'Z') && (text[2] == 'F') && (text[3] == 'L'))
                            {
                                this.SessionVersion = SessionVersion1001;
                            }
                            else
                            {
                                if ((text[0] == 'F') && (text[1] == 'L') && (text[2] == 'I') && (text[3] == 'Z'))
                                {
                                    this.SessionVersion = bytes.ReadUInt32();
                                }
                                else
                                {
                                    throw new RTX64Exception(string.Format("Found corrupted Marker event: magic number = '{0}, {1}, {2}, {3}'!", text[0], text[1], text[2], text[3]));
                                }
                            }
                            // From here on every record must carry exactly this WriteComplete
                            // byte: 1 for format 1000 and 171 for any later format.
                            if (this.SessionVersion == SessionVersion1000)
                            {
                                this._versionedWriteComplete = 1;
                            }
                            else if (this.SessionVersion > SessionVersion1000)
                            {
                                this._versionedWriteComplete = 171;
                            }

                        }

                        // A version below 1000 is rejected. A version above 1007 is decoded with
                        // the 1007 layout and only gets a warning, because trailing fields it adds
                        // are skipped through ValidBytes.
                        if (this.SessionVersion < MinimumSupportedEventFormatVersion)
                        {
                            throw new RTX64Exception(String.Format("Monitoring session data format version ({0}) is unsupported!", this.SessionVersion));
                        }

                        if (this.SessionVersion > MaximumSupportedEventFormatVersion)
                        {
                            meMarker.ErrorMsg = "The version of the RTX64 runtime that created this monitoring session is newer"
                                + " than this version of class MonitorEvent (and its sub-classes). Some event data in this"
                                + " monitoring session will not be accessible via class MonitorEvent (and its sub-classes).";
                        }
                        // The SessionVersion set above governs every following record until
                        // another Marker changes it.
                        meMarker.Version = this.SessionVersion;
                        // These were not supported in versions prior to 1003, so attempting to read them will result in garbage data
                        if (this.SessionVersion >= SessionVersion1003 )
                        {
                            meMarker.NumberOfWindowsProcessors = bytes.ReadUInt32();
                            meMarker.NumberOfRtssProcessors = bytes.ReadUInt32();
                            // Make these values available under the appropriate name
                            meMarker.WindowsProcessorCount = meMarker.NumberOfWindowsProcessors;
                            meMarker.RtssProcessorCount = meMarker.NumberOfRtssProcessors;
                        }

                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));

                        return meMarker;

                    case MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_CREATE:
                        // The new derived class for the base event
                        MonitorEventProcessCreate mePC = new MonitorEventProcessCreate(baseEvent);
                        
                        // "The pathname of the process that was created"
                        char[] name7 = bytes.ReadChars(260);
                        // ExecutablePath is 260 UTF-16 chars (520 bytes) and CommandLine is 256
                        // chars (512 bytes), each cut at the first NUL.
                        mePC.ExecutablePath = new String(name7, 0, Array.IndexOf(name7, '\0'));
                        // "The command line used for the process"
                        name7 = bytes.ReadChars(256);
                        mePC.CommandLine = new String(name7, 0, Array.IndexOf(name7, '\0'));
                        // "The process identifier that is assigned to the new process"
                        mePC.ProcessID = bytes.ReadUInt32();
                        // "The initial thread identifier of the created process"
                        mePC.InitialThreadID = bytes.ReadUInt32();
                        // "Contains a mask that identifies the processor on which the process was created"
                        mePC.ProcessAffinityMask = bytes.ReadUInt64();
                        // "Contains processor number on which the process was created"
                        mePC.AffinedProcessor = bytes.ReadUInt32();
                        // "Process memory manager boolean flag"
                        mePC.UseLocalMemory = bytes.ReadBoolean();
                        bytes.ReadBytes(1);   //  padding
                        // "Process object reference count"
                        mePC.ReferenceCount = bytes.ReadUInt16();
                        // "Process Create flags"
                        mePC.Flags = bytes.ReadUInt32();
                        // Padding (should always be 0)
                        bytes.ReadBytes(4);                   
                        // "The handle that was given to this operation by the kernel"
                        mePC.Handle = bytes.ReadUInt64();
                        // Heap fields were appended in 1005. Format 1006 adds 2 padding bytes and
                        // the two expand sizes after them.
                        if (this.SessionVersion >= SessionVersion1005)
                        {
                            // Process memory heaps info
                            mePC.InternalMSpace = bytes.ReadUInt64();
                            mePC.ExternalMSpace = bytes.ReadUInt64();
                            mePC.InternalMSpaceInitialSize = bytes.ReadUInt32();
                            mePC.ExternalMSpaceInitialSize = bytes.ReadUInt32();
                            mePC.InternalMSpaceExpandable = bytes.ReadBoolean();
                            mePC.ExternalMSpaceExpandable = bytes.ReadBoolean();
                            mePC.InternalMSpaceShrinkable = bytes.ReadBoolean();
                            mePC.ExternalMSpaceShrinkable = bytes.ReadBoolean();
                            bytes.ReadBoolean();    //  padding
                            mePC.ExternalMSpaceCommit = bytes.ReadBoolean();
                        }
                        if (this.SessionVersion >= SessionVersion1006)
                        {
                            // Padding
                            bytes.ReadBytes(2);
                            mePC.InternalMSpaceExpandSize = bytes.ReadUInt32();
                            mePC.ExternalMSpaceExpandSize = bytes.ReadUInt32();                            
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        // Windows does not provide a good way to get the PID -> pathname  mapping for processes
                        // we used to launch through RTX64. Instead of doing an expensive call to auto enum the 
                        // process list constantly, just record this data into the map. The monitoring data can
                        // then be started before the process is launched and we will still have the pathname for the
                        // process that gets made later.
                        if ((mePC.Flags & 36) == 0)
                        {
                            // Processes whose Flags share any bit with 36 are left out of the map.
                            // The getter loads rtpidmap.dat first, so a created process overrides
                            // any entry from that file for the same PID. The update comes after
                            // the stream has moved to the next record, so a failure here does not
                            // misalign reading.
                            PIDToPathname[mePC.ProcessID] = mePC.ExecutablePath;
                        }
                        return mePC;
            

                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_CREATE:
                        // Because the sizes of types are not always the same regardless of architecture (x86 vs !x86)
                        // some types of events are sensitive to this. (that would be our own dumb fault in that we put 
                        // some architecture sensitive data types in our monitoring event structures)
                        // Hence, if we are unable to identify the monitoring data version, we cannot safely interpret
                        // any of the monitoring event details.  Caveat: if synchronizing on a batch file, we should
                        // have already gotten the version info from reading the initial Marker event.
                        if (this.SessionVersion == 0)
                        {
                            baseEvent.ErrorMsg = "Unable to determine version of event";
                            bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                            return baseEvent;
                        }
                        MonitorEventThreadCreate meTC1 = new MonitorEventThreadCreate(baseEvent);
                        meTC1.ThreadID = bytes.ReadUInt32();
                        meTC1.CurrentProcessID = bytes.ReadUInt32();
                        meTC1.StackSize = bytes.ReadUInt32();
                        UInt32 reserved2 = bytes.ReadUInt32();
                        meTC1.StartFunction = bytes.ReadUInt64();
                        meTC1.Argument = bytes.ReadUInt64();
                        meTC1.Priority = bytes.ReadUInt32();
                        // Before 1003, TimeQuantum is 4 bytes with no padding. From 1003, 4
                        // padding bytes align the 8-byte value.
                        if (this.SessionVersion < SessionVersion1003)
                        {
                            meTC1.TimeQuantum = bytes.ReadUInt32();
                        }
                        else
                        {
                            bytes.ReadBytes(4);   // padding
                            meTC1.TimeQuantum = bytes.ReadUInt64();
                        }
                        meTC1.SuspendCount = bytes.ReadUInt32();
                        bytes.ReadBytes(4);   // padding
                        meTC1.ProcessAffinityMask = bytes.ReadUInt64();
                        meTC1.AffinedProcessor = bytes.ReadUInt32();
                        meTC1.State = bytes.ReadUInt16();
                        meTC1.ReferenceCount = bytes.ReadUInt16();
                        // Format 1000 has no IsProxyThread byte or its padding, so there Flags
                        // follows ReferenceCount directly.
                        if (this.SessionVersion > SessionVersion1000)
                        {
                            meTC1.IsProxyThread = bytes.ReadBoolean();
                            bytes.ReadBytes(1);   // padding
                        }
                        meTC1.Flags = bytes.ReadUInt16();
                        bytes.ReadBytes(4);                   // padding
                        meTC1.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTC1;
                    
                    case MF_EVENT_KIND.MF_EVENT_KIND_EVENT_CREATE:
                        MonitorEventEventCreate meEC = new MonitorEventEventCreate(baseEvent);
                        meEC.ManualReset = bytes.ReadBoolean();
                        meEC.InitiallySignaled = bytes.ReadBoolean();
                        byte[] pad6 = bytes.ReadBytes(2);
                        meEC.WaitingThreadCount = bytes.ReadUInt32();
                        meEC.ReferenceCount = bytes.ReadUInt16();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] name5 = bytes.ReadChars(260); // "The name of the event object  
                            meEC.Name = new string(name5, 0, Array.IndexOf(name5, '\0'));
                        }
                        else
                        {
                            meEC.Name = string.Empty;
                        }
                        byte[] padding3 = bytes.ReadBytes(6);   // padding
                        meEC.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meEC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_CREATE:
                        MonitorEventSemaphoreCreate meSC = new MonitorEventSemaphoreCreate(baseEvent);
                        meSC.MaxCount = bytes.ReadUInt32();
                        meSC.CurrentCount = bytes.ReadUInt32();
                        meSC.WaitingThreadCount = bytes.ReadUInt32();
                        meSC.ReferenceCount = bytes.ReadUInt16();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] name11 = bytes.ReadChars(260);
                            meSC.Name = new string(name11, 0, Array.IndexOf(name11, '\0'));
                        }
                        else
                        {
                            meSC.Name = string.Empty;
                        }
                        byte[] pad10 = bytes.ReadBytes(2);    // padding
                        meSC.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SHARED_MEMORY_CREATE:
                        if (this.SessionVersion == 0)
                        {
                            baseEvent.ErrorMsg = "Unable to determine version of event";
                            // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                            bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                            return baseEvent;
                        }
                        MonitorEventSharedMemoryCreate meSMC = new MonitorEventSharedMemoryCreate(baseEvent);
                        meSMC.Flags = bytes.ReadUInt32();
                        // After format 1000, Size widened from 4 to 8 bytes, with 4 padding bytes
                        // to align it.
                        if (this.SessionVersion > SessionVersion1000)
                        {
                            bytes.ReadBytes(4);  // padding
                            meSMC.Size = bytes.ReadUInt64();
                        }
                        else
                        {
                            meSMC.Size = Convert.ToUInt64(bytes.ReadUInt32());
                        }
                        meSMC.Address = bytes.ReadUInt64();
                        meSMC.ReferenceCount = bytes.ReadUInt16();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] name15 = bytes.ReadChars(260);
                            meSMC.Name = new string(name15, 0, Array.IndexOf(name15, '\0'));
                        }
                        else
                        {
                            meSMC.Name = string.Empty;
                        }
                        byte[] pad17 = bytes.ReadBytes(6);     // padding
                        meSMC.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSMC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SHUTDOWN_HANDLER_CREATE:
                        MonitorEventShutdownHandlerCreate meSHC = new MonitorEventShutdownHandlerCreate(baseEvent);
                        meSHC.Function = bytes.ReadUInt64();
                        meSHC.Context = bytes.ReadUInt64();
                        meSHC.CurrentThreadID = bytes.ReadUInt32();
                        meSHC.ThreadPriority = bytes.ReadUInt32();
                        meSHC.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSHC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_HEAP_CREATE:
                        MonitorEventHeapCreate meHC = new MonitorEventHeapCreate(baseEvent);
                        meHC.CreateOptions = bytes.ReadUInt32();
                        meHC.InitialSize = bytes.ReadUInt32();
                        meHC.MaxSize = bytes.ReadUInt32();
                        Int32 pad15 = bytes.ReadInt32();
                        meHC.MutexUniqueID = bytes.ReadUInt64();
                        meHC.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meHC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_HEAP_DESTROY:
                        MonitorEventHeapDestroy meHD = new MonitorEventHeapDestroy(baseEvent);
                        meHD.Size = bytes.ReadInt32();
                        bytes.ReadBytes(4);  // pad
                        meHD.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meHD;

                    case MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_DESTROY:
                        MonitorEventProcessDestroy mePD = new MonitorEventProcessDestroy(baseEvent);
                        mePD.CurrentProcessID = bytes.ReadUInt32();
                        mePD.Exitcode = bytes.ReadUInt32();
                        mePD.ProcessorAffinityMask = bytes.ReadUInt64();
                        mePD.AffinedProcessor = bytes.ReadUInt32();
                        mePD.Flags = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return mePD;

                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_DESTROY:
                        MonitorEventThreadDestroy meTD1 = new MonitorEventThreadDestroy(baseEvent);
                        meTD1.CurrentThreadID = bytes.ReadUInt32();
                        meTD1.CurrentProcessID = bytes.ReadUInt32();
                        meTD1.Exitcode = bytes.ReadUInt32();
                        meTD1.Priority = bytes.ReadUInt32();
                        // From 1003, TimeQuantum is 8 bytes and SuspendCount is followed by 4
                        // padding bytes.
                        if (this.SessionVersion < SessionVersion1003)
                        {
                            meTD1.TimeQuantum = bytes.ReadUInt32();
                            meTD1.SuspendCount = bytes.ReadUInt32();
                        }
                        else
                        {
                            meTD1.TimeQuantum = bytes.ReadUInt64();
                            meTD1.SuspendCount = bytes.ReadUInt32();
                            bytes.ReadBytes(4);  // padding
                        }
                        meTD1.ProcessorAffinityMask = bytes.ReadUInt64();
                        meTD1.AffinedProcessor = bytes.ReadUInt32();
                        meTD1.State = bytes.ReadUInt16();
                        meTD1.Flags = bytes.ReadUInt16();
                        // Support for CLOS feature
                        if (this.SessionVersion > SessionVersion1000)
                        {
                            meTD1.IsProxyThread = bytes.ReadBoolean();
                            bytes.ReadBytes(3);  // padding
                        }
                        // Support for HFI feature
                        if (this.SessionVersion >= SessionVersion1007)
                        {
                            meTD1.HFIClassID = bytes.ReadUInt32();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTD1;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_DESTROY:
                        MonitorEventSemaphoreDestroy meSD = new MonitorEventSemaphoreDestroy(baseEvent);
                        meSD.MaximumCount = bytes.ReadUInt32();
                        meSD.CurrentCount = bytes.ReadUInt32();
                        meSD.WaitingThreadCount = bytes.ReadUInt32();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] str = bytes.ReadChars(260); // "The name that is to be associated with the semaphore object
                            meSD.Name = new string(str, 0, Array.IndexOf(str, '\0'));
                        }
                        else
                        {
                            meSD.Name = string.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSD;

                    case MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_DESTROY:
                        MonitorEventMutexDestroy meMD = new MonitorEventMutexDestroy(baseEvent);
                        meMD.Count = bytes.ReadUInt32();
                        meMD.Abandoned = bytes.ReadBoolean();
                        byte[] pad9 = bytes.ReadBytes(3);   // padding
                        meMD.OwnerProcessID = bytes.ReadUInt32();
                        meMD.OwnerThreadID = bytes.ReadUInt32();
                        meMD.Priority = bytes.ReadUInt32();
                        meMD.WaitingThreadCount = bytes.ReadUInt32();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] str16 = bytes.ReadChars(260);
                            meMD.Name = new string(str16, 0, Array.IndexOf(str16, '\0'));
                        }
                        else
                        {
                            meMD.Name = string.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meMD;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SHARED_MEMORY_DESTROY:
                        MonitorEventSharedMemoryDestroy meSMD = new MonitorEventSharedMemoryDestroy(baseEvent);
                        meSMD.Flags = bytes.ReadUInt32();
                        meSMD.Size = bytes.ReadUInt32();
                        meSMD.Address = bytes.ReadUInt64();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] str17 = bytes.ReadChars(260);
                            meSMD.Name = new string(str17, 0, Array.IndexOf(str17, '\0'));
                        }
                        else
                        {
                            meSMD.Name = string.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSMD;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SHUTDOWN_HANDLER_DESTROY:
                        MonitorEventShutdownHandlerDestroy meSHD = new MonitorEventShutdownHandlerDestroy(baseEvent);
                        meSHD.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSHD;

                    case MF_EVENT_KIND.MF_EVENT_KIND_HANDLE_CLOSE:
                        MonitorEventHandleClosed meHCl = new MonitorEventHandleClosed(baseEvent);
                        meHCl.Handle = bytes.ReadUInt64();
                        meHCl.OTHandle = (ObjectType)bytes.ReadByte();
                        bytes.ReadBytes(1);    // padding
                        meHCl.ReferenceCount = bytes.ReadUInt16();
                        // The closed object's name exists only from format 1007. Earlier records
                        // leave Name unassigned here.
                        if (this.SessionVersion >= SessionVersion1007)
                        {
                            char[] str8 = bytes.ReadChars(260);
                            meHCl.Name = new string(str8, 0, Array.IndexOf(str8, '\0'));
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meHCl;

                    case MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_OPEN:
                        MonitorEventProcessOpen meO = new MonitorEventProcessOpen(baseEvent);
                        meO.ProcessID = bytes.ReadUInt32();
                        UInt32 reserved34 = bytes.ReadUInt32();
                        meO.Handle = bytes.ReadUInt64();
                        meO.ProcessorAffinityMask = bytes.ReadUInt64();
                        meO.AffinedProcessor = bytes.ReadUInt32();
                        meO.ReferenceCount = bytes.ReadUInt16();
                        UInt16 pad12 = bytes.ReadUInt16();
                        meO.Flags = bytes.ReadUInt32();
                        char[] name4 = bytes.ReadChars(260);
                        meO.ExecutablePath = new string(name4, 0, Array.IndexOf(name4, '\0'));
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meO;

                    case MF_EVENT_KIND.MF_EVENT_KIND_EVENT_OPEN:
                        MonitorEventEventOpen meOE = new MonitorEventEventOpen(baseEvent);
                        meOE.Handle = bytes.ReadUInt64();
                        meOE.ManualReset = bytes.ReadBoolean();
                        meOE.State = bytes.ReadBoolean();
                        meOE.ReferenceCount = bytes.ReadUInt16();
                        meOE.WaitingThreadCount = bytes.ReadUInt32();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] name6 = bytes.ReadChars(260); // Name
                            meOE.Name = new string(name6, 0, Array.IndexOf(name6, '\0'));
                        }
                        else
                        {
                            meOE.Name = string.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meOE;

                    case MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_OPEN:
                        MonitorEventMutexOpen meMO = new MonitorEventMutexOpen(baseEvent);
                        meMO.Handle = bytes.ReadUInt64();
                        meMO.Count = bytes.ReadUInt32();
                        meMO.Abandoned = bytes.ReadBoolean();
                        byte[] pad8 = bytes.ReadBytes(3);   // padding
                        meMO.OwnerProcessID = bytes.ReadUInt32();
                        meMO.OwnerThreadID = bytes.ReadUInt32();
                        meMO.Priority = bytes.ReadUInt32();
                        meMO.WaitingThreadCount = bytes.ReadUInt32();
                        meMO.ReferenceCount = bytes.ReadUInt16();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] mstr = bytes.ReadChars(260);
                            meMO.Name = new string(mstr, 0, Array.IndexOf(mstr, '\0'));
                        }
                        else
                        {
                            meMO.Name = string.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meMO;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_OPEN:
                        MonitorEventSemaphoreOpen meSO = new MonitorEventSemaphoreOpen(baseEvent);
                        meSO.Handle = bytes.ReadUInt64();
                        meSO.MaximumCount = bytes.ReadUInt32();
                        meSO.CurrentCount = bytes.ReadUInt32();
                        meSO.WaitingThreadCount = bytes.ReadUInt32();
                        meSO.ReferenceCount = bytes.ReadUInt16();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] mstr1 = bytes.ReadChars(260);
                            meSO.Name = new string(mstr1, 0, Array.IndexOf(mstr1, '\0'));
                        }
                        else
                        {
                            meSO.Name = string.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSO;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SHARED_MEMORY_OPEN:
                        MonitorEventSharedMemoryOpen meSMO = new MonitorEventSharedMemoryOpen(baseEvent);
                        meSMO.Handle = bytes.ReadUInt64();
                        meSMO.Flags = bytes.ReadUInt32();
                        meSMO.Size = bytes.ReadUInt32();
                        meSMO.Address = bytes.ReadUInt64();
                        meSMO.ReferenceCount = bytes.ReadUInt16();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] mstr3 = bytes.ReadChars(260);  // "The name associated with the shared memory"
                            meSMO.Name = new string(mstr3, 0, Array.IndexOf(mstr3, '\0'));
                        }
                        else
                        {
                            meSMO.Name = string.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSMO;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SUBSYSTEM_STOP:
                        MonitorEventSubsystemStop meSS = new MonitorEventSubsystemStop(baseEvent);
                        meSS.SystemTime = bytes.ReadInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_LINEBASED_RELEASE:
                        MonitorEventInterruptLineBasedRelease meILR = new MonitorEventInterruptLineBasedRelease(baseEvent);
                        meILR.Handle = bytes.ReadUInt64();
                        meILR.ISTFunction = bytes.ReadUInt64();
                        meILR.ISRFunction = bytes.ReadUInt64();
                        meILR.Context = bytes.ReadUInt64();
                        meILR.ISTThreadPriority = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meILR;

                    case MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_MESSAGEBASED_RELEASE:
                        MonitorEventInterruptMessagebasedRelease meIMR = new MonitorEventInterruptMessagebasedRelease(baseEvent);
                        meIMR.Handle = bytes.ReadUInt64();
                        meIMR.ISTFunction = bytes.ReadUInt64();
                        meIMR.ISRFunction = bytes.ReadUInt64();
                        meIMR.Context = bytes.ReadUInt64();
                        meIMR.ISTThreadPriority = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meIMR;

                    case MF_EVENT_KIND.MF_EVENT_KIND_BUGCHECK_RTSS_RESERVED:
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        // This kind is skipped and the next record is returned in its place, so
                        // callers never receive it. Each consecutive record of this kind adds one
                        // level of recursion.
                        return ReadNextMfEvent(bytes);

                    case MF_EVENT_KIND.MF_EVENT_KIND_EXCEPTION_INTERRUPT:
                        MonitorEventExceptionInterrupt meEI = new MonitorEventExceptionInterrupt(baseEvent);
                        meEI.ExceptionValue = bytes.ReadUInt32();
                        UInt32 reserved36 = bytes.ReadUInt32();
                        meEI.ExceptionRIP = bytes.ReadUInt64();
                        meEI.ExceptionRSP = bytes.ReadUInt64();
                        meEI.ExceptionFP = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meEI;

                    case MF_EVENT_KIND.MF_EVENT_KIND_IDEAL_PROCESSOR_SET:
                        MonitorEventIdealProcessorSet meIPS = new MonitorEventIdealProcessorSet(baseEvent);
                        meIPS.TargetThreadHandle = bytes.ReadUInt64();
                        meIPS.TargetThreadID = bytes.ReadUInt32();
                        meIPS.TargetProcessID = bytes.ReadUInt32();
                        meIPS.NewIdealProcessor = bytes.ReadUInt32();
                        meIPS.PreviousIdealProcessor = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meIPS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_WFSOEX_WAIT:
                        MonitorEventWFSOEXWait meWFSZ = new MonitorEventWFSOEXWait(baseEvent);
                        meWFSZ.Handle = bytes.ReadUInt64();
                        meWFSZ.Timeout = bytes.ReadUInt64();
                        meWFSZ.WaitObjectType = (ObjectType)bytes.ReadByte();
                        bytes.ReadBytes(3);    // padding
                        meWFSZ.WaitingThreadCount = bytes.ReadUInt32(); 
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meWFSZ;

                    case MF_EVENT_KIND.MF_EVENT_KIND_WFSOEX_RETURN:
                        MonitorEventWFSOEXReturned meWFSX = new MonitorEventWFSOEXReturned(baseEvent);
                        meWFSX.Handle = bytes.ReadUInt64();
                        meWFSX.Timeout = bytes.ReadUInt64();
                        meWFSX.WaitObjectType = (ObjectType)bytes.ReadByte();
                        bytes.ReadBytes(3);   // padding
                        meWFSX.ReturnValue = bytes.ReadUInt32();
                        meWFSX.WaitingThreadCount = bytes.ReadUInt32();
                        // From 1003, the signaled object's id follows 4 padding bytes.
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            bytes.ReadBytes(4);  // padding
                            meWFSX.SignaledObjectUniqueID = bytes.ReadUInt64(); 
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meWFSX;

                    case MF_EVENT_KIND.MF_EVENT_KIND_WFMOEX_WAIT:
                        MonitorEventWFMOEXWait meWFMZ = new MonitorEventWFMOEXWait(baseEvent);
                        meWFMZ.Count = bytes.ReadUInt32();
                        UInt32 padWFMZ = bytes.ReadUInt32();
                        meWFMZ.Handles = new UInt64[MAX_WAITED_OBJECTS_64];
                        meWFMZ.ObjectTypes = new ObjectType[MAX_WAITED_OBJECTS_64];
                        meWFMZ.ObjectUniqueIDs = new UInt64[MAX_WAITED_OBJECTS_64];
                        // The layout is: 16 handles, Timeout, 16 one-byte types, then from 1003 16
                        // unique ids, then from 1004 the remaining 48 handles, 48 types and 48
                        // ids. Slots absent from the record stay 0. For example, a 1003 record
                        // fills indexes 0-15 of all three arrays and leaves 16-63 at 0.
                        for (int i = 0; i < MAX_WAITED_OBJECTS_32; i++)
                        {
                            meWFMZ.Handles[i] = bytes.ReadUInt64();
                        }
                        meWFMZ.Timeout = bytes.ReadUInt64();
                        for (int i = 0; i < MAX_WAITED_OBJECTS_32; i++)
                        {
                            meWFMZ.ObjectTypes[i] = (ObjectType)bytes.ReadByte();
                        }
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            for (int i = 0; i < MAX_WAITED_OBJECTS_32; i++)
                            {
                                meWFMZ.ObjectUniqueIDs[i] = bytes.ReadUInt64();
                            }
                        }
                        if (this.SessionVersion >= SessionVersion1004)
                        {
                            for (int i = MAX_WAITED_OBJECTS_32; i < MAX_WAITED_OBJECTS_64; i++)
                            {
                                meWFMZ.Handles[i] = bytes.ReadUInt64();
                            }
                            for (int i = MAX_WAITED_OBJECTS_32; i < MAX_WAITED_OBJECTS_64; i++)
                            {
                                meWFMZ.ObjectTypes[i] = (ObjectType)bytes.ReadByte();
                            }
                            for (int i = MAX_WAITED_OBJECTS_32; i < MAX_WAITED_OBJECTS_64; i++)
                            {
                                meWFMZ.ObjectUniqueIDs[i] = bytes.ReadUInt64();
                            }
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meWFMZ;

                    case MF_EVENT_KIND.MF_EVENT_KIND_WFMOEX_RETURN:
                        MonitorEventWFMOEXReturned meWFMX = new MonitorEventWFMOEXReturned(baseEvent);
                        meWFMX.Count = bytes.ReadUInt32();
                        UInt32 pad18 = bytes.ReadUInt32();
                        meWFMX.Handles = new UInt64[MAX_WAITED_OBJECTS_64];
                        meWFMX.ObjectTypes = new ObjectType[MAX_WAITED_OBJECTS_64];
                        meWFMX.ObjectUniqueIDs = new UInt64[MAX_WAITED_OBJECTS_64];
                        for (int i = 0; i < MAX_WAITED_OBJECTS_32; i++)
                        {
                            meWFMX.Handles[i] = bytes.ReadUInt64();
                        }
                        meWFMX.Timeout = bytes.ReadUInt64();
                        for (int i = 0; i < MAX_WAITED_OBJECTS_32; i++)
                        {
                            meWFMX.ObjectTypes[i] = (ObjectType)bytes.ReadByte();
                        }
                        // In the return record, ReturnValue follows the 16 types, and from 1003
                        // four padding bytes come before the unique ids.
                        meWFMX.ReturnValue = bytes.ReadUInt32();
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            bytes.ReadBytes(4);  // padding
                            for (int i = 0; i < MAX_WAITED_OBJECTS_32; i++)
                            {
                                meWFMX.ObjectUniqueIDs[i] = bytes.ReadUInt64();
                            }
                        }
                        if (this.SessionVersion >= SessionVersion1004)
                        {
                            for (int i = MAX_WAITED_OBJECTS_32; i < MAX_WAITED_OBJECTS_64; i++)
                            {
                                meWFMX.Handles[i] = bytes.ReadUInt64();
                            }
                            for (int i = MAX_WAITED_OBJECTS_32; i < MAX_WAITED_OBJECTS_64; i++)
                            {
                                meWFMX.ObjectTypes[i] = (ObjectType)bytes.ReadByte();
                            }
                            for (int i = MAX_WAITED_OBJECTS_32; i < MAX_WAITED_OBJECTS_64; i++)
                            {
                                meWFMX.ObjectUniqueIDs[i] = bytes.ReadUInt64();
                            }
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meWFMX;

                    case MF_EVENT_KIND.MF_EVENT_KIND_MUTEX_RELEASE:
                        MonitorEventMutexRelease meMR = new MonitorEventMutexRelease(baseEvent);
                        meMR.MutexCount = bytes.ReadUInt32();
                        meMR.ThreadWaitingCount = bytes.ReadUInt32();
                        meMR.Handle = bytes.ReadUInt64();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] str2 = bytes.ReadChars(260);  // "The name of the mutex object
                            meMR.Name = new string(str2, 0, Array.IndexOf(str2, '\0'));
                        }
                        else
                        {
                            meMR.Name = string.Empty;
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meMR;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_RELEASE:
                        MonitorEventSemaphoreRelease meSR = new MonitorEventSemaphoreRelease(baseEvent);
                        meSR.ReleaseCount = bytes.ReadUInt32();
                        meSR.NewCount = bytes.ReadUInt32();
                        meSR.PreviousCount = bytes.ReadUInt32();
                        meSR.ThreadWaitingCount = bytes.ReadUInt32();
                        if ((this.SessionVersion >= SessionVersion1003) && (baseEvent._mFlags & 1u) == 0 ||
                            (this.SessionVersion < SessionVersion1003))
                        {
                            char[] str3 = bytes.ReadChars(260);
                            meSR.Name = new string(str3, 0, Array.IndexOf(str3, '\0'));
                        }
                        else
                        {
                            meSR.Name = string.Empty;
                        }
                        // The Handle follows the name field only from 1003.
                        if (this.SessionVersion >= SessionVersion1003)
                        {
                            meSR.Handle = bytes.ReadUInt64();
                        }
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSR;

                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SLEEP:
                        MonitorEventThreadSleep meTSl = new MonitorEventThreadSleep(baseEvent);
                        meTSl.Duration = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTSl;

                    case MF_EVENT_KIND.MF_EVENT_KIND_WINDOWS_MEMORY_ALLOC:
                        MonitorEventWindowsMemoryAlloc meWMA = new MonitorEventWindowsMemoryAlloc(baseEvent);
                        meWMA.Address = bytes.ReadUInt64();
                        meWMA.Size = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meWMA;

                    case MF_EVENT_KIND.MF_EVENT_KIND_WINDOWS_MEMORY_ALLOC_FAIL:
                        MonitorEventWindowsMemoryAllocFailed meWMAF = new MonitorEventWindowsMemoryAllocFailed(baseEvent);
                        meWMAF.Size = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meWMAF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CONTIGUOUS_MEMORY_ALLOC:
                        MonitorEventContiguousMemoryAlloc meCMA = new MonitorEventContiguousMemoryAlloc(baseEvent);
                        meCMA.Address = bytes.ReadUInt64();
                        meCMA.Size = bytes.ReadUInt32();
                        UInt32 reserved4 = bytes.ReadUInt32();
                        meCMA.PhysicalAddressLimit = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCMA;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CONTIGUOUS_MEMORY_ALLOC_FAIL:
                        MonitorEventContiguousMemoryAllocFailed meCMAF = new MonitorEventContiguousMemoryAllocFailed(baseEvent);
                        meCMAF.Size = bytes.ReadUInt32();
                        UInt32 reserved5 = bytes.ReadUInt32();
                        meCMAF.PhysicalAddressLimit = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCMAF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CONTIGUOUS_MEMORY_ALLOC_SPECIFY_CACHE:
                        MonitorEventContiguousMemoryAllocSpecifyCache meCMAC = new MonitorEventContiguousMemoryAllocSpecifyCache(baseEvent);
                        meCMAC.Address = bytes.ReadUInt64();
                        meCMAC.Size = bytes.ReadUInt32();
                        UInt32 reserved6 = bytes.ReadUInt32();
                        meCMAC.PhysicalAddressLimitLow = bytes.ReadUInt64();
                        meCMAC.PhysicalAddressLimitHigh = bytes.ReadUInt64();
                        meCMAC.BoundaryPhysicalAddressMultiple = bytes.ReadUInt64();
                        meCMAC.CacheType = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCMAC;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CONTIGUOUS_MEMORY_ALLOC_SPECIFY_CACHE_FAIL:
                        MonitorEventContiguousMemoryAllocSpecifyCacheFailed meCMASF = new MonitorEventContiguousMemoryAllocSpecifyCacheFailed(baseEvent);
                        meCMASF.Size = bytes.ReadUInt32();
                        UInt32 reserved7 = bytes.ReadUInt32();
                        meCMASF.PhysicalAddressLimitLow = bytes.ReadUInt64();
                        meCMASF.PhysicalAddressLimitHigh = bytes.ReadUInt64();
                        meCMASF.BoundaryPhysicalAddressMultiple = bytes.ReadUInt64();
                        meCMASF.CacheType = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCMASF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_HEAP_ALLOC:
                        MonitorEventHeapAlloc meHA = new MonitorEventHeapAlloc(baseEvent);
                        meHA.Address = bytes.ReadUInt64();
                        meHA.Size = bytes.ReadUInt32();
                        UInt32 reserved9 = bytes.ReadUInt32();
                        meHA.Handle = bytes.ReadUInt64();
                        meHA.Flags = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meHA;

                    case MF_EVENT_KIND.MF_EVENT_KIND_HEAP_ALLOC_FAIL:
                        MonitorEventHeapAllocFailed meHAF = new MonitorEventHeapAllocFailed(baseEvent);
                        meHAF.Size = bytes.ReadUInt32();
                        UInt32 reserved10 = bytes.ReadUInt32();
                        meHAF.Handle = bytes.ReadUInt64();
                        meHAF.Flags = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meHAF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_HEAP_REALLOC:
                        MonitorEventHeapReAlloc meHRA = new MonitorEventHeapReAlloc(baseEvent);
                        meHRA.OldAddress = bytes.ReadUInt64();
                        meHRA.NewAddress = bytes.ReadUInt64();
                        meHRA.OldSize = bytes.ReadUInt64();
                        meHRA.NewSize = bytes.ReadUInt64();
                        meHRA.Handle = bytes.ReadUInt64();
                        meHRA.Flags = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meHRA;

                    case MF_EVENT_KIND.MF_EVENT_KIND_WINDOWS_MEMORY_FREE:
                        MonitorEventWindowsMemoryFree meWMF = new MonitorEventWindowsMemoryFree(baseEvent);
                        meWMF.Address = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meWMF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_WINDOWS_MEMORY_FREE_FAIL:
                        MonitorEventWindowsMemoryFreeFail meWMFF = new MonitorEventWindowsMemoryFreeFail(baseEvent);
                        meWMFF.Address = bytes.ReadUInt64();
                        meWMFF.Error = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meWMFF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_FREE:
                        MonitorEventLocalMemoryFree meLMF = new MonitorEventLocalMemoryFree(baseEvent);
                        meLMF.Address = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meLMF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_FREE_FAIL:
                        MonitorEventLocalMemoryFreeFail meLMFF = new MonitorEventLocalMemoryFreeFail(baseEvent);
                        meLMFF.Address = bytes.ReadUInt64();
                        meLMFF.Error = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meLMFF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CONTIGUOUS_MEMORY_FREE:
                        MonitorEventContiguousMemoryFree meCMF = new MonitorEventContiguousMemoryFree(baseEvent);
                        meCMF.Address = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCMF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CONTIGUOUS_MEMORY_FREE_FAIL:
                        MonitorEventContiguousMemoryFreeFail meCMFF = new MonitorEventContiguousMemoryFreeFail(baseEvent);
                        meCMFF.Address = bytes.ReadUInt64();
                        meCMFF.Error = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCMFF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_HEAP_FREE:
                        MonitorEventHeapFree meHF = new MonitorEventHeapFree(baseEvent);
                        meHF.Address = bytes.ReadUInt64();
                        meHF.Handle = bytes.ReadUInt64();
                        meHF.Flags = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meHF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_HEAP_FREE_FAIL:
                        MonitorEventHeapFreeFail meHFF = new MonitorEventHeapFreeFail(baseEvent);
                        meHFF.Address = bytes.ReadUInt64();
                        meHFF.Handle = bytes.ReadUInt64();
                        meHFF.Flags = bytes.ReadUInt32();
                        meHFF.Error = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meHFF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_TIME_QUANTUM_EXPIRE:
                        // Because the sizes of types are not always the same regardless of architecture (x86 vs !x86)
                        // some types of events are sensitive to this. (that would be our own dumb fault in that we put 
                        // some architecture sensitive data types in our monitoring event structures)
                        // Hence, if we are unable to identify the monitoring data version, we cannot safely interpret
                        // any of the monitoring event details.  Caveat: if synchronizing on a batch file, we should
                        // have already gotten the version info from reading the initial Marker event.
                        if (this.SessionVersion == 0)
                        {
                            baseEvent.ErrorMsg = "Unable to determine version of event";
                            bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                            return baseEvent;
                        }
                        MonitorEventTimeQuantumExpired meTQE = new MonitorEventTimeQuantumExpired(baseEvent);

                        // Format 1000 has no thread or process id in this record. From 1001 they
                        // are also copied to ThreadID and ProcessID.
                        if (this.SessionVersion > SessionVersion1000)
                        {
                            meTQE.ExpiredThreadID = bytes.ReadUInt32();
                            meTQE.ExpiredProcessID = bytes.ReadUInt32();
                            meTQE.ThreadID = meTQE.ExpiredThreadID;
                            meTQE.ProcessID = meTQE.ExpiredProcessID;
                        }
                        // Quantum is 4 bytes before 1003 and 8 bytes from 1003 on.
                        if (this.SessionVersion < SessionVersion1003)
                        {
                            meTQE.Quantum = bytes.ReadUInt32();
                        }
                        else
                        {
                            meTQE.Quantum = bytes.ReadUInt64();
                        }
                        meTQE.Priority = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTQE;

                    case MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_MAP:
                        MonitorEventMemoryMap meM = new MonitorEventMemoryMap(baseEvent);
                        meM.VirtualAddress = bytes.ReadUInt64();
                        meM.PhysicalAddress = bytes.ReadUInt64();
                        meM.Size = bytes.ReadUInt32();
                        meM.CacheType = (MEMORY_CACHING_TYPE)bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meM;

                    case MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_UNMAP:
                        MonitorEventMemoryUnmap meMU = new MonitorEventMemoryUnmap(baseEvent);
                        meMU.VirtualAddress = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meMU;

                    case MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_EXPAND:
                        MonitorEventLocalMemoryExpand meLME = new MonitorEventLocalMemoryExpand(baseEvent);
                        meLME.ExpandSize = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meLME;

                    case MF_EVENT_KIND.MF_EVENT_KIND_LOCAL_MEMORY_SHRINK:
                        MonitorEventLocalMemoryShrink meLMS = new MonitorEventLocalMemoryShrink(baseEvent);
                        meLMS.ShrinkSize = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meLMS;

                    case MF_EVENT_KIND.MF_EVENT_KIND_MODULE_LOAD:
                        MonitorEventModuleLoad meML = new MonitorEventModuleLoad(baseEvent);
                        // Module paths are 260 UTF-8 bytes cut at the first zero byte. A full
                        // field without one makes IndexOf return -1, and GetString throws
                        // ArgumentOutOfRangeException.
                        byte[] mstrb9 = bytes.ReadBytes(260);
                        meML.Pathname = Encoding.UTF8.GetString(mstrb9, 0, Array.IndexOf(mstrb9, (byte)0));
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meML;

                    case MF_EVENT_KIND.MF_EVENT_KIND_MODULE_UNLOAD:
                        MonitorEventModuleUnload meTU = new MonitorEventModuleUnload(baseEvent);
                        byte[] mstrb10 = bytes.ReadBytes(260);
                        meTU.Pathname = Encoding.UTF8.GetString(mstrb10, 0, Array.IndexOf(mstrb10, (byte)0));
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTU;

                    case MF_EVENT_KIND.MF_EVENT_KIND_FILE_CREATE:
                        MonitorEventFileCreate meTF = new MonitorEventFileCreate(baseEvent);
                        meTF.Handle = bytes.ReadUInt64();
                        // The file name field is 520 bytes, that is 260 UTF-16 units.
                        byte[] mstrb11 = bytes.ReadBytes(520);
                        meTF.FileName = Encoding.Unicode.GetString(mstrb11, 0, Array.IndexOf(mstrb11, (byte)0));
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTF;

                    case MF_EVENT_KIND.MF_EVENT_KIND_FILE_DESTROY:
                        MonitorEventFileDestroy meTFD = new MonitorEventFileDestroy(baseEvent);
                        meTFD.Handle = bytes.ReadUInt64();
                        byte[] mstrb12 = bytes.ReadBytes(520);
                        meTFD.FileName = Encoding.Unicode.GetString(mstrb12, 0, Array.IndexOf(mstrb12, (byte)0));
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTFD;

                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_TERMINATE:
                        MonitorEventThreadTerminate meTT = new MonitorEventThreadTerminate(baseEvent);
                        meTT.ThreadExitCode = bytes.ReadUInt32();
                        meTT.ExitCode = meTT.ThreadExitCode;
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTT;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SRI_TO_WINDOWS:
                        MonitorEventSriToWindows meSW = new MonitorEventSriToWindows(baseEvent);
                        byte[] mstrb18 = bytes.ReadBytes(50);    // MAX_ASSOCIATED_API_NAME_LENGTH - 1
                        meSW.SRIFunctionName = Encoding.UTF8.GetString(mstrb18, 0, Array.IndexOf(mstrb18, (byte)0));
                        meSW.FunctionName = meSW.SRIFunctionName;
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSW;

                    case MF_EVENT_KIND.MF_EVENT_KIND_SRI_TO_WINDOWS_RETURN:
                        MonitorEventSriToWindowsReturn meSWR = new MonitorEventSriToWindowsReturn(baseEvent);
                        byte[] mstrb19 = bytes.ReadBytes(50);     // MAX_ASSOCIATED_API_NAME_LENGTH - 1
                        meSWR.SRIFunctionName = Encoding.UTF8.GetString(mstrb19, 0, Array.IndexOf(mstrb19, (byte)0));
                        meSWR.FunctionName = meSWR.SRIFunctionName;
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meSWR;
                    
                    case MF_EVENT_KIND.MF_EVENT_KIND_THREAD_OPEN:
                        // Because the sizes of types are not always the same regardless of architecture (x86 vs !x86)
                        // some types of events are sensitive to this. (that would be our own dumb fault in that we put 
                        // some architecture sensitive data types in our monitoring event structures)
                        // Hence, if we are unable to identify the monitoring data version, we cannot safely interpret
                        // any of the monitoring event details.  Caveat: if synchronizing on a batch file, we should
                        // have already gotten the version info from reading the initial Marker event.
                        if (this.SessionVersion == 0)
                        {
                            baseEvent.ErrorMsg = "Unable to determine version of event";
                            bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                            return baseEvent;
                        }
                        // Unlike thread creation, this layout has no version branches: the 8-byte
                        // TimeQuantum and the IsProxyThread byte are always read.
                        MonitorEventThreadOpen meTO = new MonitorEventThreadOpen(baseEvent);
                        meTO.ThreadID = bytes.ReadUInt32();
                        meTO.CurrentProcessID = bytes.ReadUInt32();
                        meTO.StackSize = bytes.ReadUInt32();
                        UInt32 pad30 = bytes.ReadUInt32();
                        meTO.StartFunction = bytes.ReadUInt64();
                        meTO.Argument = bytes.ReadUInt64();
                        meTO.Priority = bytes.ReadUInt32();
                        bytes.ReadBytes(4);     // padding
                        meTO.TimeQuantum = bytes.ReadUInt64();
                        meTO.SuspendCount = bytes.ReadUInt32();
                        bytes.ReadBytes(4);    // padding
                        meTO.ProcessAffinityMask = bytes.ReadUInt64();
                        meTO.AffinedProcessor = bytes.ReadUInt32();
                        meTO.State = bytes.ReadUInt16();
                        meTO.ReferenceCount = bytes.ReadUInt16();
                        meTO.IsProxyThread = bytes.ReadBoolean();
                        bytes.ReadBytes(1);    // padding
                        meTO.Flags = bytes.ReadUInt16();
                        bytes.ReadBytes(4);    // padding
                        meTO.Handle = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meTO;

                    case MF_EVENT_KIND.MF_EVENT_KIND_CLOS_SET:
                        MonitorEventCLOSSet meCS1 = new MonitorEventCLOSSet(baseEvent);
                        meCS1.TargetThreadID = bytes.ReadUInt32();
                        meCS1.TargetProcessID = bytes.ReadUInt32();
                        meCS1.newCLOS = bytes.ReadUInt32();
                        meCS1.oldCLOS = bytes.ReadUInt32();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meCS1;

                    case MF_EVENT_KIND.MF_EVENT_KIND_WATCHDOG_RESET:
                        MonitorEventWatchdogReset meW = new MonitorEventWatchdogReset(baseEvent);
                        meW.Affinity = bytes.ReadUInt64();
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        return meW;

                    default:
                        // Forward the stream (ensure position is absolute, since fixed structures are not specified as being packed)
                        bytes.ReadBytes((int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent)));
                        // Unknown kinds come back as the plain base event with their payload
                        // skipped, so a new record kind does not stop reading.
                        return baseEvent;
                }
            }
            catch (EndOfStreamException e)
            {
                if (this._readingFromMemory == false)
                {
                    // A record cut short by the end of a file is dropped, and reading continues
                    // with the next .mev file. A null result tells ReadEvents that no file
                    // follows.
                    this._filePath = GetNextFile();
                    CloseData();
                    if (this._filePath == null)
                    {
                        return null;
                    }
                    OpenMEVFile();
                    return ReadNextMfEvent(new BinaryReader(this._data, Encoding.Unicode));
                }
                return null;
            }
            catch (ArgumentOutOfRangeException e)
            {
                // The warning is set before the decision, but it reaches the caller only when
                // baseEvent is returned below.
                baseEvent.ErrorMsg = "WARNING: This event may contain invalid data due to monitor event log corruption!";
                // b2s is what is left to skip of this record. A negative value means the case read
                // past ValidBytes and the throw came from the forward skip. Any other value means
                // the throw came from decoding a field, and it is rethrown.
                int b2s = (int)(baseEvent.ValidBytes - (bytes.BaseStream.Position - startOfThisEvent));
                if (b2s >= 0)
                {
                    throw;
                }
                // Position + b2s equals startOfThisEvent + ValidBytes, the first byte of the next
                // record. For example, with ValidBytes 64 and 72 bytes consumed, b2s is -8 and the
                // stream moves back 8 bytes.
                long pos = bytes.BaseStream.Position + b2s;
                bytes.BaseStream.Seek(pos, SeekOrigin.Begin);
                return baseEvent;
            }
            catch (Exception e) when (!(e is RTX64Exception))
            {
                return baseEvent;
            }
            finally
            {
                // Check to see if the monitoring session was completed successfully
                if (_versionedWriteComplete == 0)
                {
                    // This check sits in finally, so it runs for records that were returned and
                    // for records that threw, and an exception thrown here replaces that result.
                    // Until a Marker has fixed the expected byte, both 1 and 171 are accepted.
                    if ((writeComplete != 1) && (writeComplete != 171))
                    // if this is version 1.1 then WriteComplete should have the High bit set
                    {
                        // Data is corrupted, serious internal inconsistency in our models, cannot continue monitoring session
                        throw new RTX64Exception(string.Format("EventReader: Monitoring data is corrupted: WriteComplete == 0x{0:X}", writeComplete));
                    }
                }
                else
                {
                    // Once a Marker has set the expected value, a record whose first byte differs
                    // stops reading with RTX64Exception.
                    if (writeComplete != _versionedWriteComplete)
                    {
                        // Data is corrupted, serious internal inconsistency in our models, cannot continue monitoring session
                        throw new RTX64Exception(string.Format("EventReader: Monitoring data is corrupted: WriteComplete == 0x{0:X}", writeComplete));
                    }
                }
            }
        }

        /// <summary>
        /// Gets previous file in the session.  This may be needed for versions of bugcheck that
        /// do not have app suspend monitoring enabled.  (This being v1.5 and below)  Causes some
        /// buffered monitor event data to appear at the end of the session since the last monitor
        /// event data was never actually pushed to the monitor buffer because the system bugchecked
        /// before the timer expired.
        /// </summary>
        /// <returns>previous file in the session in full path form; null if __this__ filename is not in the session</returns>
        private string GetPreviousFile(string fullFileName)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("This EventReader object has been disposed!");
            }

            DirectoryInfo dirInfo = new DirectoryInfo(_folderPath);
            FileInfo[] files;

            // Start with the first file
            try
            {
                // Files are sorted ascending by full path. For example, with a.mev, b.mev and
                // c.mev: null gives c.mev, b.mev gives a.mev, a.mev gives null, and a name not in
                // the folder also gives null.
                files = dirInfo.GetFiles("*.mev").OrderBy(x => x.FullName).ToArray();
            }
            catch (UnauthorizedAccessException e)
            {
                throw new RTX64Exception("Error: Access denied when attempting to read folder '" + _folderPath + "'!", e);
            }

            if (files.Length == 0)
            {
                throw new RTX64Exception("Error: Monitoring session contains no data: '" + _folderPath + "'!");
            }

            // Always the last file
            if (fullFileName == null)
            {
                return files.Last().FullName;
            }
            for (int i = 0; i < files.Length; i++)
            {
                // The match ignores case.
                if (String.Compare(files[i].FullName, fullFileName, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // already got first file
                    if (i - 1 < 0)
                    {
                        return null;
                    }
                    return files[i - 1].FullName;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the next MEV file in the sequence.
        /// </summary>
        /// <returns>The full name of the next MEV file in the sequence.</returns>
        private string GetNextFile()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("This EventReader object has been disposed!");
            }

            DirectoryInfo dirInfo = new DirectoryInfo(_folderPath);
            FileInfo[] files;
            FileInfo lastFile;
            if (String.IsNullOrWhiteSpace(_filePath))
            {
                lastFile = null;
            }
            else
            {
                // The current path goes through FileInfo so that its FullName has the same form as
                // the names GetFiles returns.
                lastFile = new FileInfo(_filePath);
            }
            // Start with the first file
            try
            {
                // The list is sorted descending, so the successor of files[i] is files[i-1]. For
                // example, with a.mev, b.mev and c.mev sorted as c, b, a: no current file gives
                // a.mev, a.mev gives b.mev, and c.mev gives null. An empty folder makes Last throw
                // InvalidOperationException.
                files = dirInfo.GetFiles("*.mev").OrderByDescending(x => x.FullName).ToArray();
            }
            catch (UnauthorizedAccessException e)
            {
                throw new RTX64Exception("Error: Access denied when attempting to read file '" + _filePath + "'!", e);
            }
            // Always the first file
            if (lastFile == null)
            {
                return files.Last().FullName;
            }
            for (int i = 0; i < files.Length; i++)
            {
                // Paths are compared exactly, case included. A current file that is no longer in
                // the folder yields null, as if the session had ended.
                if (files[i].FullName == lastFile.FullName)
                {
                    if (i - 1 < 0)
                    {
                        return null;
                    }
                    return files[i - 1].FullName;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Returns the next MEV file in the sequence.
        /// </summary>
        /// <returns>The full name of the next MEV file in the sequence.</returns>
        private string GetNextFile(string fullFileName)
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("This EventReader object has been disposed!");
            }

            DirectoryInfo dirInfo = new DirectoryInfo(_folderPath);
  
            FileInfo[] files;

            // Start with the first file
            try
            {
                // This uses the same ordering as the parameterless overload, but an empty folder
                // raises RTX64Exception and the match ignores case.
                files = dirInfo.GetFiles("*.mev").OrderByDescending(x => x.FullName).ToArray();
            }
            catch (UnauthorizedAccessException e)
            {
                throw new RTX64Exception("Error: Access denied when attempting to read monitoring session '" + _folderPath + "'", e);
            }

            if (files.Length == 0)
            {
                throw new RTX64Exception("Error: No monitoring data found in session '" + _folderPath + "'");
            }
            // Always the first file
            if (fullFileName == null)
            {
                return files.Last().FullName;
            }

            for (int i = 0; i < files.Length; i++)
            {
                if (String.Compare(files[i].FullName, fullFileName, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    // already got first file
                    if (i - 1 < 0)
                    {
                        return null;
                    }
                    return files[i - 1].FullName;
                }
            }
            return null;
        }

        /// <summary>
        /// Follows the file sequence from the file GetNextFile() returns until no successor exists,
        /// and returns the last name reached. It returns null when the first lookup already yields
        /// nothing.
        /// </summary>
        private string GetLastFile()
        {
            // GetNextFile() depends on _filePath, so the walk starts after the current file. It
            // starts at the first file only when _filePath is blank.
            string filename = GetNextFile();
            string lastfile = filename;
            while (!string.IsNullOrWhiteSpace(filename))
            {
               lastfile = filename;
               filename = GetNextFile(filename);
            }
            return lastfile;
        }

        #endregion
    }

}
