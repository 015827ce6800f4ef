/*
 * Publishes a set of management operations as OPC UA method nodes, grouped in a "Management"
 * folder under the supplied API folder. KingstarNodeManager first creates one ManagementWrapper.
 * It then creates four subfolders: FileOperations, UserManagement, Control and Configuration. Each
 * method node is registered with its input and output argument lists and a delegate bound to a
 * method of that wrapper, so every client call on these nodes runs wrapper code. The folder's
 * NodeId is kept in ManagementNodeId, and its event notifier flag lets clients subscribe to events
 * on it.
 */
using System;
using System.Linq;
using System.Reflection;
using RennoLix.KINGSTAR.Local;
using System.Security.Cryptography.X509Certificates;
using RennoLix.KINGSTAR;
using Opc.Ua;
using Opc.Ua.Server;
using Opc.Ua.Configuration;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    public partial class KingstarNodeManager : CustomNodeManager2
    {
        /// <summary>
        /// The logger is named after the declaring type, found through reflection instead of a
        /// literal. Inside a static field initializer, GetCurrentMethod returns the type's static
        /// constructor, whose DeclaringType is KingstarNodeManager. The field is static, so all
        /// instances of the node manager share it.
        /// </summary>
        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // Create Management methods
        private void CreateManagementMethods(FolderState ApiFolder)
        {
            // This assignment must come before every CreateMethod call below, because each handler
            // delegate is built from management.X. A delegate captures its target object when it
            // is created, so reassigning this field later would not change nodes that already
            // exist.
            management = new ManagementWrapper(_server, Server, this);

            FolderState mFolder = CreateFolder(ApiFolder, "Management");
            // SubscribeToEvents is the OPC UA EventNotifier bit that lets clients create event
            // monitored items on this folder.
            mFolder.EventNotifier = EventNotifiers.SubscribeToEvents;
            // Saves the folder's node identity for use outside this method. It is read after
            // CreateFolder has assigned it.
            ManagementNodeId = mFolder.NodeId;

            // OPC UA method arguments are positional, so the order of the Argument entries below
            // is the order in which clients pass and receive values.
            FolderState FileOperations = CreateFolder(mFolder, "FileOperations");

            // Takes one folder path and returns one string path. No Argument anywhere in this
            // method carries a Description.
            CreateMethod(FileOperations, "Zip",
                new[] { new Argument { Name = "FolderPath", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar } },
                new[] { new Argument { Name = "ZipFilePath", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar } },
                 new GenericMethodCalledEventHandler(management.Zip));

            // Takes two strings and declares no outputs, so the call result carries only the
            // status.
            CreateMethod(FileOperations, "Unzip",
                new[] { new Argument { Name = "FilePath", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "DestinationFolderName", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar } },
                null,
                new GenericMethodCalledEventHandler(management.Unzip));

            // The Hash output is declared as a one-dimensional array of Byte values, alongside an
            // Int32 Length. This differs from GetLicenses, which returns an array of ByteString
            // elements.
            CreateMethod(FileOperations, "GetFileHash",
                new[] { new Argument { Name = "FilePath", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar } },
                new[] { new Argument { Name = "Length", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Hash", Description = null, DataType = DataTypeIds.Byte, ValueRank = ValueRanks.OneDimension } },
                new GenericMethodCalledEventHandler(management.GetFileHash));

            // The UInt64 Handle returned here is the input that ReadFile, WriteFile and CloseFile
            // take. Clients therefore call OpenFile first, then read or write with the handle,
            // then close it. FileMode is passed as a plain Int32.
            CreateMethod(FileOperations, "OpenFile",
                new[] { new Argument { Name = "FilePath", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "FileMode", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar } },
                new[] { new Argument { Name = "Handle", Description = null, DataType = DataTypeIds.UInt64, ValueRank = ValueRanks.Scalar } },
                new GenericMethodCalledEventHandler(management.OpenFile));

            // Input and output lists are separate, so both can have an argument named Length. The
            // output pairs a Length with the Data byte array.
            CreateMethod(FileOperations, "ReadFile",
                new[] { new Argument { Name = "Handle", Description = null, DataType = DataTypeIds.UInt64, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Length", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar } },
                new[] { new Argument { Name = "Length", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Data", Description = null, DataType = DataTypeIds.Byte, ValueRank = ValueRanks.OneDimension } },
            new GenericMethodCalledEventHandler(management.ReadFile));

            // Takes the handle, a Length and the Data byte array in that order, and returns no
            // outputs.
            CreateMethod(FileOperations, "WriteFile",
                new[] { new Argument { Name = "Handle", Description = null, DataType = DataTypeIds.UInt64, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Length", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Data", Description = null, DataType = DataTypeIds.Byte, ValueRank = ValueRanks.OneDimension } },
                null,
                 new GenericMethodCalledEventHandler(management.WriteFile));

            CreateMethod(FileOperations, "CloseFile",
                new[] { new Argument { Name = "Handle", Description = null, DataType = DataTypeIds.UInt64, ValueRank = ValueRanks.Scalar } },
                null,
                 new GenericMethodCalledEventHandler(management.CloseFile));

            // The Boolean second input is passed to the handler together with the path. The same
            // two-argument shape is reused by DeleteFolder below.
            CreateMethod(FileOperations, "DeleteFile",
                new[] { new Argument { Name = "FilePath", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "ReportErrorIfNotExist", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar } },
                null,
                 new GenericMethodCalledEventHandler(management.DeleteFile));

            CreateMethod(FileOperations, "DeleteFolder",
                new[] { new Argument { Name = "FolderPath", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "ReportErrorIfNotExist", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar } },
                null,
                 new GenericMethodCalledEventHandler(management.DeleteFolder));

            // The timestamp is returned as an Int64 scalar instead of an OPC UA DateTime.
            CreateMethod(FileOperations, "GetFileLastWriteTime",
                new[] { new Argument { Name = "FilePath", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar } },
                new[] { new Argument { Name = "Timestamp", Description = null, DataType = DataTypeIds.Int64, ValueRank = ValueRanks.Scalar } },
                new GenericMethodCalledEventHandler(management.GetFileLastWriteTime));


            // The user management methods are grouped under their own subfolder of Management.
            FolderState USERManagement = CreateFolder(mFolder, "UserManagement");

            // Declares no inputs. It returns an Int32 count together with a one-dimensional Int32
            // array named Users.
            CreateMethod(USERManagement, "GetUserList",
                null,
                new[] { new Argument { Name = "Length", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Users", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.OneDimension } },
                 new GenericMethodCalledEventHandler(management.GetUserList));

            CreateMethod(USERManagement, "SetUserEnable",
                new[] { new Argument { Name = "UserRole", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Enable", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar } },
                null,
                 new GenericMethodCalledEventHandler(management.SetUserEnable));

            // Takes the role as a string and the value under the name PasswordHash, also a string.
            // No outputs are declared.
            CreateMethod(USERManagement, "SetUserPassword",
                new[] { new Argument { Name = "UserRole", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "PasswordHash", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar } },
                null,
                 new GenericMethodCalledEventHandler(management.SetUserPassword));

            // Takes one role string and returns two Booleans, Enabled and HasPassword, in that
            // order.
            CreateMethod(USERManagement, "GetAuthentication",
                new[] { new Argument { Name = "UserRole", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar } },
                new[] { new Argument { Name = "Enabled", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "HasPassword", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar } },
                new GenericMethodCalledEventHandler(management.GetAuthentication));


            // The runtime control methods are grouped under their own subfolder.
            FolderState Control = CreateFolder(mFolder, "Control");

            // Takes a feature name and an Int32 InstanceId, and returns a single Boolean status.
            CreateMethod(Control, "GetStatus",
                    new[] { new Argument { Name = "Feature", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar },
                            new Argument { Name = "InstanceId", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar } },
                    new[] { new Argument { Name = "Status", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar } },
                    new GenericMethodCalledEventHandler(management.GetStatus));

            // This method and the next two take no arguments and return none. They are declared
            // with null for both argument lists.
            CreateMethod(Control, "CloseAllRuntimeSessions",
                null, null,
                new GenericMethodCalledEventHandler(management.CloseAllRuntimeSessions));

            CreateMethod(Control, "CloseAllPlcSessions",
                null, null,
                new GenericMethodCalledEventHandler(management.CloseAllPlcSessions));

            CreateMethod(Control, "UnloadRtx64", null, null, new GenericMethodCalledEventHandler(management.UnloadRtx64));

            // Declares no inputs and a single string output named Version.
            CreateMethod(Control, "GetKingstarVersion", null,
                new[] { new Argument { Name = "Version", Description = null, DataType = DataTypeIds.String, ValueRank = ValueRanks.Scalar } },
                new GenericMethodCalledEventHandler(management.GetKingstarVersion));


            // The licensing methods are grouped under a Configuration subfolder.
            FolderState Configuration = CreateFolder(mFolder, "Configuration");

            // Declares no inputs. It returns an Int32 Count and a one-dimensional array of
            // ByteString elements named Licenses.
            CreateMethod(Configuration, "GetLicenses",
                null,
                new[] { new Argument { Name = "Count", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Licenses", Description = null, DataType = DataTypeIds.ByteString, ValueRank = ValueRanks.OneDimension } },
                 new GenericMethodCalledEventHandler(management.GetLicenses));

            // Takes an Int32 InstanceId and returns nine scalar outputs, mixing Int32 and Boolean
            // types. Clients read them by position: CustomerId, Fieldbus, Cycle, Redundancy,
            // Hotconnect, MultiInstance, Motion, Axes, PLC.
            CreateMethod(Configuration, "GetKingstarLicenses",
                new[] { new Argument { Name = "InstanceId", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar } },
                new[] { new Argument { Name = "CustomerId", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Fieldbus", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Cycle", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Redundancy", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Hotconnect", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "MultiInstance", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Motion", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "Axes", Description = null, DataType = DataTypeIds.Int32, ValueRank = ValueRanks.Scalar },
                        new Argument { Name = "PLC", Description = null, DataType = DataTypeIds.Boolean, ValueRank = ValueRanks.Scalar } },
                 new GenericMethodCalledEventHandler(management.GetKingstarLicenses));
        }
    }
}
