namespace RennoLix.KINGSTAR.API
{
  using System;
  using System.Collections.Generic;

  using System.Linq;
  using System.Text;
  using System.Threading;
  using System.IO;
  using System.Runtime.InteropServices;

  using RennoLix.RTX64.RTAPI.Threading;

  /// <summary>
  /// Subsystem public APIs.
  /// </summary>
  public partial class Subsystem : IApiSubsystem
  {
    /// <summary>
    /// PLCopen library public APIs.
    /// </summary>
    public partial class PLCopen : IPLCopen
    {
      #region Motion

      /// <summary>
      /// Brings an Axis to a controlled stop.
      /// </summary>
      /// <param name="Index">The gantry index of target controller.</param>
      /// <param name="QueueIndex">Output parameter to retrieve the queue index to identify the queue of block.</param>
      /// <param name="Execute">TRUE causes the Motion Control function block to be executed. Execution is performed while the input is TRUE. Only one rising edge on this input signal is required to execute the Motion Control function.</param>
      /// <param name="Deceleration">The maximum emergency stop.</param>
      /// <param name="Jerk">The maximum emergency jerk.</param>
      /// <param name="Done">Output parameter that indicates that this Axis has completed the "Stop" command.</param>
      /// <param name="Busy">Output parameter that indicates that this motion has been started </param>
      /// <param name="CommandAborted">Output parameter that indicates whether the "Stop" command was performed successfully. TRUE if command is successful.</param>
      /// <param name="Error">Output parameter that indicates that the "Stop" command has been handled unsuccessfully.</param>
      /// <param name="ErrorID">Output parameter that identify the encountered error.</param>
      /// <remarks>This function block aborts any motion and brings an Axis to controlled stop at configured deceleration.
      /// Another use of this function block is to enable safe goto operations for a variable position along an
      /// axis (for instance, when an operator pushes an emergency stop button). Then the "Reset" function block must
      /// be used to have this Axis return control back to the function that stopped it.</remarks>
      public void Stop(int Index, ref int QueueIndex, bool Execute, double Deceleration, double Jerk, ref bool Done, ref bool Busy, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
      {
        // Done is cleared before the lock. On an early link or mutex failure only Error and
        // ErrorID are set, and Busy, CommandAborted and QueueIndex keep whatever the caller passed
        // in.
        Done = false;

        // MemoryLock serializes callers inside this process. The named hAPIMutex below serializes
        // access to the same shared area across processes.
        lock (MemoryLock)
        {
          // Check Link Status
          if (!CheckLinkStatus())
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcWrongEnvironment;
            return;
          }

          // Mutex Wait
          if (!hAPIMutex.WaitOne(1000))
          {
            // The mutex wait is capped at 1 second. On timeout nothing has been written to shared
            // memory.
            Error = true;
            ErrorID = (ushort)MC_Error.mcLinkBusy;
            return;
          }

          try
          {
            // Each field lives at APIOffset plus a slot number times 4 bytes, the size of a uint.
            // A double takes two slots, so Deceleration fills slots 5 and 6 and Jerk starts at
            // slot 7, which is 28 bytes past APIOffset.
            byte[] uRequest = System.BitConverter.GetBytes((int)KSFunctions.eMC_Stop);
            byte[] iBuff = new byte[4];
            byte[] ullBuff = new byte[8];
            byte[] aEmptyMem = new byte[APISMemSize];

            // memory clear
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            // The whole area is zeroed first so that any slot this command does not write reads as
            // zero on the real-time side, and no output left by an earlier call survives.
            KSMSharedMem.Write(aEmptyMem, 0, APISMemSize);

            // command
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            // The request code goes in slot 0 and tells the real-time side which command and which
            // layout the rest of the area has.
            KSMSharedMem.Write(uRequest, 0, uRequest.Length);

            // Gantry Index
            KSMSharedMem.Seek(APIOffset + (2 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(Index);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Queue Index
            KSMSharedMem.Seek(APIOffset + (3 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(QueueIndex);
            // The queue slot is both input and output. The caller's value goes in here, and after
            // the acknowledge the same slot holds the queue index that is returned.
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Execute
            KSMSharedMem.Seek(APIOffset + (4 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            // A bool is sent as a 4-byte integer, 1 or 0.
            iBuff = System.BitConverter.GetBytes(Execute ? 1 : 0);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Deceleration
            KSMSharedMem.Seek(APIOffset + (5 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Deceleration);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Jerk
            KSMSharedMem.Seek(APIOffset + (7 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Jerk);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // set shared memory position to beginning of area
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

            // signal event
            hAPIAckEvt.Reset();
            hAPICmdEvt.Set();

            // wait event : 10s - kernel timeout:1s - required time to stop an axis using PLCopen api by running shared memory command
            if (!hAPIAckEvt.WaitOne(10000))
            {
              Error = true;
              // The unchecked cast keeps only the low 16 bits of the enum value.
              ErrorID = (unchecked((ushort)MC_Error.mcTimeout));
              hAPIMutex.ReleaseMutex();
              return;
            }

            // Outputs are read only after the acknowledge, once the real-time side has written
            // them. iBuff is 4 bytes again at this point because the last write into it was an
            // int.
            KSMSharedMem.Seek(APIOffset + (3 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            QueueIndex = System.BitConverter.ToInt32(iBuff, 0);

            // output done
            KSMSharedMem.Seek(APIOffset + (9 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            // A flag is true only when its slot holds exactly 1. Any other value reads as false.
            Done = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output busy
            KSMSharedMem.Seek(APIOffset + (10 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Busy = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output commandAborted
            KSMSharedMem.Seek(APIOffset + (11 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            CommandAborted = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output error
            KSMSharedMem.Seek(APIOffset + (12 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Error = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output errorID
            KSMSharedMem.Seek(APIOffset + (13 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            // The 32-bit slot is cut down to its low 16 bits.
            ErrorID = (ushort)System.BitConverter.ToInt32(iBuff, 0);

            // set shared memory position to beginning of area
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

            // The mutex is released on the normal path only after every output has been read. This
            // keeps the next caller from clearing the area while it is still being read.
            hAPIMutex.ReleaseMutex();
          }
          catch
          {
            // Any exception thrown while the shared memory is accessed is reported with the
            // mutex-wait error code, and the mutex taken above is released.
            Error = true;
            ErrorID = (ushort)MC_Error.mcLinkBusy;
            hAPIMutex.ReleaseMutex();
          }
          finally
          {
          }
        }
      }

      /// <summary>
      /// Forcing an Axis, which lost control during operation to the state "StandStill".
      /// </summary>
      /// <param name="Index">The gantry index of target controller.</param>
      /// <param name="QueueIndex">Output parameter to retrieve the queue index to identify the queue of block.</param>
      /// <param name="Deceleration">The maximum emergency stop.</param>
      /// <param name="Jerk">The maximum value for the time derivative of the acceleration.</param>
      /// <param name="BufferMode">Mode to buffer the next command.</param>
      /// <param name="Done">Output parameter that indicates that this Axis has reached the state "StandStill".</param>
      /// <param name="Busy">Output parameter that indicates that this function block has control over the Axis.</param>
      /// <param name="Active">Output parameter that indicates that the command is executed.</param>
      /// <param name="CommandAborted">Output parameter that indicates whether the “Hatl” was aborted by another Motion Control function block with a lower priority.</param>
      /// <param name="Error">Output parameter that indicates that an error occurred while trying to execute "Halt" command.</param>
      /// <param name="ErrorID">Output parameter that identify the encountered error.</param>
      /// <remarks>This function is used if an unexpected event occurred that brought an Axis temporarily out of control.</remarks>
      public void Halt(int Index, ref int QueueIndex, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
      {
        Done = false;

        lock (MemoryLock)
        {
          // Check Link Status
          if (!CheckLinkStatus())
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcWrongEnvironment;
            return;
          }

          // Mutex Wait
          if (!hAPIMutex.WaitOne(1000))
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcLinkBusy;
            return;
          }

          try
          {
            // The first int value of shared memory is API's call request define value
            byte[] uRequest = System.BitConverter.GetBytes((int)KSFunctions.eMC_Halt);
            byte[] iBuff = new byte[Marshal.SizeOf(typeof(int))];
            byte[] ullBuff = new byte[Marshal.SizeOf(typeof(UInt64))];
            // Zeroing the area also clears the slots that Halt does not use, such as slot 4, which
            // holds Execute in Stop.
            byte[] aEmptyMem = new byte[APISMemSize];

            // memory clear
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            KSMSharedMem.Write(aEmptyMem, 0, APISMemSize);

            // API request
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            KSMSharedMem.Write(uRequest, 0, uRequest.Length);

            // Gantry Index
            KSMSharedMem.Seek(APIOffset + (2 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(Index);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Queue Index
            KSMSharedMem.Seek(APIOffset + (3 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(QueueIndex);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Deceleration
            KSMSharedMem.Seek(APIOffset + (4 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            // In this layout Deceleration sits in slots 4 and 5, Jerk in slots 6 and 7, and
            // BufferMode in slot 8. The outputs therefore start at slot 9.
            ullBuff = System.BitConverter.GetBytes(Deceleration);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Jerk
            KSMSharedMem.Seek(APIOffset + (6 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Jerk);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Buffer Mode
            KSMSharedMem.Seek(APIOffset + (8 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            // The buffer mode enum is sent as its int value.
            iBuff = System.BitConverter.GetBytes((int)BufferMode);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // set shared memory position to beginning of area
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

            // signal event
            hAPIAckEvt.Reset();
            hAPICmdEvt.Set();

            // wait event : 10s - kernel timeout:1s - required time to halt an axis using PLCopen api by running shared memory command
            if (!hAPIAckEvt.WaitOne(10000))
            {
              // If the acknowledge does not arrive within 10 seconds, the outputs are not read.
              // The caller gets only Error and the timeout code.
              Error = true;
              ErrorID = (unchecked((ushort)MC_Error.mcTimeout));
              hAPIMutex.ReleaseMutex();
              return;
            }

            KSMSharedMem.Seek(APIOffset + (3 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            QueueIndex = System.BitConverter.ToInt32(iBuff, 0);

            // output done
            KSMSharedMem.Seek(APIOffset + (9 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Done = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output busy
            KSMSharedMem.Seek(APIOffset + (10 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Busy = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output active
            KSMSharedMem.Seek(APIOffset + (11 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            // Active occupies slot 11, and CommandAborted is read from slot 12.
            Active = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output commandAborted
            KSMSharedMem.Seek(APIOffset + (12 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            CommandAborted = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output error
            KSMSharedMem.Seek(APIOffset + (13 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Error = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output errorID
            KSMSharedMem.Seek(APIOffset + (14 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            ErrorID = (ushort)System.BitConverter.ToInt32(iBuff, 0);

            // set shared memory position to beginning of area
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

            hAPIMutex.ReleaseMutex();
          }
          catch
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcLinkBusy;
            hAPIMutex.ReleaseMutex();
          }
          finally
          {
          }
        }
      }

      /// <summary>
      /// Based on the selected mode it is possible to switch from velocity mode to position mode while target velocity is not zero.
      /// </summary>
      /// <param name="Index">The gantry index of target controller.</param>
      /// <param name="QueueIndex">Output parameter to retrieve the queue index to identify the queue of block.</param>
      /// <param name="ContinuousUpdate">True. Updating always follow instance of input command if have a same index and execute status.</param>
      /// <param name="Position">Absolute target position.</param>
      /// <param name="Velocity">The target speed for positioning operation.</param>
      /// <param name="Acceleration">The maximum acceleration.</param>
      /// <param name="Deceleration">The maximum deceleration.</param>
      /// <param name="Jerk">The maximum acceleration jerk.</param>
      /// <param name="Direction">Ensures a motion using a set direction.</param>
      /// <param name="BufferMode">Mode to buffer the next command.</param>
      /// <param name="Done">Output parameter that indicates that this Axis has reached the state "StandStill".</param>
      /// <param name="Busy">Output parameter that indicates that this motion is asynchronous execution.</param>
      /// <param name="Active">Output parameter that indicates that the command is executed.</param>
      /// <param name="CommandAborted">Output parameter that indicates whether the “Hatl” was aborted by another Motion Control function block with a lower priority.</param>
      /// <param name="Error">Output parameter that indicates that an error occurred while trying to execute "MoveAbsolute" command.</param>
      /// <param name="ErrorID">Output parameter that identify the encountered error.</param>
      public void MoveAbsolute(int Index, ref int QueueIndex, bool ContinuousUpdate, double Position, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_Direction Direction, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
      {
        // As with Stop, Done is reset even when the call fails before anything is sent.
        Done = false;

        lock (MemoryLock)
        {
          // Check Link Status
          if (!CheckLinkStatus())
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcWrongEnvironment;
            return;
          }

          // Mutex Wait
          if (!hAPIMutex.WaitOne(1000))
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcLinkBusy;
            return;
          }

          try
          {
            // The first int value of shared memory is API's call request define value
            byte[] uRequest = System.BitConverter.GetBytes((int)KSFunctions.eMC_MoveAbsolute);
            byte[] iBuff = new byte[Marshal.SizeOf(typeof(int))];
            byte[] ullBuff = new byte[Marshal.SizeOf(typeof(UInt64))];
            byte[] aEmptyMem = new byte[APISMemSize];

            // memory clear
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            KSMSharedMem.Write(aEmptyMem, 0, APISMemSize);

            // API request
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            KSMSharedMem.Write(uRequest, 0, uRequest.Length);

            // Gantry Index
            KSMSharedMem.Seek(APIOffset + (2 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(Index);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Queue Index
            KSMSharedMem.Seek(APIOffset + (3 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(QueueIndex);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Continuous Update
            KSMSharedMem.Seek(APIOffset + (4 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Position
            KSMSharedMem.Seek(APIOffset + (5 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            // Position is a double in slots 5 and 6. The following doubles each take two slots:
            // Velocity at 7, Acceleration at 9, Deceleration at 11 and Jerk at 13. That puts
            // Direction at slot 15, which is 60 bytes past APIOffset.
            ullBuff = System.BitConverter.GetBytes(Position);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Velocity
            KSMSharedMem.Seek(APIOffset + (7 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Velocity);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Acceleration
            KSMSharedMem.Seek(APIOffset + (9 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Acceleration);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Deceleration
            KSMSharedMem.Seek(APIOffset + (11 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Deceleration);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Jerk
            KSMSharedMem.Seek(APIOffset + (13 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Jerk);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Direction
            KSMSharedMem.Seek(APIOffset + (15 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            // The direction enum is sent as its int value in a single slot.
            iBuff = System.BitConverter.GetBytes((int)Direction);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Buffer Type
            KSMSharedMem.Seek(APIOffset + (16 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes((int)BufferMode);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // set shared memory position to beginning of area
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

            // signal event
            hAPIAckEvt.Reset();
            hAPICmdEvt.Set();

            // wait event : 10s - kernel timeout:1s - required time to move an axis to absolute position using PLCopen api by running shared memory command
            if (!hAPIAckEvt.WaitOne(10000))
            {
              Error = true;
              ErrorID = (unchecked((ushort)MC_Error.mcTimeout));
              hAPIMutex.ReleaseMutex();
              return;
            }

            KSMSharedMem.Seek(APIOffset + (3 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            QueueIndex = System.BitConverter.ToInt32(iBuff, 0);

            // output done
            KSMSharedMem.Seek(APIOffset + (17 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            // Because of the wider input block, the outputs start at slot 17 here, not slot 9 as
            // in Stop and Halt.
            KSMSharedMem.Read(iBuff, 0, 4);
            Done = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output busy
            KSMSharedMem.Seek(APIOffset + (18 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Busy = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // Active is read from slot 19, between Busy and CommandAborted.
            KSMSharedMem.Seek(APIOffset + (19 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Active = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output commandAborted
            KSMSharedMem.Seek(APIOffset + (20 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            CommandAborted = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output error
            KSMSharedMem.Seek(APIOffset + (21 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Error = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output errorID
            KSMSharedMem.Seek(APIOffset + (22 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            ErrorID = (ushort)System.BitConverter.ToInt32(iBuff, 0);

            // set shared memory position to beginning of area
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

            hAPIMutex.ReleaseMutex();
          }
          catch
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcLinkBusy;
            hAPIMutex.ReleaseMutex();
          }
          finally
          {
          }
        }
      }

      /// <summary>
      /// Realizes a relative movement based on the last command position.
      /// </summary>
      /// <param name="Index">The gantry index of target controller.</param>
      /// <param name="QueueIndex">Output parameter to retrieve the queue index to identify the queue of block.</param>
      /// <param name="ContinuousUpdate">True. Updating always follow instance of input command if have a same index and execute status.</param>
      /// <param name="Distance">Distance from current or end position of last command.</param>
      /// <param name="Velocity">The target speed for positioning operation.</param>
      /// <param name="Acceleration">The maximum acceleration.</param>
      /// <param name="Deceleration">The maximum deceleration.</param>
      /// <param name="Jerk">The maximum acceleration jerk.</param>
      /// <param name="BufferMode">Mode to buffer the next command.</param>
      /// <param name="Done">Output parameter that indicates that this Axis has reached the state "StandStill".</param>
      /// <param name="Busy">Output parameter that indicates that this motion is asynchronous execution.</param>
      /// <param name="Active">Output parameter that indicates that the command is executed.</param>
      /// <param name="CommandAborted">Output parameter that indicates whether the “MoveRelative” was aborted by another Motion Control function block with a lower priority.</param>
      /// <param name="Error">Output parameter that indicates that an error occurred while trying to execute "MoveRelative" command.</param>
      /// <param name="ErrorID">Output parameter that identify the encountered error.</param>
      public void MoveRelative(int Index, ref int QueueIndex, bool ContinuousUpdate, double Distance, double Velocity, double Acceleration, double Deceleration, double Jerk, MC_BufferMode BufferMode, ref bool Done, ref bool Busy, ref bool Active, ref bool CommandAborted, ref bool Error, ref ushort ErrorID)
      {
        Done = false;

        lock (MemoryLock)
        {
          // Check Link Status
          if (!CheckLinkStatus())
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcWrongEnvironment;
            return;
          }

          // Mutex Wait
          if (!hAPIMutex.WaitOne(1000))
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcLinkBusy;
            return;
          }

          try
          {
            // The first int value of shared memory is API's call request define value
            byte[] uRequest = System.BitConverter.GetBytes((int)KSFunctions.eMC_MoveRelative);
            byte[] iBuff = new byte[Marshal.SizeOf(typeof(int))];
            byte[] ullBuff = new byte[Marshal.SizeOf(typeof(UInt64))];
            byte[] aEmptyMem = new byte[APISMemSize];

            // memory clear
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            KSMSharedMem.Write(aEmptyMem, 0, APISMemSize);

            // API request
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);
            KSMSharedMem.Write(uRequest, 0, uRequest.Length);

            // Gantry Index
            KSMSharedMem.Seek(APIOffset + (2 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(Index);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Queue Index
            KSMSharedMem.Seek(APIOffset + (3 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(QueueIndex);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Continuous Update
            KSMSharedMem.Seek(APIOffset + (4 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            iBuff = System.BitConverter.GetBytes(ContinuousUpdate ? 1 : 0);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // Distance
            KSMSharedMem.Seek(APIOffset + (5 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            // Distance uses the same two slots as Position does in MoveAbsolute. The layout
            // matches MoveAbsolute up to Jerk.
            ullBuff = System.BitConverter.GetBytes(Distance);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Velocity
            KSMSharedMem.Seek(APIOffset + (7 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Velocity);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Acceleration
            KSMSharedMem.Seek(APIOffset + (9 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Acceleration);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Deceleration
            KSMSharedMem.Seek(APIOffset + (11 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Deceleration);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Jerk
            KSMSharedMem.Seek(APIOffset + (13 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            ullBuff = System.BitConverter.GetBytes(Jerk);
            KSMSharedMem.Write(ullBuff, 0, ullBuff.Length);

            // Buffer Type
            KSMSharedMem.Seek(APIOffset + (15 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            // MoveRelative has no Direction field, so BufferMode moves up to slot 15. Every output
            // sits one slot earlier than in MoveAbsolute.
            iBuff = System.BitConverter.GetBytes((int)BufferMode);
            KSMSharedMem.Write(iBuff, 0, iBuff.Length);

            // set shared memory position to beginning of area
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);


            // signal event
            hAPIAckEvt.Reset();
            hAPICmdEvt.Set();

            // wait event : 10s - kernel timeout:1s - required time to move an axis to relative position using PLCopen api by running shared memory command
            if (!hAPIAckEvt.WaitOne(10000))
            {
              Error = true;
              ErrorID = (unchecked((ushort)MC_Error.mcTimeout));
              hAPIMutex.ReleaseMutex();
              return;
            }

            KSMSharedMem.Seek(APIOffset + (3 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            QueueIndex = System.BitConverter.ToInt32(iBuff, 0);

            // output done
            KSMSharedMem.Seek(APIOffset + (16 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            // Done starts at slot 16 here. These offsets must match the MoveRelative layout on the
            // real-time side, not the MoveAbsolute one.
            KSMSharedMem.Read(iBuff, 0, 4);
            Done = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output busy
            KSMSharedMem.Seek(APIOffset + (17 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Busy = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output active
            KSMSharedMem.Seek(APIOffset + (18 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Active = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output commandAborted
            KSMSharedMem.Seek(APIOffset + (19 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            CommandAborted = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output error
            KSMSharedMem.Seek(APIOffset + (20 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            Error = (System.BitConverter.ToInt32(iBuff, 0) == 1 ? true : false);

            // output errorID
            KSMSharedMem.Seek(APIOffset + (21 * Marshal.SizeOf(typeof(uint))), SeekOrigin.Begin);
            KSMSharedMem.Read(iBuff, 0, 4);
            ErrorID = (ushort)System.BitConverter.ToInt32(iBuff, 0);

            // set shared memory position to beginning of area
            KSMSharedMem.Seek(APIOffset, SeekOrigin.Begin);

            // The mutex is released only after the last output is read, for the same reason as in
            // Stop.
            hAPIMutex.ReleaseMutex();
          }
          catch
          {
            Error = true;
            ErrorID = (ushort)MC_Error.mcLinkBusy;
            hAPIMutex.ReleaseMutex();
          }
          finally
          {
          }
        }
      }

      #endregion
    }
  }
}
