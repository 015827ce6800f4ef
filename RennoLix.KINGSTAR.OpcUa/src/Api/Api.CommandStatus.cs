/*
 * Queries and aborts commands on the server through OPC UA method calls made by LockExecute, which
 * uses the method names "GetCommandStatus", "AbortCommand" and "GetCommandsStatus". Each call
 * sends the caller's status fields as input arguments. The typed variants then copy the parsed
 * reply back onto the caller's own status object and decode the raw value bytes from output
 * argument 11 with a converter chosen per overload. The batch query instead packs each status into
 * a fixed 36-byte record and rebuilds new status objects from the records that come back.
 */
using System;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using Opc.Ua;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Api : IApi, IApiInternal
    {
        /// <summary>
        /// Shared by the typed GetCommandStatus overloads. createStatus builds the result for a
        /// failure code, and getValue turns the raw reply bytes into T. On success the same Status
        /// object is updated in place and returned.
        /// </summary>
        private KsCommandStatus<T> GetCommandStatusInternal<T>(KsCommandStatus<T> Status, Func<KsError, KsCommandStatus<T>> createStatus, Func<byte[], T> getValue)
        {
            if (Status == null)
                return createStatus(KsError.errNullParameter);

            // A status that is no longer busy is returned as it is, with no server call, so
            // polling a finished command costs nothing.
            if (!Status.Busy)
                return Status;

            try
            {
                // Filled inside the output handler below. It stays null when the reply carries
                // fewer than 12 output arguments.
                byte[] rawdata = null;
                // The eleven input arguments are the status fields in this fixed order.
                // ParseCommandStatus builds the field values from the reply, and the last lambda
                // turns a KsError from LockExecute into a typed failure result.
                KsCommandStatus responseStatus = LockExecute<KsCommandStatus>("GetCommandStatus", GetNodeId, ()=>new object[] { Status.Handle, Status.ValueLength, Status.InSyncLatch, Status.Done, Status.InSync, Status.InVelocity, Status.Busy, Status.Active, Status.CommandAborted,
                            Status.Error, Status.ErrorId }, (outputArguments) =>
                            {
                                // Index 11 holds the raw value bytes and is read only when that
                                // argument is present.
                                if (outputArguments.Count >= 12)
                                    rawdata = (byte[])outputArguments[11];
                                return ParseCommandStatus(outputArguments);
                            }, (ksErr) => createStatus(ksErr));

                // Fields are copied onto the caller's object instead of returning responseStatus,
                // so the typed wrapper and its existing Value survive the call.
                Status.Handle = responseStatus.Handle;

                Status.ValueLength = responseStatus.ValueLength;
                Status.InSyncLatch = responseStatus.InSyncLatch;
                Status.Done = responseStatus.Done;
                Status.InSync = responseStatus.InSync;
                Status.InVelocity = responseStatus.InVelocity;
                Status.Busy = responseStatus.Busy;
                Status.Active = responseStatus.Active;
                Status.CommandAborted = responseStatus.CommandAborted;
                Status.Error = responseStatus.Error;
                Status.ErrorId = responseStatus.ErrorId;

                // A value is decoded only when the handle is not 6, the command is Done, the top
                // eight bits of the handle are nonzero and ValueLength is positive. For example,
                // handle 0x0100000000000005 with Done and ValueLength 4 decodes, while handle 5
                // does not.
                if (Status.Handle != 6 && Status.Done && ((Status.Handle >> 56) != 0) && Status.ValueLength > 0)
                    Status.Value = getValue(rawdata);

                return Status;

            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by getValue on a byte array that is too
                // short, is written to the console and becomes errFailed.
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return createStatus(KsError.errFailed);
            }

        }

        /// <summary>
        /// Untyped variant: it does no value decoding and returns what LockExecute yields instead
        /// of updating Status.
        /// </summary>
        public KsCommandStatus GetCommandStatus(KsCommandStatus Status)
        {
            if (!Status.Busy)
                return Status;

            return LockExecute("GetCommandStatus", GetNodeId, ()=>new object[] { Status.Handle, Status.ValueLength, Status.InSyncLatch, Status.Done, Status.InSync, Status.InVelocity, Status.Busy, Status.Active, Status.CommandAborted,
                                        Status.Error, Status.ErrorId }, (outputArguments) =>
                                        {
                               return ParseCommandStatus(outputArguments);
                           }, (ksErr) => new KsCommandStatus(ksErr));



        }

        /// <summary>
        /// Each typed overload passes Status.Failed as the failure builder and a decoder that reads
        /// the value from offset 0 of the raw bytes. For byte, that is simply the first byte.
        /// </summary>
        public KsCommandStatus<byte> GetCommandStatus(KsCommandStatus<byte> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<byte>, e => e[0]);
        }

        public KsCommandStatus<ushort> GetCommandStatus(KsCommandStatus<ushort> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<ushort>, e => BitConverter.ToUInt16(e, 0));
        }

        public KsCommandStatus<short> GetCommandStatus(KsCommandStatus<short> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<short>, e => BitConverter.ToInt16(e, 0));
        }

        public KsCommandStatus<uint> GetCommandStatus(KsCommandStatus<uint> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<uint>, e => BitConverter.ToUInt32(e, 0));
        }

        public KsCommandStatus<int> GetCommandStatus(KsCommandStatus<int> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<int>, e => BitConverter.ToInt32(e, 0));
        }

        public KsCommandStatus<ulong> GetCommandStatus(KsCommandStatus<ulong> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<ulong>, e => BitConverter.ToUInt64(e, 0));
        }

        public KsCommandStatus<long> GetCommandStatus(KsCommandStatus<long> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<long>, e => BitConverter.ToInt64(e, 0));
        }

        public KsCommandStatus<double> GetCommandStatus(KsCommandStatus<double> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<double>, e => BitConverter.ToDouble(e, 0));
        }

        /// <summary>
        /// The raw byte array is passed through as the value unchanged.
        /// </summary>
        public KsCommandStatus<byte[]> GetCommandStatus(KsCommandStatus<byte[]> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<byte[]>, e => e);
        }

        public KsCommandStatus<ushort[]> GetCommandStatus(KsCommandStatus<ushort[]> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<ushort[]>, e => 
            {
                // The array is sized by ValueLength/2, so every 16-bit word of the returned bytes
                // is kept. For example, ValueLength 6 gives 3 elements.
                ushort[] values = new ushort[Status.ValueLength / 2];
                for (int i = 0; i < (Status.ValueLength / 2); i++)
                {
                    // Element i comes from byte offset 2*i. An odd ValueLength drops the last
                    // byte, so 7 gives 3 elements.
                    values[i] = BitConverter.ToUInt16(e, 2 * i);
                }
                return values;
            });
        }

        /// <summary>
        /// The SDO description types are built from the whole raw byte array by their own
        /// constructors.
        /// </summary>
        public KsCommandStatus<SdoObjectDescription> GetCommandStatus(KsCommandStatus<SdoObjectDescription> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<SdoObjectDescription>, e => new SdoObjectDescription(e));
        }

        public KsCommandStatus<SdoEntryDescription> GetCommandStatus(KsCommandStatus<SdoEntryDescription> Status)
        {
            return GetCommandStatusInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<SdoEntryDescription>, e => new SdoEntryDescription(e));
        }

        /// <summary>
        /// Builds a 36-byte record, since 4 + 8*4 = 36. The layout is: handle in 8 bytes at 0,
        /// ValueLength at 8, InSyncLatch at 12, the seven flags as 0 or 1 bytes at 16 to 22, byte
        /// 23 left zero, ErrorId as an int at 24, and value bytes from 28.
        /// </summary>
        private byte[] SerializeKsCommandStatus(KsCommandStatus<byte[]> status)
        {
            byte[] data = new byte[4 + 8 * 4];
            BitConverter.GetBytes(status.Handle).CopyTo(data, 0);
            BitConverter.GetBytes(status.ValueLength).CopyTo(data, 8);
            BitConverter.GetBytes(status.InSyncLatch).CopyTo(data, 12);
            data[16] = (byte)(status.Done ? 1 : 0);
            data[17] = (byte)(status.InSync ? 1 : 0);
            data[18] = (byte)(status.InVelocity ? 1 : 0);
            data[19] = (byte)(status.Busy ? 1 : 0);
            data[20] = (byte)(status.Active ? 1 : 0);
            data[21] = (byte)(status.CommandAborted ? 1 : 0);
            data[22] = (byte)(status.Error ? 1 : 0);
            BitConverter.GetBytes((int)status.ErrorId).CopyTo(data, 24);
            // A null or empty value leaves bytes 28 to 35 zero. That slot holds at most 8 value
            // bytes.
            if ((status.Value != null) && (status.Value.Length > 0))
                status.Value.CopyTo(data, 28);
            return data;
        }
        /// <summary>
        /// Reverses SerializeKsCommandStatus. A flag is true only when its byte is exactly 1, and
        /// Value is always a new 8-byte array filled from bytes 28 to 35, so data must be at least
        /// 36 bytes long.
        /// </summary>
        private KsCommandStatus<byte[]> DeserializeKsCommandStatus(byte[] data)
        {
            KsCommandStatus<byte[]> status = new KsCommandStatus<byte[]>(
                BitConverter.ToUInt64(data, 0),
                BitConverter.ToInt32(data, 8),
                BitConverter.ToInt32(data, 12),
                data[16] == 1,
                data[17] == 1,
                data[18] == 1,
                data[19] == 1,
                data[20] == 1,
                data[21] == 1,
                data[22] == 1,
                (KsError)BitConverter.ToInt32(data, 24),
                new byte[8]);
            Array.Copy(data, 28, status.Value, 0, 8);

            return status;
        }

        /// <summary>
        /// Queries many commands in one server call and returns new status objects; the input
        /// statuses are not changed.
        /// </summary>
        public KsReturn<KsCommandStatus<byte[]>[]> GetCommandsStatus(KsCommandStatus<byte[]>[] Statuses)
        {
            if (Statuses == null)
                return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errNullParameter);

            // An empty array comes back as a success with code 0, without calling the server.
            if (Statuses.Length == 0)
                return new KsReturn<KsCommandStatus<byte[]>[]>(0, Statuses);

            for (int i = 0; i < Statuses.Length; i++)
            {
                // A value longer than 8 bytes would not fit the record's value slot, so the whole
                // batch is rejected unless that entry's handle is 7.
                if (Statuses[i].ValueLength > 8 && Statuses[i].Handle != 7)
                    return new KsReturn<KsCommandStatus<byte[]>[]>(KsError.errWrongParameter);
            }

            // Input arguments: the count, then a jagged array holding one 36-byte record per
            // status, in input order.
            return LockExecute("GetCommandsStatus", GetNodeId, () => {
                object[] objects = new object[2];
                objects[0] = Statuses.Length;
                objects[1] = new byte[Statuses.Length][];
                for (int i = 0; i < Statuses.Length; i++)
                {
                    ((byte[][])objects[1])[i] = SerializeKsCommandStatus(Statuses[i]);
                }
                return objects;
            }, (outputArguments) =>
            {
                // Output 0 is the error code. A nonzero code is returned as a KsError with no
                // statuses.
                if ((int)outputArguments[0] != 0)
                {
                    return new KsReturn<KsCommandStatus<byte[]>[]>((KsError)(int)outputArguments[0]);
                }
                // The result is sized by output 1 and filled from the records in output 2, indexed
                // by the input positions.
                KsCommandStatus<byte[]>[] newStatuses = new KsCommandStatus<byte[]>[(int)outputArguments[1]];
                for (int i = 0; i < Statuses.Length; i++)
                {
                    newStatuses[i] = DeserializeKsCommandStatus(((byte[][])outputArguments[2])[i]);
                }
                return new KsReturn<KsCommandStatus<byte[]>[]>((KsError)(int)outputArguments[0], newStatuses);
            }, (ksErr) => new KsReturn<KsCommandStatus<byte[]>[]>(ksErr));

        }

        /// <summary>
        /// Works like GetCommandStatusInternal but calls "AbortCommand". A status that is not busy
        /// is not sent; it gets SetError(errWrongParameter) and is returned.
        /// </summary>
        private KsCommandStatus<T> AbortCommandInternal<T>(KsCommandStatus<T> Status, Func<KsError, KsCommandStatus<T>> createStatus, Func<byte[], T> getValue)
        {
            if (Status == null)
                return createStatus(KsError.errNullParameter);

            if (!Status.Busy)
            {
                Status.SetError(KsError.errWrongParameter);
                return Status;
            }

            try
            {
                byte[] rawdata = null;
                KsCommandStatus responseStatus = LockExecute<KsCommandStatus>("AbortCommand", GetNodeId, () => new object[] { Status.Handle, Status.ValueLength, Status.InSyncLatch, Status.Done, Status.InSync, Status.InVelocity, Status.Busy, Status.Active, Status.CommandAborted,
                            Status.Error, Status.ErrorId }, (outputArguments) =>
                            {
                                if (outputArguments.Count >= 12)
                                    rawdata = (byte[])outputArguments[11];
                                return ParseCommandStatus(outputArguments);
                            }, (ksErr) => createStatus(ksErr));

                Status.Handle = responseStatus.Handle;

                Status.ValueLength = responseStatus.ValueLength;
                Status.InSyncLatch = responseStatus.InSyncLatch;
                Status.Done = responseStatus.Done;
                Status.InSync = responseStatus.InSync;
                Status.InVelocity = responseStatus.InVelocity;
                Status.Busy = responseStatus.Busy;
                Status.Active = responseStatus.Active;
                Status.CommandAborted = responseStatus.CommandAborted;
                Status.Error = responseStatus.Error;
                Status.ErrorId = responseStatus.ErrorId;

                // For handle 6, ValueLength itself becomes the value, but only for byte[] and int
                // statuses, and ValueLength is then set to 4. For example, a byte[] status with
                // ValueLength 12 gets the 4 bytes of 12 as its Value. Any other type leaves Value
                // untouched.
                if (Status.Handle == 6)
                {
                    if ((Status.GetType()) == (typeof(KsCommandStatus<byte[]>)))
                    {
                        Status.Value = (T)  Convert.ChangeType(BitConverter.GetBytes(Status.ValueLength),typeof(T));
                        Status.ValueLength = 4;
                    }
                    else if ((Status.GetType()) == (typeof(KsCommandStatus<int>)))
                    {
                        Status.Value = (T)Convert.ChangeType(Status.ValueLength, typeof(T));
                        Status.ValueLength = 4;
                    }

                }
                else if (Status.Done && ((Status.Handle >> 56) != 0) && (Status.ValueLength > 0))
                    Status.Value = getValue(rawdata);

                return Status;

            }
            catch
            {
                // Any exception becomes errFailed, and nothing is written to the console.
                return createStatus(KsError.errFailed);
            }
        }

        /// <summary>
        /// Untyped abort: a status that is not busy is returned unchanged, with no error set.
        /// </summary>
        public KsCommandStatus AbortCommand(KsCommandStatus Status)
        {
            if (!Status.Busy)
                return Status;

            return LockExecute("AbortCommand", GetNodeId, () => new object[] { Status.Handle, Status.ValueLength, Status.InSyncLatch, Status.Done, Status.InSync, Status.InVelocity, Status.Busy, Status.Active, Status.CommandAborted,
                                        Status.Error, Status.ErrorId }, (outputArguments) =>
                                        {
                                            
                                            return ParseCommandStatus(outputArguments);
                                        }, (ksErr) => new KsCommandStatus(ksErr));

        }

        /// <summary>
        /// The typed abort overloads exist here only for byte, ushort and short, each using the
        /// same first-bytes decoders as the query overloads.
        /// </summary>
        public KsCommandStatus<byte> AbortCommand(KsCommandStatus<byte> Status)
        {
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<byte>, e => e[0]);
        }

        public KsCommandStatus<ushort> AbortCommand(KsCommandStatus<ushort> Status)
        {
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<ushort>, e => BitConverter.ToUInt16(e, 0));
        }

        public KsCommandStatus<short> AbortCommand(KsCommandStatus<short> Status)
        {
            return AbortCommandInternal(Status, (e) => Status.Failed(e) as KsCommandStatus<short>, e => BitConverter.ToInt16(e, 0));
        }

    }
}
