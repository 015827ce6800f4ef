using System;

namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// KING_STAR API Command status for direct command, ie set target value
	/// </summary>
	public class KsCommandStatus
	{
		/// <summary>
		/// Gets the asynchronous execution command handle for the current Status
		/// </summary>
		public UInt64 Handle { get; internal set; }
		/// <summary>
		///	Gets the length of the value that was retrieved by the command.
		/// </summary>
		public int  ValueLength { get; internal set; }
		/// <summary>
		/// Gets the InSync latch status
		/// </summary>
		public int  InSyncLatch { get; internal set; }
		/// <summary>
		/// Gets the boolean value indicating whether the current status corresponds to a 
		/// completed command.
		/// </summary>
		public bool	 Done { get; internal set; }
		/// <summary>
		/// Gets the boolean value indicating the status of the InSync flag
		/// </summary>
		public bool InSync { get; internal set; }
		/// <summary>
		/// Gets the boolean value indicating the status of the InVelocity flag
		/// </summary>
		public bool InVelocity { get; internal set; }
		/// <summary>
		/// Get the boolean value indicating whether the current status corresponds to
		/// command that has not yet been completed.
		/// </summary>
		public bool Busy { get; internal set; }
		/// <summary>
		///	Gets the boolean value returning whether the command is currently executing.
		/// </summary>
		public bool Active { get; internal set; }
		/// <summary>
		///	Gets the boolan value indicating whether the command was stopped by the user.
		/// </summary>
		public bool CommandAborted { get; internal set; }
		/// <summary>
		/// Gets the boolean value indicating whether the command completed with an error.
		/// </summary>
		public bool Error { get; internal set; }
		/// <summary>
		///	Gets the value indicating the error encountered by the command or the current status.
		/// </summary>
		public KsError ErrorId { get; internal set; }

		////////////////////////////////////////////////////////////////////////////////
		internal KsCommandStatus(System.IO.Stream Memory, int Offset)
		{
			// Parses a status record from the stream at Offset: handle at +0, ValueLength at +16,
			// then one 4-byte int per flag from +20 to +48; bytes 8..15 are skipped. Each field
			// seeks before reading, so the stream position on return is Offset + 52.
			byte[] buffer = new byte[8];
			Memory.Seek(Offset, System.IO.SeekOrigin.Begin);
			// Read's return count is not checked, so a short stream leaves stale bytes from the
			// previous read in the buffer.
			Memory.Read(buffer, 0, 8);
			this.Handle = BitConverter.ToUInt64(buffer, 0);
			Memory.Seek(Offset + 16, System.IO.SeekOrigin.Begin);
			Memory.Read(buffer, 0, 4);
			ValueLength = BitConverter.ToInt32(buffer, 0);
			Memory.Seek(Offset + 20, System.IO.SeekOrigin.Begin);
			Memory.Read(buffer, 0, 4);
			// A flag is true only when the stored int is exactly 1; any other nonzero value reads
			// as false.
			Done = (BitConverter.ToInt32(buffer, 0) == 1);
			Memory.Seek(Offset + 24, System.IO.SeekOrigin.Begin);
			Memory.Read(buffer, 0, 4);
			// The same int feeds both InSyncLatch (raw value) and InSync (== 1), so a latch value
			// of 2 gives InSync false.
			InSyncLatch = BitConverter.ToInt32(buffer, 0);
			InSync = (BitConverter.ToInt32(buffer, 0) == 1);
			Memory.Seek(Offset + 28, System.IO.SeekOrigin.Begin);
			Memory.Read(buffer, 0, 4);
			InVelocity = (BitConverter.ToInt32(buffer, 0) == 1);
			Memory.Seek(Offset + 32, System.IO.SeekOrigin.Begin);
			Memory.Read(buffer, 0, 4);
			Busy = (BitConverter.ToInt32(buffer, 0) == 1);
			Memory.Seek(Offset + 36, System.IO.SeekOrigin.Begin);
			Memory.Read(buffer, 0, 4);
			Active = (BitConverter.ToInt32(buffer, 0) == 1);
			Memory.Seek(Offset + 40, System.IO.SeekOrigin.Begin);
			Memory.Read(buffer, 0, 4);
			CommandAborted = (BitConverter.ToInt32(buffer, 0) == 1);
			Memory.Seek(Offset + 44, System.IO.SeekOrigin.Begin);
			Memory.Read(buffer, 0, 4);
			Error = (BitConverter.ToInt32(buffer, 0) == 1);
			Memory.Seek(Offset + 48, System.IO.SeekOrigin.Begin);
			Memory.Read(buffer, 0, 4);
			ErrorId = (KsError)(BitConverter.ToInt32(buffer, 0));
		}

		/// <summary>
		/// Same layout as the stream constructor; Data must hold at least 52 bytes or BitConverter
		/// throws.
		/// </summary>
		internal KsCommandStatus(byte[] Data)
		{
			Handle = BitConverter.ToUInt64(Data, 0);
			ValueLength = BitConverter.ToInt32(Data, 16);
			Done = (BitConverter.ToInt32(Data, 20) == 1);
			InSyncLatch = BitConverter.ToInt32(Data, 24);
			InSync = (InSyncLatch == 1);
			InVelocity = (BitConverter.ToInt32(Data, 28) == 1);
			Busy = (BitConverter.ToInt32(Data, 32) == 1);
			Active = (BitConverter.ToInt32(Data, 36) == 1);
			CommandAborted = (BitConverter.ToInt32(Data, 40) == 1);
			Error = (BitConverter.ToInt32(Data, 44) == 1);
			ErrorId = (KsError)(BitConverter.ToInt32(Data, 48));
		}

		/// <summary>
		/// errNoError yields Done; any other code yields Error, with Handle 0 in both cases.
		/// </summary>
		internal KsCommandStatus(KsError error)
		{
			SetError(error);
		}

		/// <summary>
		/// Resets the status to a failed state and returns this for chaining; unlike SetError it
		/// keeps Handle and clears CommandAborted.
		/// </summary>
		internal KsCommandStatus Failed(KsError error)
		{
			ValueLength		= 0;
			Done			= false;
			InSync 			= false;
			InVelocity 		= false;
			InSyncLatch		= 0;
			Busy			= false;
			Active			= false;
			CommandAborted	= false;
			Error			= true;
			ErrorId			= error;

			return this;
		}

		/// <summary>
		/// Status for a command just issued: Busy until a later status reports completion.
		/// </summary>
		internal KsCommandStatus(UInt64 handle)
		{
			Handle			= handle;
			ValueLength		= 0;
			Done			= false;
			InSync 			= false;
			InSyncLatch		= 0;
			InVelocity 		= false;
			Busy			= true;
			Active			= false;
			CommandAborted	= false;
			Error			= false;
			ErrorId			= KsError.errNoError;
		}

		/// <summary>
		/// Neutral status: no handle, no flags set, errNoError, and Done false.
		/// </summary>
		internal KsCommandStatus()
		{
			Handle 			= 0;
			ValueLength		= 0;
			Done			= false;
			InSync 			= false;
			InSyncLatch		= 0;
			InVelocity 		= false;
			Busy			= false;
			Active			= false;
			CommandAborted	= false;
			Error			= false;
			ErrorId			= KsError.errNoError;
		}

		public KsCommandStatus(UInt64 handle,
			int valueLength,
			int inSyncLatch,
			bool done,
			bool inSync,
			bool inVelocity,
			bool busy,
			bool active,
			bool commandAborted,
			bool error,
			KsError errorId)
		{
			Handle			= handle;
			ValueLength		= valueLength;
			InSyncLatch		= inSyncLatch;
			Done			= done;
			InSync 			= inSync;
			InVelocity 		= inVelocity;
			Busy			= busy;
			Active			= active;
			CommandAborted	= commandAborted;
			Error			= error;
			ErrorId			= errorId;
		}

		/// <summary>
		/// Handle is always zeroed. CommandAborted is left as it was, so it keeps any earlier
		/// value.
		/// </summary>
		internal void SetError(KsError error)
		{
			Handle			= 0;
			ValueLength		= 0;
			Done			= false;
			InSync 			= false;
			InSyncLatch		= 0;
			InVelocity 		= false;
			Busy			= false;
			Active			= false;
			Error			= false;

			// Done and Error are exclusive here: errNoError marks success and any other code marks
			// failure.
			if (error == KsError.errNoError)
			{
				Done		= true;
			}
			else
			{
				Error		= true;
			}

			ErrorId			= error;
		}
	}

	/// <summary>
	/// KING_STAR API Status for a direct command along with the response
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class KsCommandStatus<T> : KsCommandStatus
	{
		/// <summary>
		/// Gets the type value of the response of a command
		/// </summary>
		public T Value { get; internal set; }

		////////////////////////////////////////////////////////////////////////////////
		internal KsCommandStatus(System.IO.Stream Memory, int Offset)
			: base(Memory, Offset)
		{
		}

		internal KsCommandStatus(byte[] Data)
			: base(Data)
		{
		}

		internal KsCommandStatus(KsError error)
			: base(error)
		{
		}

		/// <summary>
		/// Copies every base field; Value keeps default(T) until it is set separately.
		/// </summary>
		internal KsCommandStatus(KsCommandStatus status)
		{
			this.Handle = status.Handle;
			this.ValueLength = status.ValueLength;
			this.Done = status.Done;
			this.InSync = status.InSync;
			this.InSyncLatch = status.InSyncLatch;
			this.InVelocity = status.InVelocity;
			this.Busy = status.Busy;
			this.Active = status.Active;
			this.CommandAborted = status.CommandAborted;
			this.Error = status.Error;
			this.ErrorId = status.ErrorId;
		}

		public KsCommandStatus(UInt64 handle,
			int valueLength,
			int inSyncLatch,
			bool done,
			bool inSync,
			bool inVelocity,
			bool busy,
			bool active,
			bool commandAborted,
			bool error,
			KsError errorId,
			T value)
		{
			Handle			= handle;
			ValueLength		= valueLength;
			InSyncLatch		= inSyncLatch;
			Done			= done;
			InSync 			= inSync;
			InVelocity 		= inVelocity;
			Busy			= busy;
			Active			= active;
			CommandAborted	= commandAborted;
			Error			= error;
			ErrorId			= errorId;
			Value			= value;
		}
	}
}
