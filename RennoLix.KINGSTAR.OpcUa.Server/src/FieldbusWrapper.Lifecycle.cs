/*
 * Exposes the fieldbus lifecycle and status calls of a session's Api client as OPC UA method
 * handlers. Each handler first checks the caller with KingstarSessionManager.HasApiAccess. It then
 * fetches the client bound to the session through GetClientBySession, and only then forwards the
 * call. The Api result code or command status goes into the output arguments, while the returned
 * ServiceResult is Good whenever both checks pass. Destroy and Unlink run under the server's
 * CreationLock and then drop the session's client from ClientManager, so later calls on that
 * session fail with BadNoDataAvailable. GetStatus and GetStatusEx flatten status and diagnostics
 * into byte arrays at fixed offsets for the client to decode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Opc.Ua;
using RennoLix.KINGSTAR.Local.Api;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
   internal partial class FieldbusWrapper
   {
      /// <summary>
      /// Destroys the session's client and reports the KsError as an int in outputArguments[0]. The
      /// session keeps its client after a failed destroy, and loses it only after a successful
      /// destroy once the instance reports stopped.
      /// </summary>
      public ServiceResult Destroy(
         ISystemContext context,
         MethodState method,
         IList<object> inputArguments,
         IList<object> outputArguments)
      {
         // Access is checked before the session lookup, so a caller without API access gets
         // BadUserAccessDenied even when the session has no client.
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         // A null client means no client is registered for this session, which the handlers report
         // as "Create not called" with BadNoDataAvailable.
         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         KsError ret;

         // Destroy runs while holding CreationLock, so it cannot interleave with any other code
         // that takes the same lock on the server.
         lock (_server.CreationLock)
         {
            ret = client.Destroy();
            outputArguments[0] = (int)ret;
         }

         // Only a successful destroy waits for shutdown and unregisters the session; on any other
         // code the client stays mapped to the session.
         if (ret == KsError.errNoError)
         {
            // Polls every 100 ms until StatusManager clears the started flag for this client's
            // instance. The loop has no timeout, so the method call returns only after the flag
            // clears.
            while (_server.StatusManager.KsStarted[client.instance])
            {
               Thread.Sleep(100);
            }

            // The session is removed after the wait, so a new client for the same session cannot
            // be looked up while the old instance is still marked started.
            _server.ClientManager.RemoveApiSession(context.SessionId);
         }

         // Good is returned even when Destroy failed; the caller must read the error code from
         // outputArguments[0].
         return ServiceResult.Good;
      }

      /// <summary>
      /// Detaches the session's client and returns the KsError as an int in outputArguments[0].
      /// </summary>
      public ServiceResult Unlink(
         ISystemContext context,
         MethodState method,
         IList<object> inputArguments,
         IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         KsError ret;
         // Uses the same CreationLock as Destroy, so unlinking and destroying are serialized with
         // each other.
         lock (_server.CreationLock)
         {
            ret = client.Unlink();
         }
         // Unlike Destroy, the session is removed whatever Unlink returned, and without waiting
         // for the started flag to clear.
         _server.ClientManager.RemoveApiSession(context.SessionId);

         outputArguments[0] = (int)ret;

         return ServiceResult.Good;
      }

      /// <summary>
      /// Starts the session's client. The resulting KsCommandStatus is written to the outputs from
      /// index 0 by WriteCommandStatus.
      /// </summary>
      public ServiceResult Start(
          ISystemContext context,
          MethodState method,
          IList<object> inputArguments,
          IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         KsCommandStatus commandStatus = client.Start();
         WriteCommandStatus(commandStatus, outputArguments, 0);

         return ServiceResult.Good;
      }

      /// <summary>
      /// Starts the client from a configuration given as the first input argument. The command
      /// status goes out through WriteCommandStatus like Start.
      /// </summary>
      public ServiceResult StartFromConfiguration(
          ISystemContext context,
          MethodState method,
          IList<object> inputArguments,
          IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         // A direct cast, so a non-string first argument throws InvalidCastException, while a null
         // argument is passed on as null.
         KsCommandStatus commandStatus = client.StartFromConfiguration((string)inputArguments[0]);
         WriteCommandStatus(commandStatus, outputArguments, 0);

         return ServiceResult.Good;
      }

      /// <summary>
      /// Stops the session's client. The command status is written from output index 0.
      /// </summary>
      public ServiceResult Stop(
          ISystemContext context,
          MethodState method,
          IList<object> inputArguments,
          IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         KsCommandStatus commandStatus = client.Stop();
         WriteCommandStatus(commandStatus, outputArguments, 0);

         return ServiceResult.Good;
      }

      /// <summary>
      /// Restarts the session's client. The command status is written from output index 0.
      /// </summary>
      public ServiceResult Restart(
          ISystemContext context,
          MethodState method,
          IList<object> inputArguments,
          IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         KsCommandStatus commandStatus = client.Restart();
         WriteCommandStatus(commandStatus, outputArguments, 0);

         return ServiceResult.Good;
      }

      /// <summary>
      /// Requests an EtherCAT state for the session's client from the int in the first input
      /// argument.
      /// </summary>
      public ServiceResult RequestState(
          ISystemContext context,
          MethodState method,
          IList<object> inputArguments,
          IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         // The argument is unboxed as int before the enum cast, so a boxed value of any other
         // numeric type throws InvalidCastException. Any int is accepted, including values that
         // match no named EthercatState.
         KsCommandStatus commandStatus = client.RequestState((EthercatState)(int)inputArguments[0]);
         WriteCommandStatus(commandStatus, outputArguments, 0);

         return ServiceResult.Good;
      }

      /// <summary>
      /// Reads status and diagnostics and returns three outputs: the GetStatus return value, a
      /// 3100-byte status block and a diagnostics block sized by slave count. The blocks are filled
      /// whatever code GetStatus returned.
      /// </summary>
      public ServiceResult GetStatus(
          ISystemContext context,
          MethodState method,
          IList<object> inputArguments,
          IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         SubsystemStatus status = new SubsystemStatus();
         SubsystemDiagnostics diag = new SubsystemDiagnostics();

         // The return value is stored as is in output 0. The status and diag objects passed in are
         // filled by the call and then serialized below.
         outputArguments[0] = client.GetStatus(status, diag);
         // Fixed size: a 20-byte header of five ints, then three regions of 256 four-byte entries
         // each at offsets 20, 1044 and 2068. These end at 3092, and the last 8 bytes stay zero.
         outputArguments[1] = new byte[3100];

         // BitConverter writes in the machine's byte order, so the decoder must assume the same
         // endianness as the server.
         BitConverter.GetBytes((int)status.State).CopyTo((byte[])outputArguments[1], 0);
         BitConverter.GetBytes((int)status.RequestedState).CopyTo((byte[])outputArguments[1], 4);
         BitConverter.GetBytes(status.SlaveCount).CopyTo((byte[])outputArguments[1], 8);
         BitConverter.GetBytes(status.IOCount).CopyTo((byte[])outputArguments[1], 12);
         BitConverter.GetBytes(status.AxesCount).CopyTo((byte[])outputArguments[1], 16);

         if (status.SlaveCount > 0)
         {
            // Only SlaveCount entries are written, at 20 + 4*i; for example slave 5 lands at 40.
            // Unused slots up to offset 1044 stay zero.
            for (int i = 0; i < status.SlaveCount; i++)
            {
               BitConverter.GetBytes((int)status.SlaveStates[i]).CopyTo((byte[])outputArguments[1], 20 + 4 * i);
            }
         }

         if ( status.IOCount > 0 )
         {
            // All 256 IO entries are copied whenever IOCount is non-zero, not only the first
            // IOCount. With IOCount zero the region stays all zeros.
            for ( int i = 0; i < 256; i++)
            {
               BitConverter.GetBytes((int)status.IOStates[i]).CopyTo((byte[])outputArguments[1], 1044 + 4 * i);
            }
         }

         if (status.AxesCount > 0)
         {
            // As for IO, all 256 axis entries are copied at 2068 + 4*i whenever AxesCount is
            // non-zero.
            for (int i = 0; i < 256; i++)
            {
               BitConverter.GetBytes((int)status.AxesStates[i]).CopyTo((byte[])outputArguments[1], 2068 + 4 * i);
            }
         }

         // The diagnostics block is a 24-byte header plus one 202-byte record per slave; for
         // example 3 slaves give 24 + 606 = 630 bytes. A null or empty slave array yields just the
         // header.
         if (diag.Slaves != null && diag.Slaves.Length > 0)
         {
            outputArguments[2] = new byte[24 + 202 * diag.Slaves.Length];
         }
         else
         {
            outputArguments[2] = new byte[24];
         }

         // The header holds six ints at offsets 0 to 20, each cast to int before conversion, so
         // every one takes exactly 4 bytes.
         BitConverter.GetBytes((int)diag.VendorId).CopyTo((byte[])outputArguments[2], 0);
         BitConverter.GetBytes((int)diag.ProductCode).CopyTo((byte[])outputArguments[2], 4);
         BitConverter.GetBytes((int)diag.RevisionNo).CopyTo((byte[])outputArguments[2], 8);
         BitConverter.GetBytes((int)diag.SerialNo).CopyTo((byte[])outputArguments[2], 12);
         BitConverter.GetBytes((int)diag.CyclicPacketLost).CopyTo((byte[])outputArguments[2], 16);
         BitConverter.GetBytes((int)diag.AcyclicPacketLost).CopyTo((byte[])outputArguments[2], 20);

         if (diag.Slaves != null && diag.Slaves.Length > 0)
         {
            // Record i starts at 24 + 202*i, so slave 2 starts at 428. Each field sits at a fixed
            // offset inside its record.
            for (int i = 0; i < diag.Slaves.Length; i++)
            {
               // FixedAddress occupies record bytes 0 and 1; the Type string starts at byte 2.
               BitConverter.GetBytes(diag.Slaves[i].FixedAddress).CopyTo((byte[])outputArguments[2], 24 + 202 * i);
               // Type is written as UTF-16 into the 64 bytes from offset 2 to 66, room for 32 code
               // units. No terminator is added, so shorter strings are followed by the array's
               // zero bytes.
               System.Text.Encoding.Unicode.GetBytes(diag.Slaves[i].Type).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 2);
               // Name gets the same 64-byte UTF-16 slot, from offset 66 to 130.
               System.Text.Encoding.Unicode.GetBytes(diag.Slaves[i].Name).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 66);
               BitConverter.GetBytes(diag.Slaves[i].DeviceType).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 130);
               BitConverter.GetBytes(diag.Slaves[i].VendorId).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 134);
               BitConverter.GetBytes(diag.Slaves[i].ProductCode).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 138);
               BitConverter.GetBytes(diag.Slaves[i].RevisionNo).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 142);
               BitConverter.GetBytes(diag.Slaves[i].SerialNo).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 146);
               BitConverter.GetBytes(diag.Slaves[i].MailboxIn).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 150);
               BitConverter.GetBytes(diag.Slaves[i].MailboxOut).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 152);
               ((byte[])outputArguments[2])[24 + 202 * i + 154] = diag.Slaves[i].LinkStatus;
               ((byte[])outputArguments[2])[24 + 202 * i + 155] = diag.Slaves[i].LinkPreset;
               ((byte[])outputArguments[2])[24 + 202 * i + 156] = diag.Slaves[i].Flags;
               // Single bytes at offsets 154 to 156 precede this field, and offset 157 is never
               // written and stays zero.
               BitConverter.GetBytes(diag.Slaves[i].StationAddress).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 158);
               BitConverter.GetBytes(diag.Slaves[i].DlStatus).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 160);
               BitConverter.GetBytes(diag.Slaves[i].AlStatus).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 162);
               BitConverter.GetBytes(diag.Slaves[i].AlControl).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 164);
               BitConverter.GetBytes(diag.Slaves[i].AlStatusCode).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 166);
               ((byte[])outputArguments[2])[24 + 202 * i + 168] = diag.Slaves[i].LinkConnStatus;
               ((byte[])outputArguments[2])[24 + 202 * i + 169] = diag.Slaves[i].LinkConnControl;
               // Four port address values take two bytes each, at offsets 170 to 177. The
               // four-element FrameCrc, PhyCrc and LostLink arrays follow as single bytes at 178
               // to 189.
               BitConverter.GetBytes(diag.Slaves[i].PortAddress[0]).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 170);
               BitConverter.GetBytes(diag.Slaves[i].PortAddress[1]).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 172);
               BitConverter.GetBytes(diag.Slaves[i].PortAddress[2]).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 174);
               BitConverter.GetBytes(diag.Slaves[i].PortAddress[3]).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 176);
               ((byte[])outputArguments[2])[24 + 202 * i + 178] = diag.Slaves[i].FrameCrc[0];
               ((byte[])outputArguments[2])[24 + 202 * i + 179] = diag.Slaves[i].FrameCrc[1];
               ((byte[])outputArguments[2])[24 + 202 * i + 180] = diag.Slaves[i].FrameCrc[2];
               ((byte[])outputArguments[2])[24 + 202 * i + 181] = diag.Slaves[i].FrameCrc[3];
               ((byte[])outputArguments[2])[24 + 202 * i + 182] = diag.Slaves[i].PhyCrc[0];
               ((byte[])outputArguments[2])[24 + 202 * i + 183] = diag.Slaves[i].PhyCrc[1];
               ((byte[])outputArguments[2])[24 + 202 * i + 184] = diag.Slaves[i].PhyCrc[2];
               ((byte[])outputArguments[2])[24 + 202 * i + 185] = diag.Slaves[i].PhyCrc[3];
               ((byte[])outputArguments[2])[24 + 202 * i + 186] = diag.Slaves[i].LostLink[0];
               ((byte[])outputArguments[2])[24 + 202 * i + 187] = diag.Slaves[i].LostLink[1];
               ((byte[])outputArguments[2])[24 + 202 * i + 188] = diag.Slaves[i].LostLink[2];
               ((byte[])outputArguments[2])[24 + 202 * i + 189] = diag.Slaves[i].LostLink[3];
               // The last three fields take four bytes each at offsets 190, 194 and 198, ending
               // exactly at 202, the record size.
               BitConverter.GetBytes(diag.Slaves[i].CyclicWc).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 190);
               BitConverter.GetBytes(diag.Slaves[i].NotPresent).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 194);
               BitConverter.GetBytes(diag.Slaves[i].AbnormalState).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 198);
            }
         }

         return ServiceResult.Good;
      }

      /// <summary>
      /// Extended status read. It returns the GetStatusEx result in output 0 and, only on success,
      /// a 14628-byte status block in output 1 and a diagnostics block in output 2 laid out as in
      /// GetStatus.
      /// </summary>
      public ServiceResult GetStatusEx(
          ISystemContext context,
          MethodState method,
          IList<object> inputArguments,
          IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         SubsystemStatusEx status = new SubsystemStatusEx();
         SubsystemDiagnostics diag = new SubsystemDiagnostics();

         outputArguments[0] = client.GetStatusEx(status, diag);

         // On any error the method returns Good at once, with only output 0 set and outputs 1 and
         // 2 left unset.
         if ((KsError)outputArguments[0] != KsError.errNoError)
         {
            return ServiceResult.Good;
         }

         // Layout: 36-byte header, then 4-byte state regions for slaves (36), IO (1060), axes
         // (2084) and groups (3108). Then 256 one-byte cam flags at 4132, and five 2048-byte
         // regions of 8-byte stamps at 4388, 6436, 8484, 10532 and 12580, ending at 14628.
         outputArguments[1] = new byte[14628];

         BitConverter.GetBytes((int)status.State).CopyTo((byte[])outputArguments[1], 0);
         BitConverter.GetBytes((int)status.RequestedState).CopyTo((byte[])outputArguments[1], 4);
         BitConverter.GetBytes(status.SlaveCount).CopyTo((byte[])outputArguments[1], 8);
         BitConverter.GetBytes(status.IOCount).CopyTo((byte[])outputArguments[1], 12);
         BitConverter.GetBytes(status.AxesCount).CopyTo((byte[])outputArguments[1], 16);
         BitConverter.GetBytes(status.GroupCount).CopyTo((byte[])outputArguments[1], 20);
         BitConverter.GetBytes(status.CamCount).CopyTo((byte[])outputArguments[1], 24);
         // The subsystem stamp takes 8 bytes, from offset 28 to 36, which is why the slave states
         // start at 36 here instead of 20 as in GetStatus.
         BitConverter.GetBytes(status.SubsystemConfigurationStamp).CopyTo((byte[])outputArguments[1], 28);

         if (status.SlaveCount > 0)
         {
            for (int i = 0; i < status.SlaveCount; i++)
            {
               // Each slave writes a state at 36 + 4*i and a stamp at 4388 + 8*i; slave 3 gives
               // offsets 48 and 4412.
               BitConverter.GetBytes((int)status.SlaveStates[i]).CopyTo((byte[])outputArguments[1], 36 + 4 * i);
               BitConverter.GetBytes(status.SlaveConfigurationStamps[i]).CopyTo((byte[])outputArguments[1], 4388 + 8 * i);
            }
         }

         if (status.IOCount > 0)
         {
            // As in GetStatus, all 256 IO entries, and here their stamps too, are copied whenever
            // IOCount is non-zero.
            for (int i = 0; i < 256; i++)
            {
               BitConverter.GetBytes((int)status.IOStates[i]).CopyTo((byte[])outputArguments[1], 1060 + 4 * i);
               BitConverter.GetBytes(status.IOConfigurationStamps[i]).CopyTo((byte[])outputArguments[1], 6436 + 8 * i);
            }
         }

         if (status.AxesCount > 0)
         {
            for (int i = 0; i < 256; i++)
            {
               BitConverter.GetBytes((int)status.AxesStates[i]).CopyTo((byte[])outputArguments[1], 2084 + 4 * i);
               BitConverter.GetBytes(status.AxesConfigurationStamps[i]).CopyTo((byte[])outputArguments[1], 8484 + 8 * i);
            }
         }

         if (status.GroupCount > 0)
         {
            for (int i = 0; i < status.GroupCount; i++)
            {
               // Groups, like slaves, write only GroupCount entries, with states at 3108 + 4*i and
               // stamps at 10532 + 8*i.
               BitConverter.GetBytes((int)status.GroupStates[i]).CopyTo((byte[])outputArguments[1], 3108 + 4 * i);
               BitConverter.GetBytes(status.GroupConfigurationStamps[i]).CopyTo((byte[])outputArguments[1], 10532 + 8 * i);
            }
         }

         if (status.CamCount > 0)
         {
            // Each cam state is a bool stored as one byte, 1 or 0, at 4132 + i, and each cam stamp
            // sits at 12580 + 8*i.
            for (int i = 0; i < status.CamCount; i++)
            {
               ((byte[])outputArguments[1])[4132 + i] = (byte)(status.CamStates[i] ? 1 : 0);
               BitConverter.GetBytes(status.CamConfigurationStamps[i]).CopyTo((byte[])outputArguments[1], 12580 + 8 * i);
            }
         }

         // Built exactly as in GetStatus: a 24-byte header plus 202 bytes per slave, with the same
         // field offsets in each record.
         if (diag.Slaves != null && diag.Slaves.Length > 0)
         {
            outputArguments[2] = new byte[24 + 202 * diag.Slaves.Length];
         }
         else
         {
            outputArguments[2] = new byte[24];
         }

         BitConverter.GetBytes((int)diag.VendorId).CopyTo((byte[])outputArguments[2], 0);
         BitConverter.GetBytes((int)diag.ProductCode).CopyTo((byte[])outputArguments[2], 4);
         BitConverter.GetBytes((int)diag.RevisionNo).CopyTo((byte[])outputArguments[2], 8);
         BitConverter.GetBytes((int)diag.SerialNo).CopyTo((byte[])outputArguments[2], 12);
         BitConverter.GetBytes((int)diag.CyclicPacketLost).CopyTo((byte[])outputArguments[2], 16);
         BitConverter.GetBytes((int)diag.AcyclicPacketLost).CopyTo((byte[])outputArguments[2], 20);

         if (diag.Slaves != null && diag.Slaves.Length > 0)
         {
            for (int i = 0; i < diag.Slaves.Length; i++)
            {
               // Record i starts at 24 + 202*i. Type and Name are UTF-16 in 64-byte slots at
               // offsets 2 and 66, and the other fields keep the offsets used in GetStatus.
               BitConverter.GetBytes(diag.Slaves[i].FixedAddress).CopyTo((byte[])outputArguments[2], 24 + 202 * i);
               System.Text.Encoding.Unicode.GetBytes(diag.Slaves[i].Type).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 2);
               System.Text.Encoding.Unicode.GetBytes(diag.Slaves[i].Name).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 66);
               BitConverter.GetBytes(diag.Slaves[i].DeviceType).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 130);
               BitConverter.GetBytes(diag.Slaves[i].VendorId).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 134);
               BitConverter.GetBytes(diag.Slaves[i].ProductCode).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 138);
               BitConverter.GetBytes(diag.Slaves[i].RevisionNo).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 142);
               BitConverter.GetBytes(diag.Slaves[i].SerialNo).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 146);
               BitConverter.GetBytes(diag.Slaves[i].MailboxIn).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 150);
               BitConverter.GetBytes(diag.Slaves[i].MailboxOut).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 152);
               ((byte[])outputArguments[2])[24 + 202 * i + 154] = diag.Slaves[i].LinkStatus;
               ((byte[])outputArguments[2])[24 + 202 * i + 155] = diag.Slaves[i].LinkPreset;
               ((byte[])outputArguments[2])[24 + 202 * i + 156] = diag.Slaves[i].Flags;
               BitConverter.GetBytes(diag.Slaves[i].StationAddress).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 158);
               BitConverter.GetBytes(diag.Slaves[i].DlStatus).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 160);
               BitConverter.GetBytes(diag.Slaves[i].AlStatus).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 162);
               BitConverter.GetBytes(diag.Slaves[i].AlControl).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 164);
               BitConverter.GetBytes(diag.Slaves[i].AlStatusCode).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 166);
               ((byte[])outputArguments[2])[24 + 202 * i + 168] = diag.Slaves[i].LinkConnStatus;
               ((byte[])outputArguments[2])[24 + 202 * i + 169] = diag.Slaves[i].LinkConnControl;
               BitConverter.GetBytes(diag.Slaves[i].PortAddress[0]).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 170);
               BitConverter.GetBytes(diag.Slaves[i].PortAddress[1]).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 172);
               BitConverter.GetBytes(diag.Slaves[i].PortAddress[2]).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 174);
               BitConverter.GetBytes(diag.Slaves[i].PortAddress[3]).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 176);
               ((byte[])outputArguments[2])[24 + 202 * i + 178] = diag.Slaves[i].FrameCrc[0];
               ((byte[])outputArguments[2])[24 + 202 * i + 179] = diag.Slaves[i].FrameCrc[1];
               ((byte[])outputArguments[2])[24 + 202 * i + 180] = diag.Slaves[i].FrameCrc[2];
               ((byte[])outputArguments[2])[24 + 202 * i + 181] = diag.Slaves[i].FrameCrc[3];
               ((byte[])outputArguments[2])[24 + 202 * i + 182] = diag.Slaves[i].PhyCrc[0];
               ((byte[])outputArguments[2])[24 + 202 * i + 183] = diag.Slaves[i].PhyCrc[1];
               ((byte[])outputArguments[2])[24 + 202 * i + 184] = diag.Slaves[i].PhyCrc[2];
               ((byte[])outputArguments[2])[24 + 202 * i + 185] = diag.Slaves[i].PhyCrc[3];
               ((byte[])outputArguments[2])[24 + 202 * i + 186] = diag.Slaves[i].LostLink[0];
               ((byte[])outputArguments[2])[24 + 202 * i + 187] = diag.Slaves[i].LostLink[1];
               ((byte[])outputArguments[2])[24 + 202 * i + 188] = diag.Slaves[i].LostLink[2];
               ((byte[])outputArguments[2])[24 + 202 * i + 189] = diag.Slaves[i].LostLink[3];
               BitConverter.GetBytes(diag.Slaves[i].CyclicWc).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 190);
               BitConverter.GetBytes(diag.Slaves[i].NotPresent).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 194);
               BitConverter.GetBytes(diag.Slaves[i].AbnormalState).CopyTo((byte[])outputArguments[2], 24 + 202 * i + 198);
            }
         }

         return ServiceResult.Good;
      }

      /// <summary>
      /// Registering a callback is not offered over this interface. After the usual access and
      /// session checks, the call always ends with BadUserAccessDenied and leaves the outputs
      /// unset.
      /// </summary>
      public ServiceResult RegisterCallback(
          ISystemContext context,
          MethodState method,
          IList<object> inputArguments,
          IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         // Reached only when the caller has access and the session has a client, so callers
         // without either still get the specific error first.
         return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Not available in this interface"));
      }

      /// <summary>
      /// Behaves like RegisterCallback: after the access and session checks it always reports the
      /// call as not available.
      /// </summary>
      public ServiceResult RegisterCallbackEx(
          ISystemContext context,
          MethodState method,
          IList<object> inputArguments,
          IList<object> outputArguments)
      {
         if (!KingstarSessionManager.HasApiAccess(context.UserIdentity))
            return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Bad User : Access Denied"));

         Api client = GetClientBySession(context.SessionId, false);
         if (client == null)
            return new ServiceResult(StatusCodes.BadNoDataAvailable, new LocalizedText("Create not called"));

         // Uses the same status code and text as RegisterCallback, so a caller cannot tell the two
         // refusals apart from the result.
         return new ServiceResult(StatusCodes.BadUserAccessDenied, new LocalizedText("Not available in this interface"));
      }
   }
}
