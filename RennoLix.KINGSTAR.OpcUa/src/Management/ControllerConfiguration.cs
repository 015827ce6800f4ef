/*
 * Calls two license methods on a KINGSTAR OPC UA server and turns their output arguments into
 * license objects. Each public method hands LockExecute the method name, a builder for the input
 * arguments, a parser for the outputs and a factory that wraps an error code. LockExecute checks
 * the shared Controller's connection, resolves node ids through GetNodeId, calls the method over
 * the controller's session and maps failures to KsError values. The public methods then throw
 * KsException on any error code other than errNoError.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;
using System.Security.Principal;

namespace RennoLix.KINGSTAR.OpcUa.Management
{
    public class ControllerConfiguration
    {
        /// <summary>
        /// Supplies the OPC UA session and the Connected flag, which LockExecute clears when node
        /// lookup fails.
        /// </summary>
        private Controller _controller;

        internal ControllerConfiguration(Controller controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Resolves the Configuration folder and the named method under it from the Objects folder,
        /// because Session.Call needs both the owning object's id and the method's id.
        /// </summary>
        private IList<NodeId> GetNodeId(string function)
        {
             // create the browse path.
            BrowsePathCollection browsePaths = new BrowsePathCollection();
            
            // The path strings use namespace prefix 1; this one-entry table lets
            // RelativePath.Parse map that prefix onto the matching index in the server's
            // NamespaceUris.
            NamespaceTable namespaceUris = new NamespaceTable();
            namespaceUris.Append("http://www.kingstar.com/");
            
            // get the 'Configuration' folder node
            BrowsePath browsePath = new BrowsePath();
            browsePath.RelativePath = RelativePath.Parse("1:API/1:Management/1:Configuration", _controller.Session.TypeTree, namespaceUris, _controller.Session.NamespaceUris);
            browsePath.StartingNode = ObjectIds.ObjectsFolder;
            browsePaths.Add(browsePath);
            
            // get the function name node
            browsePath = new BrowsePath();
            browsePath.RelativePath = RelativePath.Parse("1:API/1:Management/1:Configuration/1:" + function, _controller.Session.TypeTree, namespaceUris, _controller.Session.NamespaceUris);
            browsePath.StartingNode = ObjectIds.ObjectsFolder;
            browsePaths.Add(browsePath);
 
            // translate the paths.
            BrowsePathResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // Both paths are translated in one round trip, and the Validate calls throw when the
            // result or diagnostic lists do not line up with the request.
            _controller.Session.TranslateBrowsePathsToNodeIds(null, browsePaths, out results, out diagnosticInfos);
            ClientBase.ValidateResponse(results, browsePaths);
            ClientBase.ValidateDiagnosticInfos(diagnosticInfos, browsePaths);            
          // Index 0 is the folder and index 1 is the method, matching the order the paths were
          // added; only the first target of each is used. Any exception here, including an empty
          // Targets list, reaches LockExecute's catch and is treated as a disconnection.
          return new List<NodeId>{
             ExpandedNodeId.ToNodeId(results[0].Targets[0].TargetId, _controller.Session.NamespaceUris),
             ExpandedNodeId.ToNodeId(results[1].Targets[0].TargetId, _controller.Session.NamespaceUris)
          };
        }

        /// <summary>
        /// Every failure path returns resultCreator(error) rather than throwing, so the caller gets
        /// one result type for both success and failure.
        /// </summary>
        private T LockExecute<T>(string Function, Func<object[]> writeInputs, Func<IList<object>, T> readOutputs, Func<KsError, T> resultCreator)
        {  
            if (!_controller.Connected)
            {
                return resultCreator(KsError.errOpcDisconnected);
            }
            IList<NodeId> objectIds = null;
            try
            {
                objectIds = GetNodeId(Function);
            }
            catch
            {
                // A failed lookup marks the shared controller as disconnected, so later calls
                // return errOpcDisconnected at the first check without touching the session.
                _controller.Connected = false;
                return resultCreator(KsError.errOpcDisconnected);
            }
            IList<object> outputArguments;
            try
            {
                // writeInputs runs inside the try, so an exception while building the inputs is
                // reported as errFailed.
                object[] inputArguments = writeInputs();
                outputArguments = _controller.Session.Call(objectIds[0], objectIds[1], inputArguments);
            }
            catch (ServiceResultException se)
            {
                if (se.StatusCode == StatusCodes.BadAccessDenied)
                {
                    return resultCreator(KsError.errOpcUserAccessDenied);
                }

                // This status code is handled the same as a lost connection, but unlike a failed
                // lookup it does not clear Connected.
                if (se.StatusCode == 0x80B10000u)
                {
                    return resultCreator(KsError.errOpcDisconnected);
                }
                
                if (se.StatusCode == StatusCodes.BadTimeout)
                {
                    return resultCreator(KsError.errOpcTimeout);
                }
                
                return resultCreator(KsError.errOpcServiceException);
            }
            catch
            {
                return resultCreator(KsError.errFailed);
            }
            // readOutputs runs outside both try blocks, so any cast or parse exception inside it
            // goes straight to the public caller.
            if (outputArguments == null )
            {
                return resultCreator(KsError.errUnexpectedData);
            }
            return readOutputs(outputArguments);
        }

        /// <summary>
        /// Get license information
        /// </summary>
        public RT_LICENSE_INFO[] GetLicenses()
        {
            // No input arguments are sent; output 0 is the license count and output 1 is an array
            // holding one fixed-layout byte record per license.
            var result = LockExecute("GetLicenses", () => { return null; }, (IList<object> outputArguments) =>
            {
                // The array length comes from output 0, so a count larger than the number of
                // records in output 1 throws while indexing.
                RT_LICENSE_INFO[] licInfo = new RT_LICENSE_INFO[(Int32)outputArguments[0]];

                for (int i = 0; i < licInfo.Length; i++)
                {
                    licInfo[i] = new RT_LICENSE_INFO();
                    licInfo[i].size = BitConverter.ToInt32(((Byte[][])outputArguments[1])[i], 0);
                    licInfo[i].structureVersion = BitConverter.ToInt32(((Byte[][])outputArguments[1])[i], 4);
                    // UTF-16 text occupies 2 bytes per character, so bytes 8 to 135 hold up to 64
                    // characters, and trailing NUL padding is trimmed.
                    licInfo[i].featureName = (Encoding.Unicode.GetString(((Byte[][])outputArguments[1])[i], 8, 128)).Trim('\0');
                    licInfo[i].majorVersion = BitConverter.ToUInt32(((Byte[][])outputArguments[1])[i], 136);
                    licInfo[i].status = (RT_FEATURE_LICENSE_STATUS)BitConverter.ToInt32(((Byte[][])outputArguments[1])[i], 140);
                    // Only the exact value 1 counts as installed; any other value, including other
                    // nonzero ones, gives false.
                    licInfo[i].isFeatureInstalled = ((BitConverter.ToInt32(((Byte[][])outputArguments[1])[i], 144)) == 1) ? true : false;
                    licInfo[i].expirationDate = new RT_LICENSE_EXPIRATION_DATE();
                    licInfo[i].expirationDate.expirationDateYear = BitConverter.ToUInt32(((Byte[][])outputArguments[1])[i], 148);
                    licInfo[i].expirationDate.expirationDateMonth = BitConverter.ToUInt32(((Byte[][])outputArguments[1])[i], 152);
                    licInfo[i].expirationDate.expirationDateDay = BitConverter.ToUInt32(((Byte[][])outputArguments[1])[i], 156);
                    licInfo[i].expirationDate.daysUntilExpiration = BitConverter.ToUInt32(((Byte[][])outputArguments[1])[i], 160);
                    licInfo[i].issueDate = new RT_LICENSE_ISSUE_DATE();
                    licInfo[i].issueDate.issueDateYear = BitConverter.ToUInt32(((Byte[][])outputArguments[1])[i], 164);
                    licInfo[i].issueDate.issueDateMonth = BitConverter.ToUInt32(((Byte[][])outputArguments[1])[i], 168);
                    licInfo[i].issueDate.issueDateDay = BitConverter.ToUInt32(((Byte[][])outputArguments[1])[i], 172);
                    licInfo[i].dongleSerialNumber = (Encoding.Unicode.GetString(((Byte[][])outputArguments[1])[i], 176, 132)).Trim('\0');
                    licInfo[i].options = new RtLicenseOptions();
                    licInfo[i].options.Raw = (Encoding.Unicode.GetString(((Byte[][])outputArguments[1])[i], 308, 128)).Trim('\0');
                    licInfo[i].options.RtProcessors = BitConverter.ToInt32(((Byte[][])outputArguments[1])[i], 436);
                    // The last field ends at byte 444, so each record must be at least 444 bytes
                    // long or BitConverter throws.
                    licInfo[i].options.RtCustomerId = BitConverter.ToInt32(((Byte[][])outputArguments[1])[i], 440);
                }

                return new KsReturn<RT_LICENSE_INFO[]>(KsError.errNoError, licInfo);
            }, (KsError ksErr) => { return new KsReturn<RT_LICENSE_INFO[]>(ksErr); });
            // Returns the array on errNoError and otherwise turns the error code into a
            // KsException.
            if (result.ErrorId != KsError.errNoError)
            {
                throw new KsException(result.ErrorId);
            }
            return result.Value;
        }

        /// <summary>
        /// Get license
        /// </summary>
        /// <param name="InstanceId">instance</param>
        public KsLicenseInfo GetKingstarLicenses(int InstanceId)
        {
            // The instance id is sent as the method's single input argument.
            var result = LockExecute("GetKingstarLicenses", () => {
                return new object[] { InstanceId };
            }, (IList<object> outputArguments) => {
                KsLicenseInfo licInfo = new KsLicenseInfo();
                // The nine outputs are read by position with direct casts, so a count or type
                // different from this order throws to the caller.
                licInfo.CustomerId = (int)outputArguments[0];
                licInfo.Fieldbus = (bool)outputArguments[1];
                licInfo.Cycle = (int)outputArguments[2];
                licInfo.Redundancy = (bool)outputArguments[3];
                licInfo.Hotconnect = (bool)outputArguments[4];
                licInfo.MultiInstance = (bool)outputArguments[5];
                licInfo.Motion = (int)outputArguments[6];
                licInfo.Axes = (int)outputArguments[7];
                licInfo.PLC = (bool)outputArguments[8];
                return new KsReturn<KsLicenseInfo>(KsError.errNoError, licInfo);
            }, (KsError ksErr) => { return new KsReturn<KsLicenseInfo>(ksErr); });
            // Like GetLicenses, this throws KsException for any error code other than errNoError.
            if (result.ErrorId != KsError.errNoError)
            {
                throw new KsException(result.ErrorId);
            }
            return result.Value;
        }
    }
}
