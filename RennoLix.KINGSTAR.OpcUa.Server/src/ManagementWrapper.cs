/*
 * Exposes file, registry, session and licence operations to OPC UA clients as method handlers,
 * each wrapped by Execute so that an access check runs first and file and argument exceptions come
 * back as status codes instead of faults. Client paths are taken relative to the KINGSTAR bin
 * folder and mapped through Resolve. File transfer is stateful: OpenFile issues a numeric handle,
 * ReadFile and WriteFile use it, and CloseFile releases it. Open handles and temporary archives
 * are also recorded per session id in shared dictionaries, each guarded by a lock on the
 * dictionary itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Opc.Ua;
using Opc.Ua.Server;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.RTAPI.IO;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    /// <summary>
    /// Handlers of the Management folder: files under the KINGSTAR bin folder (%KINGSTARDir%\bin,
    /// where the "User Files" and "ESI Database" folders are), the user settings in the registry,
    /// the controller's status and the licences. Only full and local users may call them, but for the
    /// controller's status, version and KINGSTAR licence, which the clients read as they connect, with any role
    /// that has API access.
    /// </summary>
    class ManagementWrapper
    {
        /// <summary>The roles of the registry's user settings, by the id GetUserList reports.</summary>
        private static readonly string[] Roles = { "anonymous", "api", "hmi", "full" };

        /// <summary>
        /// Registry key under HKEY_LOCAL_MACHINE that holds, for each role, a "&lt;role&gt;_enable"
        /// DWORD and a "&lt;role&gt;_password" string.
        /// </summary>
        private const string UserSettingsKey = @"SOFTWARE\RennoLix\KINGSTAR\Configuration";

        /// <summary>
        /// When KINGSTARDir is not set this falls back to "bin", which is relative to the process's
        /// current directory.
        /// </summary>
        public static string RootPath => Path.Combine(Environment.GetEnvironmentVariable("KINGSTARDir") ?? "", "bin");

        /// <summary>Where Zip leaves its archives and clients upload theirs; emptied at each start.</summary>
        public static string TMP_FILES_DIR_PATH => Path.Combine(RootPath, "KS_OPCUA_TEMP");

        /// <summary>
        /// Every open stream by its handle, shared by all sessions; any access goes through a lock
        /// on this dictionary.
        /// </summary>
        public Dictionary<ulong, FileStream> OpenedFiles = new Dictionary<ulong, FileStream>();
        /// <summary>
        /// The handles each session opened, so that they can be found by session id; CloseFile
        /// removes a handle only from the calling session's list.
        /// </summary>
        public Dictionary<NodeId, List<ulong>> SessionOpenedFiles = new Dictionary<NodeId, List<ulong>>();
        /// <summary>
        /// Full paths of the archives Zip created, grouped by the session that asked for them.
        /// </summary>
        public Dictionary<NodeId, List<string>> SessionTmpFiles = new Dictionary<NodeId, List<string>>();

        private KingstarServer _server;
        private IServerInternal _serverInternal;
        private KingstarNodeManager _nodeManager;
        /// <summary>
        /// Last handle issued; it is only read and incremented under the OpenedFiles lock, so the
        /// first handle is 1 and 0 is never issued.
        /// </summary>
        private ulong _lastHandle;

        public ManagementWrapper(KingstarServer server, IServerInternal serverInternal, KingstarNodeManager nodeManager)
        {
            _server = server;
            _serverInternal = serverInternal;
            _nodeManager = nodeManager;
        }

        /// <summary>A client's path (backslashes, relative to the bin folder) on this machine.</summary>
        private static string Resolve(string path)
        {
            // For example "User Files\\a.txt" becomes "<bin>\\User Files\\a.txt"; on Windows the
            // replacement changes nothing, since the separator is already a backslash.
            return Path.Combine(RootPath, path.Replace('\\', Path.DirectorySeparatorChar));
        }

        /// <summary>Runs a handler for the users the access check passes (full and local when none is given); a missing file or folder is BadNotFound, one in use BadResourceUnavailable.</summary>
        private static ServiceResult Execute(ISystemContext context, Func<ServiceResult> handler, Func<IUserIdentity, bool> hasAccess = null)
        {
            // The default check is HasManagementAccess; status, version and licence reads pass
            // HasApiAccess instead.
            if (!(hasAccess ?? KingstarSessionManager.HasManagementAccess)(context.UserIdentity))
            {
                return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));
            }
            try
            {
                // Only the exception types caught below are turned into status codes; any other
                // exception, such as a bad cast of an input argument, leaves Execute.
                return handler();
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
            {
                return new ServiceResult(StatusCodes.BadNotFound, new LocalizedText(e.Message));
            }
            catch (IOException e)
            {
                return new ServiceResult(StatusCodes.BadResourceUnavailable, new LocalizedText(e.Message));
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is ArgumentException || e is InvalidDataException)
            {
                return new ServiceResult(StatusCodes.BadInvalidArgument, new LocalizedText(e.Message));
            }
        }

        /// <summary>
        /// Creates the session's list on first use, so that callers never need to check whether the
        /// session already has an entry.
        /// </summary>
        private static void AddToSession<T>(Dictionary<NodeId, List<T>> sessions, NodeId sessionId, T item)
        {
            lock (sessions)
            {
                if (!sessions.TryGetValue(sessionId, out List<T> items))
                {
                    sessions[sessionId] = items = new List<T>();
                }
                items.Add(item);
            }
        }

        private FileStream GetFile(IList<object> inputArguments)
        {
            lock (OpenedFiles)
            {
                // The handle must arrive boxed as a ulong; an unknown handle becomes
                // BadInvalidArgument through Execute.
                if (!OpenedFiles.TryGetValue((ulong)inputArguments[0], out FileStream fs))
                {
                    throw new ArgumentException("Unknown file handle");
                }
                return fs;
            }
        }

        public ServiceResult Zip(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                // The client's folder is archived with its contents, relative to the bin folder.
                string folder = Resolve((string)inputArguments[0]);
                if (!Directory.Exists(folder))
                {
                    throw new DirectoryNotFoundException(folder);
                }
                // The name is returned relative to the bin folder, for example
                // "KS_OPCUA_TEMP\\<guid>.zip", so that the client can pass it straight to OpenFile
                // and ReadFile to download the archive.
                string name = Path.Combine(Path.GetFileName(TMP_FILES_DIR_PATH), Guid.NewGuid() + ".zip");
                // CreateFromDirectory does not create the archive's parent folder, so without this
                // call a missing temp folder would make Zip fail with BadNotFound.
                Directory.CreateDirectory(TMP_FILES_DIR_PATH);
                ZipFile.CreateFromDirectory(folder, Resolve(name));
                // The session list keeps the resolved full path, not the relative name given to
                // the client.
                AddToSession(SessionTmpFiles, context.SessionId, Resolve(name));
                outputArguments[0] = name;
                return ServiceResult.Good;
            });
        }

        public ServiceResult Unzip(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                string file = Resolve((string)inputArguments[0]);
                string folder = Resolve((string)inputArguments[1]);
                // The archive is checked before the target folder is deleted, so a wrong archive
                // name never wipes the folder.
                if (!File.Exists(file))
                {
                    throw new FileNotFoundException(file);
                }
                if (Directory.Exists(folder))
                {
                    // The target is replaced as a whole, because ExtractToDirectory throws an
                    // IOException when a file it extracts already exists.
                    Directory.Delete(folder, true);
                }
                ZipFile.ExtractToDirectory(file, folder);
                return ServiceResult.Good;
            });
        }

        /// <summary>The SHA-512 of the file, the hash the clients compare theirs with.</summary>
        public ServiceResult GetFileHash(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                using (SHA512 sha512 = SHA512.Create())
                using (FileStream fs = File.OpenRead(Resolve((string)inputArguments[0])))
                {
                    // A missing file makes OpenRead throw FileNotFoundException, which Execute
                    // reports as BadNotFound.
                    byte[] hash = sha512.ComputeHash(fs);
                    // SHA-512 always gives 64 bytes, so the count is 64 and the array follows it.
                    outputArguments[0] = hash.Length;
                    outputArguments[1] = hash;
                }
                return ServiceResult.Good;
            });
        }

        /// <summary>Opens the file in the given FileMode (reading for Open, writing otherwise) and returns its handle.</summary>
        public ServiceResult OpenFile(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                string path = Resolve((string)inputArguments[0]);
                // The client sends the FileMode's numeric value, for example 3 for Open, 2 for
                // Create or 6 for Append.
                FileMode mode = (FileMode)(int)inputArguments[1];
                if (mode != FileMode.Open)
                {
                    // Parent folders are created for writing modes, so an upload into a new
                    // subfolder works; Open leaves a missing folder to fail as BadNotFound.
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                // Append is only allowed with write-only access (FileStream throws
                // ArgumentException otherwise), so it gets Write, while Create, CreateNew,
                // OpenOrCreate and Truncate get ReadWrite.
                FileStream fs = new FileStream(path, mode, mode == FileMode.Open ? FileAccess.Read : mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite);
                ulong handle;
                lock (OpenedFiles)
                {
                    // The handle is issued and the stream stored under one lock, so two sessions
                    // opening files at once never receive the same handle.
                    handle = ++_lastHandle;
                    OpenedFiles[handle] = fs;
                }
                // The handle is also listed under the opening session, in addition to the shared
                // OpenedFiles table.
                AddToSession(SessionOpenedFiles, context.SessionId, handle);
                outputArguments[0] = handle;
                return ServiceResult.Good;
            });
        }

        /// <summary>Reads up to Length bytes; fewer come back at the end of the file.</summary>
        public ServiceResult ReadFile(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                FileStream fs = GetFile(inputArguments);
                // A negative length is clamped to 0, which gives an empty read rather than an
                // exception.
                byte[] data = new byte[Math.Max(0, (int)inputArguments[1])];
                int read = 0, n;
                // Read may return fewer bytes than asked for before the end, so the loop continues
                // until the buffer is full or Read returns 0.
                while (read < data.Length && (n = fs.Read(data, read, data.Length - read)) > 0)
                {
                    read += n;
                }
                // The array keeps the requested length, so only the first 'read' bytes are data:
                // asking for 4096 with 1000 bytes left gives 1000 and an array whose last 3096
                // bytes are zero.
                outputArguments[0] = read;
                outputArguments[1] = data;
                return ServiceResult.Good;
            });
        }

        public ServiceResult WriteFile(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                // Argument 1 is the byte count and argument 2 the data; writing starts at the
                // stream's current position, and a count larger than the array gives
                // BadInvalidArgument.
                GetFile(inputArguments).Write((byte[])inputArguments[2], 0, (int)inputArguments[1]);
                return ServiceResult.Good;
            });
        }

        public ServiceResult CloseFile(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                ulong handle = (ulong)inputArguments[0];
                // GetFile throws on an unknown handle before anything is removed, so closing the
                // same handle twice gives BadInvalidArgument the second time.
                GetFile(inputArguments).Close();
                lock (OpenedFiles)
                {
                    OpenedFiles.Remove(handle);
                }
                lock (SessionOpenedFiles)
                {
                    if (SessionOpenedFiles.TryGetValue(context.SessionId, out List<ulong> handles))
                    {
                        handles.Remove(handle);
                    }
                }
                return ServiceResult.Good;
            });
        }

        public ServiceResult DeleteFile(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                string path = Resolve((string)inputArguments[0]);
                // Argument 1 says whether a missing file is an error; when it is false,
                // File.Delete on a missing file simply does nothing and the call succeeds.
                if (!File.Exists(path) && (bool)inputArguments[1])
                {
                    throw new FileNotFoundException(path);
                }
                File.Delete(path);
                return ServiceResult.Good;
            });
        }

        public ServiceResult DeleteFolder(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                string path = Resolve((string)inputArguments[0]);
                if (Directory.Exists(path))
                {
                    // The folder is deleted recursively, with all its files and subfolders.
                    Directory.Delete(path, true);
                }
                else if ((bool)inputArguments[1])
                {
                    throw new DirectoryNotFoundException(path);
                }
                return ServiceResult.Good;
            });
        }

        /// <summary>The local last write time in ticks, as the clients compare it.</summary>
        public ServiceResult GetFileLastWriteTime(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                string path = Resolve((string)inputArguments[0]);
                // File.GetLastWriteTime does not throw for a missing file and returns a
                // placeholder time instead, so the file's existence is checked first.
                if (!File.Exists(path))
                {
                    throw new FileNotFoundException(path);
                }
                // Ticks are 100-nanosecond intervals since the start of year 1, in local time.
                outputArguments[0] = File.GetLastWriteTime(path).Ticks;
                return ServiceResult.Good;
            });
        }

        private static RegistryKey OpenUserSettings(bool writable)
        {
            // The 64-bit view is opened so that a 32-bit process reads and writes the same key as
            // 64-bit programs do.
            RegistryKey machine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // A writable open creates the key when it is missing; a read-only open returns null
            // instead, which is why the readers use key?.
            return writable ? machine.CreateSubKey(UserSettingsKey) : machine.OpenSubKey(UserSettingsKey);
        }

        private static string GetRole(IList<object> inputArguments)
        {
            string role = (string)inputArguments[0];
            // The match is exact and case-sensitive, against the four names in Roles.
            if (!Roles.Contains(role))
            {
                throw new ArgumentException("Unknown user role " + role);
            }
            return role;
        }

        private static bool IsEnabled(RegistryKey key, string role)
        {
            // Only a DWORD value of exactly 1 counts as enabled; a missing key, a missing value or
            // a value stored as another type means disabled.
            return key?.GetValue(role + "_enable") is int enable && enable == 1;
        }

        /// <summary>The roles enabled in the user settings.</summary>
        public ServiceResult GetUserList(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                using (RegistryKey key = OpenUserSettings(false))
                {
                    // Indices into Roles are reported rather than names: for example, with api and
                    // full enabled the output is a count of 2 and the array [1, 3].
                    int[] users = Enumerable.Range(0, Roles.Length).Where(i => IsEnabled(key, Roles[i])).ToArray();
                    outputArguments[0] = users.Length;
                    outputArguments[1] = users;
                }
                return ServiceResult.Good;
            });
        }

        public ServiceResult SetUserEnable(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                using (RegistryKey key = OpenUserSettings(true))
                {
                    // Written as a DWORD 1 or 0, which is the form IsEnabled reads back.
                    key.SetValue(GetRole(inputArguments) + "_enable", (bool)inputArguments[1] ? 1 : 0, RegistryValueKind.DWord);
                }
                return ServiceResult.Good;
            });
        }

        /// <summary>Stores the SHA-256 hash the client sends; an empty one leaves the role without password.</summary>
        public ServiceResult SetUserPassword(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                using (RegistryKey key = OpenUserSettings(true))
                {
                    // A null hash is stored as an empty string, which GetAuthentication reports as
                    // having no password.
                    key.SetValue(GetRole(inputArguments) + "_password", (string)inputArguments[1] ?? "", RegistryValueKind.String);
                }
                return ServiceResult.Good;
            });
        }

        public ServiceResult GetAuthentication(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                // The role is validated before the registry is touched, so an unknown role fails
                // without opening the key.
                string role = GetRole(inputArguments);
                using (RegistryKey key = OpenUserSettings(false))
                {
                    outputArguments[0] = IsEnabled(key, role);
                    // The second output is true only when a non-empty password value is stored for
                    // the role.
                    outputArguments[1] = !string.IsNullOrEmpty(key?.GetValue(role + "_password")?.ToString());
                }
                return ServiceResult.Good;
            });
        }

        /// <summary>
        /// One of the controller's status flags. The asking session counts as a status session from
        /// then on, so the server keeps probing the runtimes and sends their changes as events.
        /// </summary>
        public ServiceResult GetStatus(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                // The session is registered before the feature name is checked, so even a call
                // with an unknown feature makes it a status session.
                _server.ClientManager.AddStatusSession(context.SessionId);
                ControllerStatusManager status = _server.StatusManager;
                switch ((string)inputArguments[0])
                {
                    case "RtxBooted": outputArguments[0] = status.RtxBooted; break;
                    case "RtxStarted": outputArguments[0] = status.RtxStarted; break;
                    case "RtxLinked":
                    case "LinkedToRtx": outputArguments[0] = _server.LinkedToRtx; break;
                    // This flag needs an instance number as the second argument; the other
                    // features ignore it.
                    case "KingstarStarted": outputArguments[0] = status.IsKingstarStarted((int)inputArguments[1]); break;
                    case "PlcStarted": outputArguments[0] = status.PlcStarted; break;
                    case "MonitoringEnabled": outputArguments[0] = _server.ClientManager.HasStatusSession; break;
                    case "PlcSessions": outputArguments[0] = _server.ClientManager.HasPlcSession; break;
                    case "RuntimeSessions": outputArguments[0] = _server.ClientManager.HasRuntimeSession; break;
                    default: return new ServiceResult(StatusCodes.BadInvalidArgument, new LocalizedText("Unknown feature"));
                }
                return ServiceResult.Good;
            }, KingstarSessionManager.HasApiAccess);
        }

        public ServiceResult CloseAllRuntimeSessions(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                // ClientManager is locked for the whole close, so other code that locks the same
                // object waits until all runtime sessions are closed.
                lock (_server.ClientManager)
                {
                    _server.ClientManager.CloseRuntimeSessions();
                }
                return ServiceResult.Good;
            });
        }

        public ServiceResult CloseAllPlcSessions(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                // Same locking as CloseAllRuntimeSessions, here for the PLC sessions.
                lock (_server.ClientManager)
                {
                    _server.ClientManager.ClosePlcSessions();
                }
                return ServiceResult.Good;
            });
        }

        public ServiceResult UnloadRtx64(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                // The calling session's id is passed along to UnloadRtApi together with the
                // request.
                _server.UnloadRtApi(context.SessionId);
                return ServiceResult.Good;
            });
        }

        public ServiceResult GetKingstarVersion(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                outputArguments[0] = RennoLix.KINGSTAR.VersionInternal.ProductVersion.VERSION;
                return ServiceResult.Good;
            }, KingstarSessionManager.HasApiAccess);
        }

        /// <summary>
        /// The real-time subsystem's licences, each as the 444-byte record the clients unpack: size,
        /// structure version, feature name (64 UTF-16 characters), major version, status, installed,
        /// expiration date and days left, issue date, dongle serial (66 characters), options (64
        /// characters), processors and customer id.
        /// </summary>
        public ServiceResult GetLicenses(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                Product.RT_LICENSE_INFO[] licenses;
                // Product is disposed as soon as the licences are fetched; the records below are
                // built from the array alone.
                using (Product product = new Product())
                {
                    licenses = product.GetLicenses();
                }
                byte[][] records = new byte[licenses.Length][];
                for (int i = 0; i < licenses.Length; i++)
                {
                    Product.RT_LICENSE_INFO l = licenses[i];
                    byte[] r = records[i] = new byte[444];
                    // Writes 4 bytes in the machine's byte order, which is little-endian on x86
                    // and x64.
                    Action<int, int> putInt = (offset, value) => BitConverter.GetBytes(value).CopyTo(r, offset);
                    // Text is padded or cut to size/2 characters, so its UTF-16 form fills exactly
                    // size bytes: 128 bytes hold 64 characters and 132 bytes hold 66.
                    Action<int, string, int> putText = (offset, text, size) => Encoding.Unicode.GetBytes((text ?? "").PadRight(size / 2, '\0').Substring(0, size / 2)).CopyTo(r, offset);
                    // Offsets run contiguously: name at 8 to 136, integers at 136 to 176, serial
                    // at 176 to 308, options at 308 to 436, processors at 436 and customer id at
                    // 440, which ends the record at 444.
                    putInt(0, r.Length);
                    putText(8, l.featureName, 128);
                    putInt(136, (int)l.majorVersion);
                    putInt(140, (int)l.status);
                    // The installed field is always written as 1, since every licence the product
                    // returns is taken as installed.
                    putInt(144, 1);
                    putInt(148, (int)l.expirationDate.expirationDateYear);
                    putInt(152, (int)l.expirationDate.expirationDateMonth);
                    putInt(156, (int)l.expirationDate.expirationDateDay);
                    putInt(164, (int)l.issueDate.issueDateYear);
                    putInt(168, (int)l.issueDate.issueDateMonth);
                    putInt(172, (int)l.issueDate.issueDateDay);
                    putText(176, l.dongleSerialNumber, 132);
                    putText(308, l.options.Raw, 128);
                    putInt(436, l.options.RtProcessors);
                    putInt(440, l.options.RtCustomerId);
                }
                outputArguments[0] = records.Length;
                outputArguments[1] = records;
                return ServiceResult.Good;
            });
        }

        /// <summary>
        /// The licence the runtime of the instance found: the nine 4-byte fields of its KsLicenseStatus
        /// memory (customer id, fieldbus, cycle, redundancy, hot connect, multi-instance, motion, axes,
        /// PLC); BadNotFound while no runtime publishes one.
        /// </summary>
        public ServiceResult GetKingstarLicenses(ISystemContext context, MethodState method, IList<object> inputArguments, IList<object> outputArguments)
        {
            return Execute(context, () =>
            {
                int instance = (int)inputArguments[0];
                RTSharedMemory memory;
                try
                {
                    // Instance 0 uses the base name and any other instance gets a suffix, for
                    // example "KsLicenseStatus_2" for instance 2.
                    memory = RTSharedMemory.OpenExisting(instance == 0 ? "KsLicenseStatus" : "KsLicenseStatus_" + instance);
                }
                catch (Exception)
                {
                    // Any failure to open the memory is treated the same as the memory being
                    // absent.
                    memory = null;
                }
                if (memory == null)
                {
                    return new ServiceResult(StatusCodes.BadNotFound, new LocalizedText("No licence of this instance"));
                }
                // The buffer is 36 bytes, nine 4-byte fields, and the method's output arguments
                // must provide nine slots.
                byte[] fields = new byte[36];
                memory.Read(fields, 0, fields.Length);
                memory.Close();
                for (int i = 0; i < 9; i++)
                {
                    // Field i starts at byte i*4, so for example the axes field, index 7, is read
                    // from bytes 28 to 31.
                    int value = BitConverter.ToInt32(fields, i * 4);
                    // CustomerId, Cycle, Motion and Axes are numbers, the others flags.
                    outputArguments[i] = i == 0 || i == 2 || i == 6 || i == 7 ? (object)value : value != 0;
                }
                return ServiceResult.Good;
            }, KingstarSessionManager.HasApiAccess);
        }
    }
}
