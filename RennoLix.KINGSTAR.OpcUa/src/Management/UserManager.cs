/*
 * Exposes the server's user-management methods, found under API/Management/UserManagement, for
 * enabling roles, setting passwords, reading authentication flags and listing roles. Each private
 * helper passes LockExecute a method name and three delegates: one builds the input arguments, one
 * turns the output arguments into a result, and one wraps a KsError in the same result type.
 * LockExecute resolves the object and method node ids through the controller's session and runs
 * Session.Call. It reports a lost connection, denied access, timeouts and other call failures as
 * KsError codes. The public methods then throw KsException for any code other than errNoError.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Opc.Ua;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;
using System.Security.Cryptography;

/// <summary>
/// OpcUa Management namespace
/// </summary>
namespace RennoLix.KINGSTAR.OpcUa.Management
{
    /// <summary>
    /// User manager
    /// </summary>
    public class UserManager
    {
        /// <summary>
        /// Supplies the OPC UA session and the Connected flag; LockExecute reads the flag and
        /// clears it when node resolution fails.
        /// </summary>
        private Controller _controller;
        internal UserManager(Controller controller)
        {
            _controller = controller;
        }
        /// <summary>
        /// Sends both browse paths in one TranslateBrowsePathsToNodeIds request and returns exactly
        /// two ids: index 0 is the UserManagement object and index 1 is the named method beneath
        /// it. That is the object/method order Session.Call expects.
        /// </summary>
        private IList<NodeId> GetNodeId(string function)
        {
            // The table holds one URI, so the "1:" prefixes in the paths below refer to it;
            // RelativePath.Parse maps them onto the session's own namespace indexes.
            NamespaceTable nameSpaceTable = new NamespaceTable();
            nameSpaceTable.Append("http://www.kingstar.com/");

            BrowsePathCollection browsePathSubsystem = new BrowsePathCollection();
            BrowsePath pathSubsytem = new BrowsePath();
            pathSubsytem.RelativePath = RelativePath.Parse("1:API/1:Management/1:UserManagement", _controller.Session.TypeTree, nameSpaceTable, _controller.Session.NamespaceUris);
            pathSubsytem.StartingNode = ObjectIds.ObjectsFolder;
            browsePathSubsystem.Add(pathSubsytem);

            BrowsePath pathFunction = new BrowsePath();
            pathFunction.RelativePath = RelativePath.Parse("1:API/1:Management/1:UserManagement/1:" + function, _controller.Session.TypeTree, nameSpaceTable, _controller.Session.NamespaceUris);
            pathFunction.StartingNode = ObjectIds.ObjectsFolder;
            browsePathSubsystem.Add(pathFunction);

            BrowsePathResultCollection browsePathFunctionResult;
            DiagnosticInfoCollection diagnosticInfoCollection;
            // Any exception from the translation, the validation or the Targets[0] indexing below
            // propagates to LockExecute, which reports it as errOpcDisconnected.
            _controller.Session.TranslateBrowsePathsToNodeIds(null, browsePathSubsystem, out browsePathFunctionResult, out diagnosticInfoCollection);
            ClientBase.ValidateResponse(browsePathFunctionResult, browsePathSubsystem);
            ClientBase.ValidateDiagnosticInfos(diagnosticInfoCollection, browsePathSubsystem);

            return new List<NodeId>()
            {
                ExpandedNodeId.ToNodeId(browsePathFunctionResult[0].Targets[0].TargetId, _controller.Session.NamespaceUris),
                ExpandedNodeId.ToNodeId(browsePathFunctionResult[1].Targets[0].TargetId,_controller.Session.NamespaceUris)
            };
        }
        /// <summary>
        /// Steps run in a fixed order: connection check, node resolution, input building, the call,
        /// a null check on the outputs, then readOutputs. Every early exit goes through
        /// resultCreator, so T can be a bare KsError or a KsReturn carrying one.
        /// </summary>
        private T LockExecute<T>(string Function, Func<object[]> writeInputs, Func<IList<object>, T> readOutputs, Func<KsError, T> resultCreator)
        {
            if (_controller.Connected == false)
                return resultCreator(KsError.errOpcDisconnected);

            IList<NodeId> functionId = null;
            try
            {
                functionId = GetNodeId(Function);
            }
            catch
            {
                // A failed lookup is treated as a lost connection, so the controller's flag is
                // cleared before the error is returned.
                _controller.Connected = false;
                return resultCreator(KsError.errOpcDisconnected);
            }
            IList<object> outputArguments;
            try
            {

                // Building the inputs is inside the try, so an exception thrown by writeInputs is
                // reported as errFailed unless it is a ServiceResultException.
                object[] args = writeInputs();
                outputArguments = _controller.Session.Call(functionId[0], functionId[1], args);
            }
            catch (ServiceResultException e)
            {
                // Three specific status codes map to access denied, disconnected and timeout; any
                // other ServiceResultException becomes errOpcServiceException.
                if (e.StatusCode == 0x801F0000)
                {
                    return resultCreator(KsError.errOpcUserAccessDenied);
                }
                else if (e.StatusCode == 0x80B10000)
                {
                    return resultCreator(KsError.errOpcDisconnected);
                }
                else if (e.StatusCode == 0x800A0000)
                {
                    return resultCreator(KsError.errOpcTimeout);
                }
                return resultCreator(KsError.errOpcServiceException);
            }
            catch
            {
                return resultCreator(KsError.errFailed);
            }

            // readOutputs runs outside both try blocks, so a cast or index error while reading the
            // outputs reaches the caller as an exception, not as a KsError.
            if (outputArguments == null)
                return resultCreator(KsError.errUnexpectedData);

            return readOutputs(outputArguments);
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with SHA-256 and writes each byte as two lowercase hex digits, so
        /// the 32-byte digest always becomes a 64-character string.
        /// </summary>
        private static string ComputeSha256Hash(string rawData)
        {
            // Create a SHA256   
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(rawData));

                // Convert byte array to a string   
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }
        /// <summary>
        /// The method takes no inputs. Output 0 is a count and output 1 is an int array of role
        /// codes. Codes 0 to 4 map to Anonymous, Api, Hmi, Full and Local, and any other code is
        /// skipped, so the list can be shorter than the count. For example, codes {1, 7, 3} give
        /// [Api, Full].
        /// </summary>
        private KsReturn<IList<UserRole>> GetUserList()
        {
            return LockExecute<KsReturn<IList<UserRole>>>("GetUserList",
                () =>
                {
                    return null;
                },
                (outputArguments) =>
                {
                    IList<UserRole> users = new List<UserRole>();

                    for (int id = 0; id < (int)outputArguments[0]; ++id)
                    {
                        if (((int[])outputArguments[1])[id] == 0)
                            users.Add(UserRole.Anonymous);
                        if (((int[])outputArguments[1])[id] == 1)
                            users.Add(UserRole.Api);
                        if (((int[])outputArguments[1])[id] == 2)
                            users.Add(UserRole.Hmi);
                        if (((int[])outputArguments[1])[id] == 3)
                            users.Add(UserRole.Full);
                        if (((int[])outputArguments[1])[id] == 4)
                            users.Add(UserRole.Local);
                    }

                    return new KsReturn<IList<UserRole>>(KsError.errNoError, users);
                },
                (ksErr) =>
                {
                    return new KsReturn<IList<UserRole>>(ksErr);
                });
        }
        /// <summary>
        /// The role is sent as a lowercase name. UserRole.Local has no case here, so args[0] stays
        /// null for it. Output values are ignored, and any non-null output list counts as success.
        /// </summary>
        private KsError SetEnable(UserRole User, bool Enable)
        {
            return LockExecute<KsError>("SetUserEnable",
                () =>
                {
                    object[] args = new object[2];
                    switch (User)
                    {
                        case UserRole.Anonymous:
                            args[0] = "anonymous";
                            break;
                        case UserRole.Api:
                            args[0] = "api";
                            break;
                        case UserRole.Full:
                            args[0] = "full";
                            break;
                        case UserRole.Hmi:
                            args[0] = "hmi";
                            break;
                    }
                    args[1] = Enable;

                    return args;
                },
                (outputArguments) =>
                {
                    return KsError.errNoError;
                },
                (ksErr) =>
                {
                    return ksErr;
                });
        }
        /// <summary>
        /// A null or empty password is sent as an empty string. Any other password is sent as its
        /// SHA-256 hex digest, so the server receives the digest rather than the text.
        /// </summary>
        private KsError SetPassword(UserRole User, string Password)
        {
            return LockExecute<KsError>("SetUserPassword",
                () =>
                {
                    object[] args = new object[2];
                    switch (User)
                    {
                        case UserRole.Anonymous:
                            args[0] = "anonymous";
                            break;
                        case UserRole.Api:
                            args[0] = "api";
                            break;
                        case UserRole.Full:
                            args[0] = "full";
                            break;
                        case UserRole.Hmi:
                            args[0] = "hmi";
                            break;
                    }
                    args[1] = string.IsNullOrEmpty(Password) ? "" : ComputeSha256Hash(Password);

                    return args;
                },
                (outputArguments) =>
                {
                    return KsError.errNoError;
                },
                (ksErr) =>
                {
                    return ksErr;
                });
        }
        /// <summary>
        /// Uses the same role-name mapping as SetEnable. The returned pair holds output 0 as Key
        /// (role enabled) and output 1 as Value (password protected).
        /// </summary>
        private KsReturn<KeyValuePair<bool, bool>> GetAuthentication(UserRole User)
        {
            return LockExecute<KsReturn<KeyValuePair<bool, bool>>>("GetAuthentication",
                () =>
                {
                    object[] args = new object[1];
                    switch (User)
                    {
                        case UserRole.Anonymous:
                            args[0] = "anonymous";
                            break;
                        case UserRole.Api:
                            args[0] = "api";
                            break;
                        case UserRole.Full:
                            args[0] = "full";
                            break;
                        case UserRole.Hmi:
                            args[0] = "hmi";
                            break;
                    }
                    return args;
                },
                (outputArguments) =>
                {
                    return new KsReturn<KeyValuePair<bool, bool>>(KsError.errNoError, new KeyValuePair<bool, bool>((bool)outputArguments[0], (bool)outputArguments[1]));
                },
                (ksErr) =>
                {
                    return new KsReturn<KeyValuePair<bool, bool>>(ksErr);
                });
        }
        /// <summary>
        /// Set the use status of a specific user role at runtime
        /// </summary>
        /// <param name="User">The user role to be set</param>
        /// <param name="Enable">The enable status</param>
        public void SetUserEnable(UserRole User, bool Enable)
        {
            // Turns any non-success code from SetEnable into a KsException carrying that code.
            var error = SetEnable(User, Enable);
            if (error != KsError.errNoError)
                throw new KsException(error);
        }
        /// <summary>
        /// Set password for a specific user role at runtime
        /// </summary>
        /// <param name="User">The user role to be set</param>
        /// <param name="Password">The new password</param>
        public void SetUserPassword(UserRole User, string Password)
        {
            var error = SetPassword(User, Password);
            if (error != KsError.errNoError)
                throw new KsException(error);
        }
        /// <summary>
        /// Check the state in use of a user role
        /// </summary>
        /// <param name="User">The user role</param>
        /// <returns>True if actived, false if not actived</returns>
        public bool IsRoleEnabled(UserRole User)
        {
            // Each call makes its own server round trip; the result is the Key of the
            // authentication pair.
            KsReturn<KeyValuePair<bool, bool>> result = GetAuthentication(User);
            if (result.ErrorId != KsError.errNoError)
                throw new KsException(result.ErrorId);
            return result.Value.Key;
        }
        /// <summary>
        /// Check if use of a user role is password protected
        /// </summary>
        /// <param name="User">The user role</param>
        /// <returns>True if password protected, false if not password protected</returns>
        public bool IsRolePasswordProtected(UserRole User)
        {
            // Makes a separate GetAuthentication call from IsRoleEnabled and returns the pair's
            // Value, the password-protection flag.
            KsReturn<KeyValuePair<bool, bool>> result = GetAuthentication(User);
            if (result.ErrorId != KsError.errNoError)
                throw new KsException(result.ErrorId);
            return result.Value.Value;
        }
        /// <summary>
        /// Gets the user roles list
        /// </summary>
        /// <returns>A list of user roles</returns>
        public IList<UserRole> GetUsers()
        {
            // The returned list holds only recognised role codes, in the order the server sent
            // them.
            KsReturn<IList<UserRole>> result = GetUserList();
            if (result.ErrorId != KsError.errNoError)
                throw new KsException(result.ErrorId);
            return result.Value;
        }
    }
}
