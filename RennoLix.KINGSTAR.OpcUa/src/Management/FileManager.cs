using Opc.Ua;
using Opc.Ua.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.OpcUa.Management
{
    /// <summary>
    /// The FileManager object allows you to upload and download files and folders from the RennoLix controller.
    /// </summary>
    public class FileManager
    {
        /// <summary>Temp files that are created on the controller due to file transfers are placed in this folder 
        /// so that they can be recognized and cleaned up later.</summary>
        public static readonly string TMP_FILES_DIR = "KS_OPCUA_TEMP";

        /// <summary>
        /// The owning controller supplies the session, the connection flag and the user role.
        /// LockExecute clears the connection flag when node lookup fails.
        /// </summary>
        private Controller _controller;

        internal FileManager(Controller controller)
        {
            _controller = controller;
        }

        /// <summary>Gets the node id for the given function in the File Manager.</summary>
        /// <returns>IList of NodeId. Number 0 is the node id for the filemanager object. Number 1 is the node id for the
        /// function we are trying to use.</returns>
        private IList<NodeId> GetNodeId(string function)
        {
            // A local namespace table maps the "1:" prefix in the browse paths to this URI. The
            // server's own namespace array then supplies the real index used in the resulting node
            // ids.
            NamespaceTable NamespaceTable = new NamespaceTable();
            NamespaceTable.Append("http://www.kingstar.com/");

            BrowsePathCollection browsePaths = new BrowsePathCollection();
            browsePaths.Add(new BrowsePath()
            {
                RelativePath = RelativePath.Parse("1:API/1:Management/1:FileOperations",
                    _controller.Session.TypeTree, NamespaceTable, _controller.Session.NamespaceUris),
                StartingNode = ObjectIds.ObjectsFolder
            });
            browsePaths.Add(new BrowsePath()
            {
                RelativePath = RelativePath.Parse("1:API/1:Management/1:FileOperations/1:" + function,
                    _controller.Session.TypeTree, NamespaceTable, _controller.Session.NamespaceUris),
                StartingNode = ObjectIds.ObjectsFolder
            });

            _controller.Session.TranslateBrowsePathsToNodeIds(
                null,
                browsePaths,
                out BrowsePathResultCollection results,
                out DiagnosticInfoCollection diagnosticInfos);

            // ValidateResponse throws if the result count differs from the request count. The
            // indexing below also assumes each path has at least one target, and it takes the
            // first.
            ClientBase.ValidateResponse(results, browsePaths);
            ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);

            return new List<NodeId>()
            {
                ExpandedNodeId.ToNodeId(results[0].Targets[0].TargetId, _controller.Session.NamespaceUris),
                ExpandedNodeId.ToNodeId(results[1].Targets[0].TargetId, _controller.Session.NamespaceUris)
            };
        }

        /// <summary>
        /// Common wrapper for every controller method call. It resolves the method node, builds
        /// inputs, calls it and reads outputs, and turns each failure into a KsError through
        /// resultCreator, so callers get a result object instead of an exception for
        /// controller-side failures.
        /// </summary>
        private T LockExecute<T>(string Function,
                                 Func<object[]> writeInputs,
                                 Func<IList<object>, T> readOutputs,
                                 Func<KsError, T> resultCreator)
        {
            // Fails fast without touching the session when the controller is already known to be
            // offline.
            if (!_controller.Connected)
            {
                return resultCreator(KsError.errOpcDisconnected);
            }
            IList<NodeId> NodeId = null;
            // Any failure to resolve the browse paths is taken to mean the session is gone, so the
            // controller is marked disconnected. Later calls then stop at the check above until
            // something sets Connected again.
            try
            {
                NodeId = GetNodeId(Function);
            }
            catch {
                _controller.Connected = false;
                return resultCreator(KsError.errOpcDisconnected);
            }

            IList<object> outputArguments;

            try
            {
                // writeInputs runs inside the try, so an exception while building the arguments is
                // reported as METHOD_CALL_FAILED rather than escaping.
                object[] inputArguments = writeInputs();

                outputArguments = _controller.Session.Call(NodeId[0], NodeId[1], inputArguments);
            }
            catch (ServiceResultException ex)
            {
                // Only these specific status codes get their own KsError. Any other
                // ServiceResultException becomes FILE_ACCESS_FAILED, and non-OPC UA exceptions
                // become METHOD_CALL_FAILED below.
                if (ex.StatusCode == 0x801F0000)
                {
                    return resultCreator(KsError.errOpcUserAccessDenied);
                }
                else if (ex.StatusCode == 0x80B10000)
                {
                    return resultCreator(KsError.errOpcDisconnected);
                }
                else if (ex.StatusCode == 0x800A0000)
                {
                    return resultCreator(KsError.errOpcTimeout);
                }
                else if (ex.StatusCode == 0x803E0000)
                {
                    return resultCreator(KsError.errNoFile);
                }
                else if (ex.StatusCode == 0x80040000)
                {
                    return resultCreator(KsError.errOpcFileInUse);
                }
                else
                {
                    return resultCreator(KsError.errOpcServiceException);
                }
            }
            catch
            {
                return resultCreator(KsError.errFailed);
            }


            // readOutputs indexes into the output list, so a null list must be rejected before it
            // is called.
            if (outputArguments == null)
            {
                return resultCreator(KsError.errUnexpectedData);
            }

            // readOutputs runs outside the try blocks. A cast or index error in an output reader
            // therefore propagates to the caller instead of becoming a KsError.
            return readOutputs(outputArguments);
        }

        private KsReturn<string> Zip(string FolderPath)
        {
            return LockExecute
            (
                "Zip",
                () =>
                {
                    return new object[]
                    {
                        FolderPath
                    };
                },
                (outputArguments) =>
                {
                    return new KsReturn<string>(KsError.errNoError, (string)outputArguments[0]);
                },
                (ksErr) =>
                {
                    return new KsReturn<string>(ksErr);
                }
            );
        }

        private KsError Unzip(string FilePath, string DestinationFolderName)
        {
            return LockExecute
            (
                "Unzip",
                () =>
                {
                    return new object[]
                    {
                        FilePath,
                        DestinationFolderName
                    };
                },
                (outputArguments) => KsError.errNoError,
                (ksErr) => ksErr
            );
        }

        private KsReturn<ulong> OpenFile(string FilePath, FileMode Mode)
        {
            return LockExecute
            (
                "OpenFile",
                () =>
                {
                    // The System.IO.FileMode value is sent as its integer, so the controller must
                    // interpret these numbers the same way .NET defines them.
                    return new object[]
                    {
                        FilePath,
                        (int)Mode
                    };
                },
                (outputArguments) =>
                {
                    return new KsReturn<ulong>(KsError.errNoError, (ulong)outputArguments[0]);
                },
                (ksErr) =>
                {
                    return new KsReturn<ulong>(ksErr);
                }
            );
        }

        private KsReturn<byte[]> ReadFile(ulong Handle, int Length)
        {
            return LockExecute
            (
                "ReadFile",
                () =>
                {
                    return new object[]
                    {
                        Handle,
                        Length
                    };
                },
                (outputArguments) =>
                {
                    // Output 0 is the number of valid bytes and output 1 is the buffer. Only the
                    // first count bytes are kept, so a buffer longer than the count is trimmed.
                    // For example, count 312 with a 1000-byte buffer yields 312 bytes.
                    byte[] value = new byte[(int)outputArguments[0]];
                    ((byte[])outputArguments[1]).Take((int)outputArguments[0]).ToArray().CopyTo(value, 0);
                    return new KsReturn<byte[]>(KsError.errNoError, value);
                },
                (ksErr) =>
                {
                    return new KsReturn<byte[]>(ksErr);
                }
            );
        }

        private KsError WriteFile(ulong Handle, byte[] data, int length)
        {
            return LockExecute
            (
                "WriteFile",
                () =>
                {
                    // The length is sent separately from the buffer, so the buffer may be larger
                    // than the valid data. WriteFileToServer always sends a 1000-byte buffer with
                    // the real count.
                    return new object[]
                    {
                        Handle,
                        length,
                        data
                    };
                },
                (outputArguments) => KsError.errNoError,
                (ksErr) => ksErr
            );
        }

        private KsError CloseFile(ulong Handle)
        {
            return LockExecute
            (
                "CloseFile",
                () =>
                {
                    return new object[]
                    {
                        Handle
                    };
                },
                (outputArguments) => KsError.errNoError,
                (ksErr) => ksErr
            );
        }

        private KsError DeleteFile(string FilePath, bool ReportErrorIfNotExist)
        {
            return LockExecute
            (
                "DeleteFile",
                () =>
                {
                    return new object[]
                    {
                        FilePath,
                        ReportErrorIfNotExist
                    };
                },
                (outputArguments) => KsError.errNoError,
                (ksErr) => ksErr
            );
        }

        private KsError DeleteFolder(string FolderPath, bool ReportErrorIfNotExist)
        {
            return LockExecute
            (
                "DeleteFolder",
                () =>
                {
                    return new object[]
                    {
                        FolderPath,
                        ReportErrorIfNotExist
                    };
                },
                (outputArguments) => KsError.errNoError,
                (ksErr) => ksErr
            );
        }

        private KsReturn<byte[]> GetFileHashInt(string FilePath)
        {
            return LockExecute
            (
                "GetFileHash",
                () =>
                {
                    return new object[]
                    {
                        FilePath
                    };
                },
                (outputArguments) =>
                {
                    // Same count-plus-buffer layout as ReadFile. Output 0 gives how many bytes of
                    // output 1 form the hash.
                    byte[] value = new byte[(int)outputArguments[0]];
                    ((byte[])outputArguments[1]).Take((int)outputArguments[0]).ToArray().CopyTo(value, 0);
                    return new KsReturn<byte[]>(KsError.errNoError, value);
                },
                (ksErr) =>
                {
                    return new KsReturn<byte[]>(ksErr);
                }
            );
        }

        private KsReturn<long> GetFileLastWriteTimeInt(string FilePath)
        {
            return LockExecute
            (
                "GetFileLastWriteTime",
                () =>
                {
                    return new object[]
                    {
                        FilePath
                    };
                },
                (outputArguments) =>
                {
                    return new KsReturn<long>(KsError.errNoError, (long)outputArguments[0]);
                },
                (ksErr) =>
                {
                    return new KsReturn<long>(ksErr);
                }
            );
        }

        /// <summary>
        /// Read an EtherCAT Terminal database from the controller and save it into a local folder.
        /// </summary>
        /// <param name="Name">
        /// The name of the database on the controller.
        /// </param>
        /// <param name="LocalPath">
        /// The local folder to save the database to.
        /// </param>
        /// <returns>
        /// Void task that is finished when the database has finished downloading.
        /// </returns>
        /// <exception cref="Exception">Thrown when the Name or LocalPath is null or empty</exception>
        /// <exception cref="IOException">Thrown when no database exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public Task ReadDatabase(string Name, string LocalPath)
        {
            // Arguments are checked before Task.Run, so bad arguments throw synchronously to the
            // caller. Controller and file errors instead surface when the returned task is awaited
            // or waited on.
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            return Task.Run(() =>
            {
                // The timestamp is read before zipping. This confirms the database exists and
                // supplies the value stamped onto the local copy at the end.
                KsReturn<long> timestamp = GetFileLastWriteTimeInt(@"Esi Database\" + Name + @"\Database.esidb");
                if (timestamp.ErrorId == KsError.errNoFile)
                {
                    throw new FileNotFoundException("Could not find the database file", "Database.esidb");
                }
                else if (timestamp.ErrorId != KsError.errNoError)
                {
                    throw new KsException(timestamp.ErrorId);
                }
                KsReturn<string> outFile = Zip(@"Esi Database\" + Name);
                if (outFile.ErrorId != KsError.errNoError)
                {
                    //We already determined that it is there so there should not be a permissions problem.
                    throw new FileNotFoundException("This database is not on the controller", Name);
                }

                // The download target is LocalPath with ".zip" appended, placed next to the
                // destination folder rather than in the temp directory. Any leftover file with
                // that name is removed first.
                if (File.Exists(LocalPath + ".zip"))
                {
                    //This will only occur if this method has an unhandled exception or if there is a collision of names.
                    File.Delete(LocalPath + ".zip");
                }

                // Wait wraps any failure in an AggregateException, so callers see the inner
                // exception nested inside it.
                ReadFileFromServer(outFile.Value, LocalPath + ".zip").Wait();

                // The destination folder is replaced rather than merged. Any existing contents are
                // deleted before extraction.
                if (Directory.Exists(LocalPath))
                {
                    Directory.Delete(LocalPath, true);
                }

                ZipFile.ExtractToDirectory(LocalPath + ".zip", LocalPath);

                // The local zip is deleted only on the success path. If an exception occurs
                // earlier, the zip is left in place, which the check above handles on the next
                // run.
                File.Delete(LocalPath + ".zip");

                // The controller value is used as DateTime ticks, where one tick is 100 ns and one
                // second is 10,000,000 ticks. Stamping the extracted file with exactly this value
                // is what lets CompareDatabaseTimestamp report a match afterwards, because that
                // comparison requires equal ticks.
                File.SetLastWriteTime(LocalPath + @"\Database.esidb", new DateTime(timestamp.Value));

                //If the user does not have full permissions then they cannot delete the file. We don't
                //want operators to be deleting things.
                if (_controller.Role == UserRole.Local || _controller.Role == UserRole.Full)
                {
                    // The remote zip produced by Zip is removed only for Admin and Full roles. For
                    // other roles it stays on the controller.
                    DeleteFile(outFile.Value, true);
                }
            });
        }

        /// <summary>Writes the given local database to the controller and installs it.</summary>
        /// <param name="Name">Name to install the database with.</param>
        /// <param name="LocalPath">Path to local folder containing database you want to load.</param>
        /// <returns>Void task that finishes when the database has been installed.</returns>
        /// <exception cref="Exception">Thrown when the Name or LocalPath is null or empty</exception>
        /// <exception cref="IOException">Thrown when the local database does not exist.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public Task WriteDatabase(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            return Task.Run(() =>
            {
                if (!Directory.Exists(LocalPath))
                {
                    throw new FileNotFoundException("This database is not found locally", LocalPath);
                }

                // A GUID name keeps concurrent uploads from colliding both in the local temp
                // folder and in TMP_FILES_DIR on the controller.
                string FileName = string.Format("{0}.zip", Guid.NewGuid());
                string LocalFilePath = Path.Combine(Path.GetTempPath(), FileName);
                string RemoteFilePath = Path.Combine(TMP_FILES_DIR, FileName);

                // The local temporary zip is removed whether or not the upload succeeds. The
                // remote copy is handled after the upload.
                try
                {
                    ZipFile.CreateFromDirectory(LocalPath, LocalFilePath);

                    WriteFileToServer(RemoteFilePath, LocalFilePath).Wait();
                }
                finally
                {
                    if (File.Exists(LocalFilePath))
                    {
                        File.Delete(LocalFilePath);
                    }
                }
                string RemoteFolder = @"Esi Database\" + Name;
                // The controller unpacks the uploaded zip into the database folder. If this fails,
                // the uploaded zip is left in TMP_FILES_DIR because the delete below is skipped.
                KsError result = Unzip(RemoteFilePath, RemoteFolder);
                if (result != KsError.errNoError)
                {
                    throw new KsException(result);
                }
                // Cleanup of the remote zip ignores both a missing file and the returned error.
                DeleteFile(RemoteFilePath, false);
            });
        }

        private Task ReadFileFromServer(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            return Task.Run(() =>
            {
                KsReturn<ulong> handle = OpenFile(Name, FileMode.Open);
                if (handle.ErrorId == KsError.errNoFile)
                {
                    //We already determined that it is there so there should not be a permissions problem.
                    throw new FileNotFoundException("This file is not on the controller", Name);
                }
                else if (handle.ErrorId != KsError.errNoError)
                {
                    throw new KsException(handle.ErrorId);
                }

                // Any existing local file is removed before File.Create, so the download fully
                // replaces it.
                if (File.Exists(LocalPath))
                {
                    File.Delete(LocalPath);
                }

                using (var fs = File.Create(LocalPath))
                {
                    // Reads in 1000-byte chunks and stops on the first chunk shorter than 1000. A
                    // 2500-byte file takes reads of 1000, 1000 and 500. A 2000-byte file needs a
                    // third read that returns 0 bytes to end the loop.
                    int length = 1000;
                    while (length == 1000)
                    {
                        KsReturn<byte[]> data = ReadFile(handle.Value, 1000);
                        if (data.ErrorId != KsError.errNoError)
                        {
                            throw new Exception("Failed to read file");
                        }
                        fs.Write(data.Value, 0, data.Value.Length);
                        length = data.Value.Length;
                    }

                    // The handle is closed only after the loop finishes normally. The CloseFile
                    // result is not checked.
                    CloseFile(handle.Value);
                }
            });
        }

        /// <summary>Copies a folder from the controller to the pc.</summary>
        /// <param name="Name">Name of the remote folder to copy from the controller.</param>
        /// <param name="LocalPath">Path to where you want to copy the folder on the pc.</param>
        /// <returns>Void task that is finished when the folder has finished being downloaded.</returns>
        /// <exception cref="Exception">Thrown when the Name or LocalPath is null or empty</exception>
        /// <exception cref="IOException">Thrown when no file or folder exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public Task CopyFolderFromServer(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            return Task.Run(() =>
            {
                // Names are resolved under the controller's "User Files" folder. The controller
                // creates the zip and returns its path.
                KsReturn<string> outFile = Zip(@"User Files\" + Name);
                if (outFile.ErrorId == KsError.errNoFile)
                {
                    //We already determined that the folder is there so there should not be a permissions problem with it.
                    throw new FileNotFoundException("This folder is not on the controller", Name);
                }
                else if (outFile.ErrorId != KsError.errNoError)
                {
                    throw new KsException(outFile.ErrorId);
                }
                // A GUID temp path is used here, unlike ReadDatabase, so concurrent folder
                // downloads do not share a zip file.
                string ZipPath = Path.Combine(
                    Path.GetTempPath(),
                    string.Format("{0}.zip", Guid.NewGuid()));

                try
                {
                    ReadFileFromServer(outFile.Value, ZipPath).Wait();

                    // As in ReadDatabase, the destination folder is replaced rather than merged.
                    if (Directory.Exists(LocalPath))
                    {
                        Directory.Delete(LocalPath, true);
                    }

                    ZipFile.ExtractToDirectory(ZipPath, LocalPath);

                    // The remote zip is deleted only after extraction succeeds, for any role. If
                    // extraction fails, it is left on the controller.
                    DeleteFile(outFile.Value, false);
                }
                finally
                {
                    if (File.Exists(ZipPath))
                    {
                        File.Delete(ZipPath);
                    }
                }
            });
        }

        /// <summary>
        /// Copies a file from the controller to the local computer.
        /// </summary>
        /// <param name="Name">
        /// Name of the file to get from the controller.
        /// </param>
        /// <param name="LocalPath">
        /// Path on the local computer to put the file into.
        /// </param>
        /// <returns>
        /// Void task that is finished once the file is done downloading.
        /// </returns>
        /// <exception cref="Exception">Thrown when the Name or LocalPath is null or empty</exception>
        /// <exception cref="IOException">Thrown when no file or folder exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public Task CopyFileFromServer(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            // Prefixes "User Files" so callers pass paths relative to that folder.
            // ReadFileFromServer repeats the null and empty check.
            return ReadFileFromServer("User Files\\" + Name, LocalPath);
        }

        private Task WriteFileToServer(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            return Task.Run(() =>
            {
                if (!File.Exists(LocalPath))
                {
                    throw new FileNotFoundException("This file is not found locally", LocalPath);
                }

                // The remote file is deleted first, with errors ignored, so a missing file is
                // fine. The following open with Create then starts from an empty file.
                DeleteFile(Name, false);

                KsReturn<ulong> handle = OpenFile(Name, FileMode.Create);
                if (handle.ErrorId != KsError.errNoError)
                {
                    throw new KsException(handle.ErrorId);
                }

                // The file is opened with FileMode.Open, which fails if the local file is removed
                // between the existence check and this line.
                using (var fs = File.Open(LocalPath, FileMode.Open))
                {
                    // Mirrors the download loop. The last Read returns fewer than 1000 bytes and
                    // ends it. When the file size is a multiple of 1000, one extra zero-length
                    // WriteFile is sent.
                    int length = 1000;
                    while (length == 1000)
                    {
                        byte[] data = new byte[1000];
                        length = fs.Read(data, 0, 1000);
                        KsError ksErr = WriteFile(handle.Value, data, length);
                        if (ksErr != KsError.errNoError)
                        {
                            throw new KsException(ksErr);
                        }
                    }

                    CloseFile(handle.Value);
                }
            });
        }

        /// <summary>Copies the given file from the pc to the controller.</summary>
        /// <param name="Name">The name to put the file on the controller under.</param>
        /// <param name="LocalPath">The local path of the file that you want to download.</param>
        /// <returns>Void task that is finished when the file finishes downloading</returns>
        /// <exception cref="Exception">Thrown when the Name or LocalPath is null or empty</exception>
        /// <exception cref="IOException">Thrown when the local file cannot be found.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public Task CopyFileToServer(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            // Uploads always land under "User Files". Any existing file with that name is
            // replaced.
            return WriteFileToServer(@"User Files\" + Name, LocalPath);
        }

        /// <summary>Compares the hash of the controller file with the local file.</summary>
        /// <param name="Name">The path of the file on the controller.</param>
        /// <param name="LocalPath">The location of the local file.</param>
        /// <returns>True if hash match. False either if they do not match or if there was a failure.</returns>
        /// <exception cref="Exception">Thrown when the Name or LocalPath is null or empty</exception>
        /// <exception cref="IOException">Thrown when no file or folder exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public bool CompareFileHash(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            if (!File.Exists(LocalPath))
            {
                throw new FileNotFoundException("Local file not found");
            }

            // The local hash uses SHA-512 over the whole file. A match is only reported when the
            // controller returns a hash of the same length with identical bytes, so a controller
            // using a different algorithm would always compare unequal.
            System.Security.Cryptography.SHA512 sha512Hash = SHA512.Create();
            FileStream file = System.IO.File.OpenRead(LocalPath);

            byte[] localHash = sha512Hash.ComputeHash(file);

            // The stream is closed before the remote call, so the local file is not held open
            // during the network round trip.
            file.Close();

            KsReturn<byte[]> serverHash = GetFileHashInt("User Files\\" + Name);

            if (serverHash.ErrorId == KsError.errNoFile)
            {
                //We already determined that it is there so there should not be a permissions problem.
                throw new FileNotFoundException("Could not create file on server", Name);
            }
            else if (serverHash.ErrorId != KsError.errNoError)
            {
                throw new KsException(serverHash.ErrorId);
            }

            // Equal length is checked first so the byte loop cannot index past the end of the
            // server array.
            if (localHash.Length != serverHash.Value.Length)
            {
                return false;
            }
            for (int i = 0; i < localHash.Length; i++)
            {
                if (localHash[i] != serverHash.Value[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Compares the time the controller file was last written to with the time the local file was last written to.</summary>
        /// <param name="Name">Controller file path.</param>
        /// <param name="LocalPath">Local file path.</param>
        /// <returns>True if timestamp match. False either if they do not match or if failure.</returns>
        /// <exception cref="Exception">Thrown when the Name or LocalPath is null or empty</exception>
        /// <exception cref="IOException">Thrown when no file or folder exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public bool CompareFileTimestamp(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            if (!File.Exists(LocalPath))
            {
                throw new FileNotFoundException("Local file not found");
            }

            // The local write time is compared as raw local-time ticks. Equality needs an exact
            // match down to 100 ns, so a file copied by other means usually compares unequal even
            // when the times look the same.
            long localTime = new FileInfo(LocalPath).LastWriteTime.Ticks;

            KsReturn<long> serverTime = GetFileLastWriteTimeInt("User Files\\" + Name);

            if (serverTime.ErrorId == KsError.errNoFile)
            {
                //We already determined that it is there so there should not be a permissions problem.
                throw new FileNotFoundException("Could not create file on server", Name);
            }
            else if (serverTime.ErrorId != KsError.errNoError)
            {
                throw new KsException(serverTime.ErrorId);
            }

            // Besides a mismatch, failures surface as exceptions here rather than as false.
            return localTime == serverTime.Value;
        }

        /// <summary>
        /// Gets the hash of the remote file on the controller.
        /// </summary>
        /// <param name="Name">Path of the file on the controller.</param>
        /// <returns>The hash of the remote file.</returns>
        /// <exception cref="Exception">Thrown when the Name is null or empty</exception>
        /// <exception cref="IOException">Thrown when no file or folder exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public byte[] GetFileHash(string Name)
        {
            if (Name == null || Name.Length == 0)
            {
                throw new Exception("The name cannot be null or empty");
            }
            // Names are relative to "User Files", as in the other file methods.
            KsReturn<byte[]> serverHash = GetFileHashInt("User Files\\" + Name);

            if (serverHash.ErrorId == KsError.errNoFile)
            {
                //We already determined that it is there so there should not be a permissions problem.
                throw new FileNotFoundException("Could not create file on server", Name);
            }
            else if (serverHash.ErrorId != KsError.errNoError)
            {
                throw new KsException(serverHash.ErrorId);
            }
            return serverHash.Value;
        }

        /// <summary>
        /// Gets the timestamp of the remote file on the controller.
        /// </summary>
        /// <param name="Name">Path of the file on the controller.</param>
        /// <returns>The timestamp of the remote file.</returns>
        /// <exception cref="Exception">Thrown when the Name is null or empty</exception>
        /// <exception cref="IOException">Thrown when no file or folder exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public long GetFileTimestamp(string Name)
        {
            if (Name == null || Name.Length == 0)
            {
                throw new Exception("The name cannot be null or empty");
            }
            // The value is returned as raw ticks. Pass it to new DateTime to get a date.
            KsReturn<long> serverTime = GetFileLastWriteTimeInt("User Files\\" + Name);

            if (serverTime.ErrorId == KsError.errNoFile)
            {
                //We already determined that it is there so there should not be a permissions problem.
                throw new FileNotFoundException("Could not create file on server", Name);
            }
            else if (serverTime.ErrorId != KsError.errNoError)
            {
                throw new KsException(serverTime.ErrorId);
            }

            return serverTime.Value;
        }

        /// <summary>Compares the hash of the controller folder with the local folder.</summary>
        /// <param name="Name">The name of the database on the controller.</param>
        /// <param name="LocalPath">The location of the local folder.</param>
        /// <returns>True if the hashes match, False either if they don't match or if there was a failure.</returns>
        /// <exception cref="Exception">Thrown when the Name or LocalPath is null or empty</exception>
        /// <exception cref="IOException">Thrown when no database exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public bool CompareDatabaseHash(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            // The database hash covers only AutoConfig.dat inside the folder, not the whole
            // folder.
            if (!File.Exists(LocalPath + @"\AutoConfig.dat"))
            {
                throw new FileNotFoundException("Local file not found");
            }

            System.Security.Cryptography.SHA512 sha512Hash = SHA512.Create();
            FileStream file = File.OpenRead(LocalPath + @"\AutoConfig.dat");

            byte[] localHash = sha512Hash.ComputeHash(file);

            file.Close();

            // The remote path mirrors the local layout: "Esi Database\" plus Name plus
            // "\AutoConfig.dat".
            KsReturn<byte[]> serverHash = GetFileHashInt(@"Esi Database\" + Name + @"\AutoConfig.dat");

            if (serverHash.ErrorId == KsError.errNoFile)
            {
                //We already determined that it is there so there should not be a permissions problem.
                throw new FileNotFoundException("Could not create file on server", Name);
            }
            else if (serverHash.ErrorId != KsError.errNoError)
            {
                throw new KsException(serverHash.ErrorId);
            }

            if (localHash.Length != serverHash.Value.Length)
            {
                return false;
            }
            for (int i = 0; i < localHash.Length; i++)
            {
                if (localHash[i] != serverHash.Value[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Gets the hash of the remote database on the controller.
        /// </summary>
        /// <param name="Name">The name of the database.</param>
        /// <returns>The hash of the remote database.</returns>
        /// <exception cref="Exception">Thrown when the Name is null or empty</exception>
        /// <exception cref="IOException">Thrown when no file or folder exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public byte[] GetDatabaseHash(string Name)
        {
            if (Name == null || Name.Length == 0)
            {
                throw new Exception("The name cannot be null or empty");
            }
            // Returns the hash of AutoConfig.dat only, matching what CompareDatabaseHash checks.
            KsReturn<byte[]> serverHash = GetFileHashInt(@"Esi Database\" + Name + @"\AutoConfig.dat");

            if (serverHash.ErrorId == KsError.errNoFile)
            {
                //We already determined that it is there so there should not be a permissions problem.
                throw new FileNotFoundException("Could not create file on server", Name);
            }
            else if (serverHash.ErrorId != KsError.errNoError)
            {
                throw new KsException(serverHash.ErrorId);
            }
            return serverHash.Value;
        }

        /// <summary>Compares the file time for the Database.esidb file for the local and controller folders.</summary>
        /// <param name="Name">The name of the database on the controller.</param>
        /// <param name="LocalPath">The location of the local folder.</param>
        /// <returns>True if file times match, False either if they don't match or if there was a failure.</returns>
        /// <exception cref="Exception">Thrown when the Name or LocalPath is null or empty</exception>
        /// <exception cref="IOException">Thrown when no database exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public bool CompareDatabaseTimestamp(string Name, string LocalPath)
        {
            if (Name == null || LocalPath == null || Name.Length == 0 || LocalPath.Length == 0)
            {
                throw new Exception("The name and path cannot be null or empty");
            }
            if (!File.Exists(LocalPath + @"\Database.esidb"))
            {
                throw new FileNotFoundException("Local file not found");
            }

            // The database timestamp is the write time of Database.esidb only. ReadDatabase sets
            // this same file, so a freshly downloaded database compares equal.
            long localTime = new FileInfo(LocalPath + @"\Database.esidb").LastWriteTime.Ticks;

            KsReturn<long> serverTime = GetFileLastWriteTimeInt(@"Esi Database\" + Name + @"\Database.esidb");

            if (serverTime.ErrorId == KsError.errNoFile)
            {
                //We already determined that it is there so there should not be a permissions problem.
                throw new FileNotFoundException("Could not create file on server", Name);
            }
            else if (serverTime.ErrorId != KsError.errNoError)
            {
                throw new KsException(serverTime.ErrorId);
            }

            return localTime == serverTime.Value;
        }

        /// <summary>
        /// Gets the timestamp of the remote database on the controller.
        /// </summary>
        /// <param name="Name">The name of the database.</param>
        /// <returns>The timestamp of the remote database.</returns>
        /// <exception cref="Exception">Thrown when the Name is null or empty</exception>
        /// <exception cref="IOException">Thrown when no file or folder exists with the given name on the controller.</exception>
        /// <exception cref="UnauthorizedAccessException">Thrown when the program lacks permission to access the local folder.</exception>
        /// <exception cref="KsException">Thrown if something goes wrong with the controller.</exception>
        /// <exception cref="ServiceResultException">Thrown when an OpcUa operation fails. See underlying exception for more details.</exception>
        public long GetDatabaseTimestamp(string Name)
        {
            if (Name == null || Name.Length == 0)
            {
                throw new Exception("The name cannot be null or empty");
            }
            // The value is in DateTime ticks, the same form ReadDatabase passes to new DateTime.
            KsReturn<long> serverTime = GetFileLastWriteTimeInt(@"Esi Database\" + Name + @"\Database.esidb");

            if (serverTime.ErrorId == KsError.errNoFile)
            {
                //We already determined that it is there so there should not be a permissions problem.
                throw new FileNotFoundException("Could not create file on server", Name);
            }
            else if (serverTime.ErrorId != KsError.errNoError)
            {
                throw new KsException(serverTime.ErrorId);
            }
            return serverTime.Value;
        }
    }
}
