/*
 * Exposes logging, heartbeat, EtherCAT slave and IO operations as remote method calls, each made
 * through LockExecute with the same shape: a method name, GetNodeId, a lambda that builds the
 * input arguments, a lambda that turns the output arguments into the result, and a lambda that
 * wraps a KsError into the same result type. Inputs are positional object arrays, or null when a
 * method takes none. Outputs are read by position too. Bare KsError and KsReturn results take the
 * status code from element 0, while KsCommandStatus results go through ParseCommandStatus, and
 * typed ones take their payload from element 11.
 */
using Opc.Ua;

using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;


namespace RennoLix.KINGSTAR.OpcUa.Api
{
    public partial class Api : IApi, IApiInternal
    {
        /// <summary>
        /// Sends the channel list as one packed byte array rather than as structured values. Each
        /// channel takes a 20-byte record of five 4-byte slots, in order: Source, Index, _variable,
        /// Offset, DataType. For 3 channels the array is 60 bytes and the third channel starts at
        /// byte 40.
        /// </summary>
        public KsCommandStatus<int> Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration)
        {
            // Only null is rejected, before any remote call. An empty array passes and sends a
            // count of 0 with a zero-length byte array.
            if (Channels == null)
            {
                return new KsCommandStatus<int>(KsError.errNullParameter);
            }

            return LockExecute("Log",
                               GetNodeId,
                               () =>
                               {
                                   // BitConverter writes in the machine's byte order, so the
                                   // receiver must read each slot the same way. Each value written
                                   // must produce exactly 4 bytes, or it spills into the next slot
                                   // or leaves a gap.
                                   byte[] channelBytes = new byte[20 * Channels.Length];

                                   for (int i = 0; i < Channels.Length; i++)
                                   {
                                       BitConverter.GetBytes((int)Channels[i].Source).CopyTo(channelBytes, 20 * i);
                                       BitConverter.GetBytes(Channels[i].Index).CopyTo(channelBytes, 20 * i + 4);
                                       BitConverter.GetBytes(Channels[i]._variable).CopyTo(channelBytes, 20 * i + 8);
                                       BitConverter.GetBytes(Channels[i].Offset).CopyTo(channelBytes, 20 * i + 12);
                                       BitConverter.GetBytes((int)Channels[i].DataType).CopyTo(channelBytes, 20 * i + 16);
                                   }

                                   // The remote method matches arguments by position, so this
                                   // order must not change. The channel count comes first so the
                                   // receiver can split the packed bytes into 20-byte records.
                                   return new object[]
                                           {
                                               Channels.Length,
                                               channelBytes,
                                               TriggerChannel,
                                               TriggerValue,
                                               (int)TriggerType,
                                               Duration
                                           };
                               },
                               (outputArguments) =>
                               {
                                   // ParseCommandStatus fills the common status fields, and the
                                   // new log's handle or count comes from element 11. The unboxing
                                   // cast needs that element to be a boxed int exactly.
                                   return new KsCommandStatus<int>(ParseCommandStatus(outputArguments))
                                                                   { Value = (int)outputArguments[11] };
                               },
                               (ksErr) =>
                               {
                                   return new KsCommandStatus<int>(ksErr);
                               });
        }

		/// <summary>
		/// Takes no inputs, so the builder returns null, but the result is read like Log's, with
		/// the value from element 11.
		/// </summary>
		public KsCommandStatus<int> StopLog()
		{
			return LockExecute("StopLog",
							   GetNodeId,
							   () =>
							   {
								   return null;
							   },
							   (outputArguments) =>
							   {
								   return new KsCommandStatus<int>(ParseCommandStatus(outputArguments))
																   { Value = (int)outputArguments[11] };
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus<int>(ksErr);
							   });
		}

		/// <summary>
		/// Checks the index range locally before locking or calling. The remote call then returns
		/// the status code, a long, and up to eight per-channel byte arrays.
		/// </summary>
		public KsReturn<LogData> ReadLogData(int ChannelCount, int StartIndex, int EndIndex)
		{
			// Rejects negative indices and reversed ranges. StartIndex equal to EndIndex is
			// allowed.
			if (StartIndex > EndIndex || StartIndex < 0 || EndIndex < 0)
			{
				return new KsReturn<LogData>(KsError.errWrongParameter);
			}

			// Caps the span by its difference. StartIndex 0 with EndIndex 49999 passes (difference
			// 49999), but EndIndex 50000 is rejected.
			if ((EndIndex - StartIndex) > 49999)
			{
				return new KsReturn<LogData>(KsError.errWrongParameter);
			}

			// This is the only call in the file that passes a fifth argument to LockExecute, the
			// value 10000.
			return LockExecute("ReadLogData",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   ChannelCount,
											   StartIndex,
											   EndIndex
										   };
							   },
							   (outputArguments) =>
							   {
								   // A nonzero status returns at once, so the later elements are
								   // never read or cast.
								   if ((int)outputArguments[0] != 0)
								   {
									   return new KsReturn<LogData>((KsError)(int)outputArguments[0]);
								   }

								   // Element 1 must be a boxed long for this unboxing to succeed.
								   // It is the only value LogData is built from.
								   LogData log = new LogData((long)outputArguments[1]);

								   // Reads at most eight channel arrays, from elements 2 through
								   // 9, whatever ChannelCount says. A ChannelCount of 10 yields 8
								   // arrays, and zero or a negative count yields an empty Data
								   // list.
								   for (int i = 0; i < ChannelCount && i < 8; i++)
								   {
									   log.Data.Add((byte[])outputArguments[2 + i]);
								   }

								   // Reached only when element 0 was 0, so the returned error is
								   // always that zero status.
								   return new KsReturn<LogData>((KsError)(int)outputArguments[0], log);
							   },
							   (ksErr) =>
							   {
								   return new KsReturn<LogData>(ksErr);
							   },
							   10000);
		}

		#region Ethercat slaves configuration

		/// <summary>
		/// Enable and Timeout are sent as a bool and a double in that order. The result is the raw
		/// status from element 0, not a parsed command status.
		/// </summary>
		public KsError SetHeartbeat(bool Enable, double Timeout)
		{
			return LockExecute("SetHeartbeat",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   Enable,
											   Timeout
										   };
							   },
							   (outputArguments) =>
							   {
								   // Unboxes element 0 as int before converting it, so the remote
								   // status must arrive as a boxed int.
								   return (KsError)(int)outputArguments[0];
							   },
							   (ksErr) =>
							   {
								   return ksErr;
							   });
		}
		/// <summary>
		/// Takes no inputs, so the builder returns null. Only the status code is read back.
		/// </summary>
		public KsError PulseHeartbeat()
		{
			return LockExecute("PulseHeartbeat",
							   GetNodeId,
							   () =>
							   {
								   return null;
							   },
							   (outputArguments) =>
							   {
								   return (KsError)(int)outputArguments[0];
							   },
							   (ksErr) =>
							   {
								   return ksErr;
							   });
		}

		/// <summary>
		/// Returns the ParseCommandStatus result unchanged, with no extra payload taken from the
		/// outputs.
		/// </summary>
		public KsCommandStatus RestartSlave(int SlaveId)
		{
			return LockExecute("RestartSlave",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId
										   };
							   },
							   (output) =>
							   {
								   return
								   ParseCommandStatus(output);
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus(ksErr);
							   });
		}

		/// <summary>
		/// The requested state is sent as its int value, so the enum numbering must match the
		/// server's.
		/// </summary>
		public KsCommandStatus RequestSlaveState(int SlaveId,
												 EthercatState State)
		{
			return LockExecute("RequestSlaveState",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,
											   (int)State
										   };
							   },
							   (outputArguments) =>
							   {
								   return ParseCommandStatus(outputArguments);
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus(ksErr);
							   });
		}

		/// <summary>
		/// Unpacks a fixed 17-element output layout into a SlaveStatus. GetIOByIndex uses the same
		/// layout, so a change to one mapping has to be made in both.
		/// </summary>
		public KsReturn<SlaveStatus> GetSlaveById(int SlaveId)
		{
			return LockExecute("GetSlaveById",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId
										   };
							   },
							   (outputArguments) =>
							   {
								   // On a nonzero status no fields are read, so the remaining
								   // elements need not be present.
								   if ((int)outputArguments[0] != 0)
								   {
									   return new KsReturn<SlaveStatus>((KsError)(int)outputArguments[0]);
								   }

								   // Each cast must match the exact boxed type the server sends.
								   // For example, elements 8 to 10 and 16 must be ushort and
								   // elements 2 to 5 uint, or unboxing throws.
								   SlaveStatus status = new SlaveStatus();

								   status.Name = (string)outputArguments[1];
								   status.VendorId = (uint)outputArguments[2];
								   status.ProductCode = (uint)outputArguments[3];
								   status.RevisionNumber = (uint)outputArguments[4];
								   status.SerialNumber = (uint)outputArguments[5];
								   status.SlaveId = (int)outputArguments[6];
								   status.SlotId = (int)outputArguments[7];
								   status.PhysAddress = (ushort)outputArguments[8];
								   status.AliasAddress = (ushort)outputArguments[9];
								   status.ExplicitId = (ushort)outputArguments[10];
								   status.State = (EthercatState)(int)outputArguments[11];
								   status.RequestedState = (EthercatState)(int)outputArguments[12];
								   status.InputLength = (uint)outputArguments[13];
								   status.OutputLength = (uint)outputArguments[14];
								   status.CycleTime = (uint)outputArguments[15];
								   status.VariableIndexOffset = (ushort)outputArguments[16];
								   // Element 0 is known to be 0 here, so this always carries a
								   // zero status together with the filled SlaveStatus.
								   return new KsReturn<SlaveStatus>((KsError)(int)outputArguments[0], status);

							   },
							   (ksErr) =>
							   {
								   return new KsReturn<SlaveStatus>(ksErr);
							   });
		}

		/// <summary>
		/// Offset and Length are passed through without local checks. The register bytes come back
		/// as a byte array in element 11 next to the parsed command status.
		/// </summary>
		public KsCommandStatus<byte[]> ReadSlaveRegister(int SlaveId,
														 int Offset,
														 int Length)
		{
			return LockExecute("ReadSlaveRegister",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,
											   Offset,
											   Length
										   };
							   },
							   (outputArguments) =>
							   {
								   return new KsCommandStatus<byte[]>(ParseCommandStatus(outputArguments))
																	 { Value = (byte[])outputArguments[11] };
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus<byte[]>(ksErr);
							   });
		}

		/// <summary>
		/// Data is forwarded as it is, with no length or null check. The reply carries only the
		/// command status.
		/// </summary>
		public KsCommandStatus WriteSlaveRegister(int SlaveId,
												  int Offset,
												  byte[] Data)
		{
			return LockExecute("WriteSlaveRegister",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,
											   Offset,
											   Data
										   };
							   },
							   (outputArguments) =>
							   {
								   return ParseCommandStatus(outputArguments);
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus(ksErr);
							   });
		}

		/// <summary>
		/// The EEPROM value comes back in element 11 and must be a boxed uint.
		/// </summary>
		public KsCommandStatus<uint> ReadSlaveEEprom(int SlaveId,
													 int Offset)
		{
			return LockExecute("ReadSlaveEEprom",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,
											   Offset
										   };
							   },
							   (outputArguments) =>
							   {
								   return new KsCommandStatus<uint>(ParseCommandStatus(outputArguments))
																   { Value = (uint)outputArguments[11] };
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus<uint>(ksErr);
							   });
		}

		/// <summary>
		/// Data is sent as a uint, so the server receives a 32-bit unsigned value at the given
		/// Offset.
		/// </summary>
		public KsCommandStatus WriteSlaveEEprom(int SlaveId,
												int Offset,
												uint Data)
		{
			return LockExecute("WriteSlaveEEprom",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,
											   Offset,
											   Data
										   };
							   },
							   (outputArguments) =>
							   {
								   return ParseCommandStatus(outputArguments);
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus(ksErr);
							   });
		}

		/// <summary>
		/// The alias is read from element 11 as a boxed ushort, which matches the ushort Alias
		/// taken by WriteSlaveAlias.
		/// </summary>
		public KsCommandStatus<ushort> ReadSlaveAlias(int SlaveId)
		{
			return LockExecute("ReadSlaveAlias",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,                                           
										   };
							   },
							   (outputArguments) =>
							   {
								   return new KsCommandStatus<ushort>(ParseCommandStatus(outputArguments))
																	  { Value = (ushort)outputArguments[11] };
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus<ushort>(ksErr);
							   });
		}

		/// <summary>
		/// Sends the slave id and the 16-bit alias in that order and returns only the parsed
		/// command status.
		/// </summary>
		public KsCommandStatus WriteSlaveAlias(int SlaveId, ushort Alias)
		{
			return LockExecute("WriteSlaveAlias",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,
											   Alias
										   };
							   },
							   (outputArguments) =>
							   {
								   return ParseCommandStatus(outputArguments);
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus(ksErr);
							   });
		}

		/// <summary>
		/// Takes only the slave id and returns the parsed command status, with no payload.
		/// </summary>
		public KsCommandStatus ResetSlaveEsc(int SlaveId)
		{
			return LockExecute("ResetSlaveEsc",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId
										   };
							   },
							   (outputArguments) =>
							   {
								   return ParseCommandStatus(outputArguments);
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus(ksErr);
							   });
		}

		/// <summary>
		/// Same single-argument pattern as ResetSlaveEsc, differing only in the remote method name.
		/// </summary>
		public KsCommandStatus ReloadSlaveEEprom(int SlaveId)
		{
			return LockExecute("ReloadSlaveEEprom",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId
										   };
							   },
							   (outputArguments) =>
							   {
								   return ParseCommandStatus(outputArguments);
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus(ksErr);
							   });
		}

		/// <summary>
		/// File is sent as a string argument, and no local file is opened in this code.
		/// </summary>
		public KsCommandStatus ReadAllSlaveEEprom(int SlaveId,
												  string File)
		{
			return LockExecute("ReadAllSlaveEEprom",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,
											   File
										   };
							   },
							   (outputArguments) =>
							   {
								   return ParseCommandStatus(outputArguments);
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus(ksErr);
							   });
		}

		/// <summary>
		/// Mirrors ReadAllSlaveEEprom: slave id and File string are sent in the same order, and
		/// only the command status is returned.
		/// </summary>
		public KsCommandStatus WriteAllSlaveEEprom(int SlaveId,
												   string File)
		{
			return LockExecute("WriteAllSlaveEEprom",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,
											   File
										   };
							   },
							   (outputArguments) =>
							   {
								   return ParseCommandStatus(outputArguments);
							   },
							   (ksErr) =>
							   {
								   return new KsCommandStatus(ksErr);
							   });
		}

		/// <summary>
		/// Returns the bare status from element 0 rather than a command status. The two lengths are
		/// sent after the slave id, in the order input then output.
		/// </summary>
		public KsError OverrideSlavePdoConfiguration(int SlaveId,
													  int InputLength,
													  int OutputLength)
		{
			return LockExecute("OverrideSlavePdoConfiguration",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   SlaveId,
											   InputLength,
											   OutputLength
										   };
							   },
							   (outputArguments) =>
							   {
								   return (KsError)(int)outputArguments[0];
							   },
							   (ksErr) =>
							   {
								   return ksErr;
							   });
		}


		#endregion

		#region IO configuration
		/// <summary>
		/// Uses the same 17-element output layout as GetSlaveById, but the lookup is keyed by Index
		/// instead of a slave id.
		/// </summary>
		public KsReturn<SlaveStatus> GetIOByIndex(int Index)
		{
			return LockExecute("GetIOByIndex",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   Index
										   };
							   },
							   (output) =>
							   {
								   // A nonzero status returns before any field is read, the same
								   // as in GetSlaveById.
								   if ((int)output[0] != 0)
								   {
									   return new KsReturn<SlaveStatus>((KsError)(int)output[0]);
								   }

								   // The positions and boxed types here must stay in line with
								   // GetSlaveById's mapping.
								   SlaveStatus status = new SlaveStatus();

								   status.Name = (string)output[1];
								   status.VendorId = (uint)output[2];
								   status.ProductCode = (uint)output[3];
								   status.RevisionNumber = (uint)output[4];
								   status.SerialNumber = (uint)output[5];
								   status.SlaveId = (int)output[6];
								   status.SlotId = (int)output[7];
								   status.PhysAddress = (ushort)output[8];
								   status.AliasAddress = (ushort)output[9];
								   status.ExplicitId = (ushort)output[10];
								   status.State = (EthercatState)(int)output[11];
								   status.RequestedState = (EthercatState)(int)output[12];
								   status.InputLength = (uint)output[13];
								   status.OutputLength = (uint)output[14];
								   status.CycleTime = (uint)output[15];
								   status.VariableIndexOffset = (ushort)output[16];
								   // Element 0 is zero on this path, so the result pairs a success
								   // code with the filled status.
								   return new KsReturn<SlaveStatus>((KsError)(int)output[0], status);

							   },
							   (ksErr) =>
							   {
								   return new KsReturn<SlaveStatus>(ksErr);
							   });
		}

		/// <summary>
		/// Builds the result from elements 0 and 1 with no status branch, so element 1 is unboxed
		/// as int whatever the status is.
		/// </summary>
		public KsReturn<int> ReadIOAlias(int Index)
		{
			return LockExecute("ReadIOAlias",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   Index
										   };
							   },
							   (output) =>
							   {
								   return new KsReturn<int>((KsError)(int)output[0],
															(int)output[1]);
							   },
							   (ksErr) =>
							   {
								   return new KsReturn<int>(ksErr);
							   });
		}

		/// <summary>
		/// Sends Index then Alias, both as int, and returns the raw status from element 0.
		/// </summary>
		public KsError WriteIOAlias(int Index, int Alias)
		{
			return LockExecute("WriteIOAlias",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   Index,
											   Alias
										   };
							   },
							   (output) =>
							   {
								   return (KsError)(int)output[0];
							   },
							   (ksErr) =>
							   {
								   return ksErr;
							   });
		}

		/// <summary>
		/// BitOffset selects a bit within the output, and Value is sent as a bool. Only the status
		/// code comes back.
		/// </summary>
		public KsError WriteOutputBit(int Index, int BitOffset, bool Value)
		{
			return LockExecute("WriteOutputBit",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   Index,
											   BitOffset,
											   Value
										   };
							   },
							   (output) =>
							   {
								   return (KsError)(int)output[0];
							   },
							   (ksErr) =>
							   {
								   return ksErr;
							   });
		}

		/// <summary>
		/// Byte-wide counterpart of WriteOutputBit. Value is sent as a byte at ByteOffset, and the
		/// status is read from element 0.
		/// </summary>
		public KsError WriteOutputByte(int Index, int ByteOffset, byte Value)
		{
			return LockExecute("WriteOutputByte",
							   GetNodeId,
							   () =>
							   {
								   return new object[]
										   {
											   Index,
											   ByteOffset,
											   Value
										   };
							   },
							   (output) =>
							   {
								   return (KsError)(int)output[0];
							   },
							   (ksErr) =>
							   {
								   return ksErr;
							   });
		}

		#endregion
	}



}
