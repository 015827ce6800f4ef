/*
 * Provides a process-wide logger that filters each entry by severity, priority and a category
 * pattern, fills a text template with the message and with process, thread and calling-method
 * details, and appends the result to a file that it archives and prunes by size and count. The
 * single instance is built lazily on first use of Instance. Its constructor reads an optional XML
 * settings file beside the assembly and otherwise falls back to a default path under the all-users
 * profile folder. Write, WriteFormat and the Trace class all go through WriteInternal, which
 * expands the template through ExpandAllVariables and passes the text to WriteDataToLogFile. Each
 * setter raises PropertyChanged and, once initialization has finished, logs its own new value;
 * failures while setting the file name, initializing or writing the file turn Enabled off rather
 * than reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using RTX64TaskManager;

namespace Logging
{
    /// <summary>
    /// All settings live on the single instance and are assigned under the static lock object,
    /// which also guards file writes and lazy creation. Monitor locks are reentrant, so setters
    /// called while the lock is already held, as in LogFileName and Initialize, do not block. Each
    /// setter's notification runs after its own lock is released.
    /// </summary>
    public class Log : INotifyPropertyChanged
    {
        // The object to lock on when logging is takinng place
        static readonly object LoggingLockObject = new object();

        /// <summary>
        /// Stays false while Initialize applies settings, so those setters raise PropertyChanged
        /// without writing a log entry about themselves.
        /// </summary>
        bool _initialized;

        /// <summary>
        /// File name of the active log without its extension, used as the prefix when searching for
        /// and naming archived files.
        /// </summary>
        string _baseLogFileName;

        /// <summary>
        /// Extension including its leading dot, e.g. ".log", as FileInfo.Extension returns it.
        /// </summary>
        string _loggingFileExtension;

        string _loggingDirectory;

        /// <summary>
        /// The values are ordered so WriteInternal can filter with a plain range check. MaxSeverity
        /// defaults to Max, so every level passes until it is configured.
        /// </summary>
        public enum Severity
        {
            Min = 0,
            Trace = 1,
            PropertyChanged = 2,
            Information = 3,
            Warning = 4,
            Error = 5,
            Exception = 6,
            Max = 7
        }

        /// <summary>
        /// Double-checked lazy creation: the unlocked read returns quickly once the instance
        /// exists, and the second null test inside the lock keeps two threads that both saw null
        /// from building two loggers.
        /// </summary>
        public static Log Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }
                lock (LoggingLockObject)
                {
                    if (_instance == null)
                    {
                        _instance = new Log();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Volatile so a thread taking the unlocked path sees a fully published instance.
        /// </summary>
        static volatile Log _instance;

        /// <summary>
        /// Substituted for {header} first among the internal tokens, so internal tokens inside the
        /// header text are expanded too.
        /// </summary>
        public string Header
        {
            get => _header;
            set
            {
                lock (LoggingLockObject)
                {
                    _header = value;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Substituted for {tail} last, so internal tokens inside it stay unreplaced, but braces in
        /// it still go through environment-variable expansion.
        /// </summary>
        public string Tail
        {
            get => _tail;
            set
            {
                lock (LoggingLockObject)
                {
                    _tail = value;
                }
                OnPropertyChanged();
            }
        }


        string _logFileName;

        public string LogFileName
        {
            get => _logFileName;
            // Expands tokens and environment variables in the value, then derives the directory,
            // base name and extension, creating the directory if needed. For example,
            // {allusersprofile}\{processname}\{processname}.log becomes the all-users profile
            // folder plus a folder and a file named after the process.
            set
            {
                lock (LoggingLockObject)
                {
                    try
                    {
                        // Logging is paused while the target changes, and the previous Enabled
                        // value is restored only if every step succeeds.
                        var logEnabled = Enabled;
                        Enabled = false;
                        _logFileName = ExpandAllVariables(value, 2);
                        FileInfo fInfo;
                        try
                        {
                            fInfo = new FileInfo(_logFileName);
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Logging.LogFileName: Exception setting log file name.", ex);
                        }
                        _loggingFileExtension = fInfo.Extension;
                        _loggingDirectory = fInfo.DirectoryName;
                        // If no directory can be derived, the exception is caught below and
                        // logging stays off.
                        if (string.IsNullOrEmpty(_loggingDirectory))
                        {
                            throw new Exception("Logging.LogFileName: Logging directory invalid");
                        }
                        if (_loggingDirectory != null && !Directory.Exists(_loggingDirectory))
                        {
                            try
                            {
                                if (_loggingDirectory != null)
                                {
                                    Directory.CreateDirectory(_loggingDirectory);
                                }
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("Logging.LogFileName: Exception creating logging directory.", ex);
                            }
                        }
                        // Strips the extension text from the name, so "App.log" gives "App"; every
                        // occurrence of that text is removed, not only the trailing one.
                        _baseLogFileName = fInfo.Name.Replace($"{fInfo.Extension}", "");
                        Enabled = logEnabled;
                    }
                    catch (Exception)
                    {
                        // Any failure above, including the wrapped exceptions thrown here, is
                        // swallowed. _logFileName may already hold the new value while logging is
                        // left disabled.
                        Enabled = false;
                    }
                }
                // Raised even when the assignment failed.
                OnPropertyChanged();
            }
        }

        bool _enabled;
        /// <summary>
        /// WriteInternal checks this first. Once a write or configuration step fails, it stays
        /// false until something assigns it again.
        /// </summary>
        public bool Enabled
        {
            get => _enabled;
            set
            {
                lock (LoggingLockObject)
                {
                    _enabled = value;
                }
                OnPropertyChanged();
            }
        }

        Severity _minSeverity;
        /// <summary>
        /// Inclusive lower bound: an entry passes when MinSeverity &lt;= severity &lt;=
        /// MaxSeverity.
        /// </summary>
        public Severity MinSeverity
        {
            get => _minSeverity;
            set
            {
                lock (LoggingLockObject)
                {
                    _minSeverity = value;
                }
                OnPropertyChanged();
            }
        }

        Severity _maxSeverity = Severity.Max;
        public Severity MaxSeverity
        {
            get => _maxSeverity;
            set
            {
                lock (LoggingLockObject)
                {
                    _maxSeverity = value;
                }
                OnPropertyChanged();
            }
        }

        long _maxLogFileSize;
        /// <summary>
        /// Compared against the file length plus the new entry's character count. Zero or less
        /// turns rotation off.
        /// </summary>
        public long MaxLogFileSize
        {
            get => _maxLogFileSize;
            set
            {
                lock (LoggingLockObject)
                {
                    _maxLogFileSize = value;
                }
                OnPropertyChanged();
            }
        }

        int _maxLogFiles;
        /// <summary>
        /// Number of matching files, the active log included, to keep when rotating. Zero or less
        /// disables pruning, and a value of 1 or less also skips moving the log to an archive.
        /// </summary>
        public int MaxLogFiles
        {
            get => _maxLogFiles;
            set
            {
                lock (LoggingLockObject)
                {
                    _maxLogFiles = value;
                }
                OnPropertyChanged();
            }
        }

        int _minPriority = int.MinValue;
        /// <summary>
        /// Inclusive priority bounds; the defaults let every int through.
        /// </summary>
        public int MinPriority
        {
            get => _minPriority;
            set
            {
                lock (LoggingLockObject)
                {
                    _minPriority = value;
                }
                OnPropertyChanged();
            }
        }

        int _maxPriority = int.MaxValue;
        public int MaxPriority
        {
            get => _maxPriority;
            set
            {
                lock (LoggingLockObject)
                {
                    _maxPriority = value;
                }
                OnPropertyChanged();
            }
        }

        string _categoryFilter;
        /// <summary>
        /// A case-insensitive regular expression matched anywhere in the category unless it is
        /// anchored; null or empty lets every category through. For example, "^Trace" passes "Trace
        /// LogEnter" but not "General".
        /// </summary>
        public string CategoryFilter
        {
            get => _categoryFilter;
            set
            {
                lock (LoggingLockObject)
                {
                    _categoryFilter = value;
                }
                OnPropertyChanged();
            }
        }

        string _header = $"--------------------";

        string _tail = $"--------------------";

        /// <summary>
        /// ExpandInternalVariables replaces the brace tokens, and any {name} still left is then
        /// looked up as an environment variable. The doubled braces in the interpolated string
        /// produce single braces.
        /// </summary>
        string _logTemplate = $" {{header}}\r\n DateTime: {{datetime}}\r\n TimeStamp: {{timestamp}}\r\n Method: {{method}}\r\n Message: {{message}}\r\n Category: {{category}}\r\n Priority: {{priority}}\r\n Severity: {{severity}}\r\n Machine: {{machine}}\r\n App Domain: {{applicationdomain}}\r\n ProcessId: {{processid}}\r\n Process Name: {{processname}}\r\n Thread Name: {{threadname}}\r\n Win32 Thread ID: {{win32threadid}}\r\n {{tail}}";
        public string LogTemplate
        {
            get => _logTemplate;
            set
            {
                lock (LoggingLockObject)
                {
                    _logTemplate = value;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Settings errors leave the logger constructed but disabled, so Instance does not throw
        /// for a bad configuration file.
        /// </summary>
        Log()
        {
            try
            {
                Initialize();
            }
            catch (Exception)
            {
                Enabled = false;
            }
        }

        void Initialize()
        {
            lock (LoggingLockObject)
            {
                string path;
                try
                {
                    // ReSharper disable once AssignNullToNotNullAttribute
                    path = Path.GetDirectoryName(Assembly.GetAssembly(typeof(Log)).Location); ;
                }
                catch (Exception ex)
                {
                    throw new Exception("Logging:Initialize:: Unable to get current directory.", ex);
                }
                if (string.IsNullOrEmpty(path))
                {
                    throw new Exception("Logging:Initialize:: Current directory is null or empty.");
                }
                // Settings come from "<process name>.logging.xml" in the directory of the assembly
                // holding this class. When that file is absent, the defaults stay and only the
                // file name is filled in.
                var xmlFileName = $"{Process.GetCurrentProcess().ProcessName}.logging.xml";
                var configFile = Path.Combine(path, xmlFileName);
                if (new FileInfo(configFile).Exists)
                {
                    // Each configuration element becomes a group of optional children, and the
                    // break at the end of the loop body means only one group is applied. A missing
                    // element, or a value that fails to parse, leaves the current setting
                    // unchanged.
                    foreach (
                        var settingGroup in
                        XDocument.Load(configFile)
                            .Descendants("configuration")
                            .Select((configuration) => new
                            {
                                enabledElement = configuration.Element("enabled"),
                                logpathElement = configuration.Element("logpath"),
                                maxlogfilesizeElement = configuration.Element("maxlogfilesize"),
                                maxlogfilesElement = configuration.Element("maxlogfiles"),
                                minseverityElement = configuration.Element("minseverity"),
                                maxseverityElement = configuration.Element("maxseverity"),
                                minpriorityElement = configuration.Element("minpriority"),
                                maxpriorityElement = configuration.Element("maxpriority"),
                                categoryfilterElement = configuration.Element("categoryfilter"),
                                headerElement = configuration.Element("header"),
                                tailElement = configuration.Element("tail"),
                                logtemplate = configuration.Descendants("logtemplate")
                            })
                            .AsParallel()
                        )
                    {
                        if (settingGroup.logpathElement != null)
                        {
                            // The setter expands the value again and disables logging if the path
                            // cannot be used.
                            LogFileName = ExpandAllVariables(settingGroup.logpathElement.Value, 2);
                        }
                        if (settingGroup.enabledElement != null && bool.TryParse(settingGroup.enabledElement.Value, out var boolResult))
                        {
                            Enabled = boolResult;
                        }
                        if (settingGroup.maxlogfilesizeElement != null && long.TryParse(settingGroup.maxlogfilesizeElement.Value, out var longResult))
                        {
                            MaxLogFileSize = longResult;
                        }
                        if (settingGroup.maxlogfilesElement != null && int.TryParse(settingGroup.maxlogfilesElement.Value, out var intResult))
                        {
                            MaxLogFiles = intResult;
                        }
                        // Enum.TryParse accepts a member name such as Warning or its number such
                        // as 4; names are matched case-sensitively here.
                        if (settingGroup.minseverityElement != null && Enum.TryParse(settingGroup.minseverityElement.Value, out Severity severity))
                        {
                            MinSeverity = severity;
                        }
                        if (settingGroup.maxseverityElement != null && Enum.TryParse(settingGroup.maxseverityElement.Value, out severity))
                        {
                            MaxSeverity = severity;
                        }
                        if (settingGroup.minpriorityElement != null && int.TryParse(settingGroup.minpriorityElement.Value, out intResult))
                        {
                            MinPriority = intResult;
                        }
                        if (settingGroup.maxpriorityElement != null && int.TryParse(settingGroup.maxpriorityElement.Value, out intResult))
                        {
                            MaxPriority = intResult;
                        }
                        if (settingGroup.categoryfilterElement != null)
                        {
                            CategoryFilter = settingGroup.categoryfilterElement.Value;
                        }
                        if (settingGroup.headerElement != null)
                        {
                            Header = settingGroup.headerElement.Value;
                        }
                        if (settingGroup.tailElement != null)
                        {
                            Tail = settingGroup.tailElement.Value;
                        }

                        if (settingGroup.logtemplate != null)
                        {
                            // Only the first logtemplate element is used, and each item child
                            // becomes one line. Items "{header}" and "Message: {message}" yield
                            // those two lines, each ending in a line break.
                            foreach (var xElement in settingGroup.logtemplate)
                            {
                                StringBuilder sb = new StringBuilder();
                                foreach (var element in xElement.Descendants("item"))
                                {
                                    sb.AppendLine(element.Value);
                                }
                                LogTemplate = sb.ToString();
                                break;
                            }
                        }
                        break;
                    }
                }
                // Falls back to a default under the all-users profile folder, in a folder named
                // after the process; the setter resolves the tokens.
                if (string.IsNullOrEmpty(LogFileName))
                {
                    LogFileName = $"{{allusersprofile}}\\{{processname}}\\{{processname}}.log";
                }
                // From here on, each setter's notification also writes a PropertyChanged entry.
                _initialized = true;
            }
        }

        /// <summary>
        /// Builds the text by calling string.Format through reflection with the format string
        /// followed by the arguments, so ("{0} of {1}", 3, 5) gives "3 of 5". The entry takes
        /// WriteInternal's defaults: category General, Information severity, priority 0.
        /// </summary>
        public void WriteFormat(string formatString, params object[] parameters)
        {
            var stringType = typeof(string);
            var stringParams = new List<object> { formatString };
            if (parameters != null)
            {
                stringParams.AddRange(parameters);
            }
            var formattedString = stringType.InvokeMember(
                "Format", BindingFlags.InvokeMethod, null,
                 null, stringParams.ToArray()).ToString();
            WriteInternal(formattedString, 3);
        }

        public void Write(string logString, string category = "General", Severity severity = Severity.Information, int priority = 0)
        {
            // Frame 3 grows by one at each hop from WriteInternal through ExpandAllVariables and
            // ExpandInternalVariables to GetCurrentMethod, reaching 6. Counting GetStackFrame as
            // frame 0, frame 6 is the method that called Write or WriteFormat.
            WriteInternal(logString, 3, category, severity, priority);
        }

        /// <summary>
        /// Collects the message of the exception and of each inner exception, outermost first, one
        /// per line. It then drops the final line break, the two-character \r\n that AppendLine
        /// adds on Windows.
        /// </summary>
        public void Write(Exception exception, string category = "Exception", Severity severity = Severity.Exception, int priority = 10)
        {
            StringBuilder sb = new StringBuilder();
            while (exception != null)
            {
                sb.AppendLine($"Exception: {exception.Message}");
                exception = exception.InnerException;
            }
            sb.Length -= 2;
            WriteInternal(sb.ToString(), 3, category, severity, priority);
        }

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so the fixed frame offsets that
        /// callers pass stay correct.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteInternal(string message, int frameNumber, string category = "General", Severity severity = Severity.Information, int priority = 0)
        {
            if (!Enabled)
            {
                return;
            }

            // Each filter returns silently; an entry is written only if it passes all of them.
            if ((severity < MinSeverity) || (severity > MaxSeverity))
            {
                return;
            }

            if ((priority < MinPriority) || (priority > MaxPriority))
            {
                return;
            }

            if (!string.IsNullOrEmpty(CategoryFilter))
            {
                // Rebuilt from the current CategoryFilter on every call, so a filter change
                // applies to the next entry.
                var regEx = new Regex(CategoryFilter, RegexOptions.IgnoreCase);
                var match = regEx.Match(category);
                // ReSharper disable once PossibleNullReferenceException
                if (!match.Success)
                {
                    return;
                }
            }

            // The + 1 accounts for this method's own frame.
            var logMessage = ExpandAllVariables(LogTemplate, frameNumber + 1, message, category, severity, priority);

            WriteDataToLogFile(logMessage);
        }

        /// <summary>
        /// Returns "Namespace.Type:Method" for the requested frame, counted with GetStackFrame as
        /// frame 0. It returns an empty string when the stack is shorter than that.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetCurrentMethod(int stackframe)
        {
            var sf = Utilities.GetStackFrame(stackframe);
            if (sf == null)
            {
                return "";
            }
            var method = sf.GetMethod();
            return $"{method.DeclaringType?.FullName ?? ""}:{method.Name}";
        }

        string ExpandAllVariables(string formatTemplate, int frameNumber, string message = "", string category = "General",
            Severity severity = Severity.Information, int priority = 0)
        {
            // The message is swapped for a random marker before expansion and put back afterwards,
            // so braces inside message text are never read as tokens or environment-variable
            // names. Category and header text get no such protection.
            var messageToken = $"\u0001{Guid.NewGuid():N}\u0001";
            return (ExpandEnvironmentVariables(ExpandInternalVariables(formatTemplate, frameNumber + 1, messageToken, category, severity, priority))).Replace(messageToken, message);
        }

        /// <summary>
        /// Each process or thread detail is read in its own try, so one failure yields "Unknown"
        /// for that value only.
        /// </summary>
        string ExpandInternalVariables(string formatTemplate, int frameNumber, string message, string category, Severity severity, int priority)
        {
            var date = DateTime.Now;
            var logFileProcess = Process.GetCurrentProcess();
            var currentThread = Thread.CurrentThread;
            string machine;
            try
            {
                machine = logFileProcess.MachineName;
            }
            catch (Exception)
            {
                machine = "Unknown";
            }
            string appDomain;
            try
            {
                appDomain = AppDomain.CurrentDomain.FriendlyName;
            }
            catch (Exception)
            {
                appDomain = "Unknown";
            }
            string processid;
            try
            {
                processid = $"{logFileProcess.Id}";
            }
            catch (Exception)
            {
                processid = "Unknown";
            }
            string processname;
            try
            {
                processname = logFileProcess.ProcessName;
            }
            catch (Exception)
            {
                processname = "Unknown";
            }
            string threadname;
            try
            {
                threadname = currentThread.Name;
            }
            catch (Exception)
            {
                threadname = "Unknown";
            }

            var currentMethod = GetCurrentMethod(frameNumber + 1);

            return formatTemplate.Replace("{header}", Header)
                .Replace("{datetime}", $"{date.ToLocalTime()}")
                .Replace("{date}", date.ToShortDateString() ?? "")
                .Replace("{time}", date.ToShortTimeString() ?? "")
                .Replace("{timestamp}",
                    $"{date.Hour}.{date.Minute}.{date.Second}.{date.Millisecond}")
                .Replace("{method}", currentMethod)
                .Replace("{message}", message)
                .Replace("{category}", category)
                .Replace("{priority}", $"{priority}")
                .Replace("{severity}", $"{severity}")
                .Replace("{machine}", machine)
                .Replace("{applicationdomain}", appDomain)
                .Replace("{processid}", processid)
                .Replace("{processname}", processname)
                .Replace("{threadname}", threadname)
                .Replace("{win32threadid}", $"{NativeMethods.GetCurrentThreadId()}")
                .Replace("{tail}", Tail);
        }

        /// <summary>
        /// Replaces each remaining {name}, leftmost first, with the environment variable of that
        /// name; an unknown name is replaced by nothing, so "{nosuchvar}\x" becomes "\x". It stops
        /// when no "{" remains or a "{" has no "}" after it.
        /// </summary>
        static string ExpandEnvironmentVariables(string theString)
        {
            while (theString.Contains("{"))
            {
                var firstBracketIndex = theString.IndexOf('{');
                var secondBracketIndex = theString.IndexOf('}', firstBracketIndex);
                // IndexOf returns -1 when no closing brace follows, so the rest is returned
                // unexpanded.
                if (secondBracketIndex < 1)
                {
                    return theString;
                }
                var bracketString = theString.Substring(firstBracketIndex, secondBracketIndex - firstBracketIndex + 1);
                var environmentVariableName = bracketString.Substring(1, bracketString.Length - 2);
                // Windows matches environment-variable names case-insensitively, which lets
                // {allusersprofile} resolve.
                var environmentVariable = Environment.GetEnvironmentVariable(environmentVariableName);
                theString = theString.Replace(bracketString, environmentVariable);
            }
            return theString;
        }

        void WriteDataToLogFile(string logString)
        {
            var date = DateTime.Now;
            try
            {
                lock (LoggingLockObject)
                {
                    var fInfo = new FileInfo(LogFileName);
                    if (fInfo.Exists)
                    {
                        // Rotates before writing when the existing file plus the new text, counted
                        // in characters rather than bytes, would exceed MaxLogFileSize.
                        if ((MaxLogFileSize > 0) && ((fInfo.Length + logString.Length) > MaxLogFileSize))
                        {
                            DirectoryInfo directory = new DirectoryInfo(_loggingDirectory);
                            // The pattern "<base>*<ext>" matches the active log as well as its
                            // archives, such as "App <date>.1.log".
                            var logFiles = directory.GetFiles($"{_baseLogFileName}*{_loggingFileExtension}", SearchOption.TopDirectoryOnly).ToList();
                            // With MaxLogFiles 3 and four matching files, the loop deletes indexes
                            // 0 and 1, the two least recently written, leaving room for the
                            // archive about to be made.
                            if ((MaxLogFiles > 0) && (logFiles.Count >= MaxLogFiles))
                            {
                                FileInfoComparer fileComparator = new FileInfoComparer(FileInfoComparer.CompareBy.LastWriteTime, FileInfoComparer.SortOrder.Ascending);
                                logFiles.Sort(fileComparator);
                                for (int i = 0; i <= logFiles.Count - MaxLogFiles; i++)
                                {
                                    logFiles[i].Delete();
                                }
                            }

                            // Slashes and backslashes in the short date would act as path
                            // separators, so they become hyphens.
                            var dateString = date.ToShortDateString().Replace("/", "-").Replace(@"\", "-");
                            var archiveLogFileBaseName = $"{_baseLogFileName} {dateString}";
                            bool baseArchiveExists = false;
                            int versionNumber = 0;
                            if (logFiles.Count > 0)
                            {
                                // Finds the highest numeric suffix among today's archives. For
                                // "App <date>.2.log" the leftover ".2" loses its dot and parses to
                                // 2; "App <date>.log" leaves nothing to parse but still marks that
                                // an archive exists.
                                var archiveFiles = logFiles.Where(fileInfo => fileInfo.Name.StartsWith(archiveLogFileBaseName));
                                foreach (var file in archiveFiles)
                                {
                                    baseArchiveExists = true;
                                    var fileString = file.Name.Replace(archiveLogFileBaseName, "").Replace($"{_loggingFileExtension}", "");
                                    if (!string.IsNullOrEmpty(fileString))
                                    {
                                        int tempNumber;
                                        int.TryParse(fileString.Substring(1), out tempNumber);
                                        if (tempNumber > versionNumber)
                                        {
                                            versionNumber = tempNumber;
                                        }
                                    }
                                }
                            }

                            string archiveLogFileName;
                            // The day's first archive gets no number; later ones get one more than
                            // the highest found, so ".1" follows the plain archive and ".3"
                            // follows ".2".
                            if (baseArchiveExists)
                            {
                                versionNumber++;
                                archiveLogFileName = Path.Combine(_loggingDirectory, $"{_baseLogFileName} {dateString}.{versionNumber}{_loggingFileExtension}");
                            }
                            else
                            {
                                archiveLogFileName = Path.Combine(_loggingDirectory, $"{_baseLogFileName} {dateString}{_loggingFileExtension}");
                            }
                            // After the move, the open below creates a fresh file at the original
                            // path.
                            if (MaxLogFiles > 1)
                            {
                                File.Move(LogFileName, archiveLogFileName);
                            }
                        }

                    }
                    // OpenWrite opens or creates the file without truncating it, so seeking to the
                    // end turns this into an append.
                    var stream = File.OpenWrite(LogFileName);
                    stream.Seek(0, SeekOrigin.End);
                    var w = new StreamWriter(stream) { AutoFlush = false };
                    w.Write(logString);
                    w.Flush();
                    w.Close();
                }
            }
            catch (Exception)
            {
                // Any exception while rotating or writing turns logging off, and the entry is
                // lost.
                Enabled = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Must be called directly from a property setter, since the property name is taken from
        /// the stack frame two levels up.
        /// </summary>
        protected virtual void OnPropertyChanged()
        {
            var propertyName = GetPropertyName();
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // After initialization, the new value is also logged with severity and category
            // PropertyChanged, subject to the usual filters. If reflection fails, the exception is
            // logged instead.
            if (_initialized)
            {
                try
                {
                    var property = this.GetType().GetProperty(propertyName);
                    var value = property.GetValue(this, null);
                    Write($"{propertyName}: {value}", "PropertyChanged", Severity.PropertyChanged);
                }
                catch (Exception ex)
                {
                    Write(ex);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string GetPropertyName()
        {
            var stackTrace = new StackTrace();
            // Frame 0 is GetPropertyName, frame 1 is OnPropertyChanged and frame 2 is the calling
            // accessor, so "set_LogFileName" becomes "LogFileName".
            var propNameMethod = stackTrace.GetFrame(2).GetMethod();
            return propNameMethod.Name.Replace("set_", "").Replace("get_", "");
        }
    }
}
