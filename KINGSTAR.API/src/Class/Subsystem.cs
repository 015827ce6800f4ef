/*
 * Builds the local subsystem over a newly created Api. The constructor creates the driver
 * instance, reads the customer id from the rtx64 license, opens two named shared-memory regions
 * and then finishes through the base FinalizeCreator. CheckMailbox drains a five-slot ring of
 * mailbox messages from one region and hands each decoded message, with its slave index, to
 * MbCallback. LoadConfiguration fills the base settings, axes and I/O modules from a project file,
 * and Log starts a driver log whose samples are read through the other region.
 */
using System;
using System.IO;
using System.Linq;
using RennoLix.KINGSTAR.API;
using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.RTX64.Config;
using RennoLix.RTX64.RTAPI;
using RennoLix.RTX64.RTAPI.IO;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
	public class Subsystem : BaseSubsystem
	{
		private RTSharedMemory LogMemory;
		private RTSharedMemory MailboxMemory;
		/// <summary>
		/// Without a configuration file, this chains to the main constructor with null.
		/// </summary>
		public Subsystem(int idealProcessor = 0, int instance = 0, int updateInterval = 50) : this(null, idealProcessor, instance, updateInterval)
		{
		}
		public Subsystem(string configurationFile, int idealProcessor = 0, int instance = 0, int updateInterval = 50) : base(configurationFile, idealProcessor, instance, updateInterval)
		{
			this.aPI = new Api();
			this.motion = new Motion(this.aPI as Api);
			// Create must succeed before anything else uses the driver. On failure the constructor
			// throws before any shared memory is opened.
			KsError ksError = this.aPI.Create(instance, idealProcessor);
			if (ksError != KsError.errNoError)
			{
				throw new KsException("Create", ksError, null);
			}
			// Each license whose feature is rtx64 and whose status is valid or activating
			// overwrites CustomerId, so the last such entry wins. If none matches, CustomerId is
			// not set here.
			foreach (Product.RT_LICENSE_INFO license in new Product().GetLicenses())
			{
				bool flag2 = license.featureName.ToLower() == "rtx64";
				if (flag2)
				{
					bool flag3 = license.status == Product.RT_FEATURE_LICENSE_STATUS.RT_FEATURE_VALID || license.status == Product.RT_FEATURE_LICENSE_STATUS.RT_FEATURE_ACTIVATING;
					if (flag3)
					{
						this.CustomerId = license.options.RtCustomerId;
					}
				}
			}
			// Records whether the subsystem is already running at the time this object is built.
			this._initialized = this.aPI.SubsystemIsRunning().Value;
			string suffix = "";
			// Instance 0 uses the bare names, while instance 2, for example, opens KSLogSpace_2
			// and KsMbMemory_2, so each instance gets its own regions.
			if (instance > 0)
			{
				suffix = "_" + instance.ToString();
			}
			// One eight-byte slot for every cycle and channel pair, plus one extra eight-byte
			// slot.
			this.LogMemory = new RTSharedMemory((LogCommand.MaxCycles * LogCommand.MaxChannels + 1) * 8, "KSLogSpace" + suffix);
			// 10348 bytes is an 8-byte header plus five slots of 2068 bytes each (8 + 5 × 2068).
			this.MailboxMemory = new RTSharedMemory(10348, "KsMbMemory" + suffix);
			// Cleared only after both regions exist, just before FinalizeCreator runs.
			this._initializing = false;
			base.FinalizeCreator(configurationFile);
		}
		internal override bool IsConnected()
		{
			return true;
		}
		/// <summary>
		/// Unlinks the driver and closes the log region when the object is collected; each is
		/// checked for null because a constructor that threw can leave them unset.
		/// </summary>
		~Subsystem()
		{
			if (this.aPI != null)
			{
				this.aPI.Unlink();
			}
			if (this.LogMemory != null)
			{
				this.LogMemory.Close();
			}
		}
		protected override void CheckMailbox()
		{
			// Locking the region serialises concurrent drains, so two callers cannot advance
			// MailboxReadIndex over the same slot.
			lock (this.MailboxMemory)
			{
				byte[] buffer = new byte[4];
				this.MailboxMemory.Seek(0L, SeekOrigin.Begin);
				this.MailboxMemory.Read(buffer, 0, 4);
				// The first four bytes hold the writer's index. The loop advances the read index,
				// wrapping after 4, until it equals that index: read index 3 with write index 1
				// reads slots 4, 0 and 1. A write index outside 0..4 stops the draining.
				int writeIndex = BitConverter.ToInt32(buffer, 0);
				while (writeIndex != this.MailboxReadIndex && writeIndex >= 0 && writeIndex < 5)
				{
					this.MailboxReadIndex++;
					if (this.MailboxReadIndex >= 5)
					{
						this.MailboxReadIndex = 0;
					}
					// Slot n starts at 8 + 2068 × n and holds the slave index, then the message
					// type, then the payload from slot offset +8.
					this.MailboxMemory.Seek(8 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
					this.MailboxMemory.Read(buffer, 0, 4);
					int slaveIndex = BitConverter.ToInt32(buffer, 0);
					this.MailboxMemory.Seek(12 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
					this.MailboxMemory.Read(buffer, 0, 4);
					int messageType = BitConverter.ToInt32(buffer, 0);
					// Type 0 builds a CoeEmergencyMessage from a ushort at +16, a byte at +18 and
					// five bytes from +19. A type outside 0..3 is consumed without any callback.
					if (messageType == 0)
					{
						this.MailboxMemory.Seek(16 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(buffer, 0, 4);
						ushort errorCode = BitConverter.ToUInt16(buffer, 0);
						byte msgErrorReg = buffer[2];
						byte[] errorData = new byte[5];
						this.MailboxMemory.Seek(19 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(errorData, 0, 5);
						this.MbCallback(slaveIndex, new CoeEmergencyMessage(errorCode, msgErrorReg, errorData));
					}
					// Type 1: an operator byte at +16, a ushort at +18 and a ushort at +20.
					if (messageType == 1)
					{
						this.MailboxMemory.Seek(16 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(buffer, 0, 4);
						byte @operator = buffer[0];
						ushort reserved = BitConverter.ToUInt16(buffer, 2);
						this.MailboxMemory.Seek(20 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(buffer, 0, 4);
						ushort index = BitConverter.ToUInt16(buffer, 0);
						this.MbCallback(slaveIndex, new SoeNotificationMessage(@operator, reserved, index));
					}
					// Type 2: state and move bytes at +16 and +17, a ushort at +18, a length at
					// +20, and that many bytes from +24.
					if (messageType == 2)
					{
						this.MailboxMemory.Seek(16 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(buffer, 0, 4);
						byte state = buffer[0];
						byte move = buffer[1];
						ushort reserved = BitConverter.ToUInt16(buffer, 2);
						this.MailboxMemory.Seek(20 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(buffer, 0, 4);
						int infoLength = BitConverter.ToInt32(buffer, 0);
						// A length outside 0..2052 skips the message; the read index has already
						// advanced, so the slot still counts as consumed.
						if (infoLength < 0 || infoLength > 2068 - 16)
						{
							continue;
						}
						byte[] infoData = new byte[infoLength];
						this.MailboxMemory.Seek(24 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(infoData, 0, infoLength);
						this.MbCallback(slaveIndex, new SoeSlaveInfoMessage(state, move, reserved, infoData));
					}
					if (messageType == 3)
					{
						this.MailboxMemory.Seek(16 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(buffer, 0, 4);
						uint vendorId = BitConverter.ToUInt32(buffer, 0);
						// The vendor type follows the vendor id at +12, so the data length is at
						// +16 and the data starts at +20.
						this.MailboxMemory.Seek(20 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(buffer, 0, 4);
						ushort vendorType = BitConverter.ToUInt16(buffer, 0);
						this.MailboxMemory.Seek(24 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(buffer, 0, 4);
						int voeLength = BitConverter.ToInt32(buffer, 0);
						// The length is bounded by 2068 - 20 before any buffer is allocated, and
						// an out-of-range length is skipped in the same way.
						if (voeLength < 0 || voeLength > 2068 - 20)
						{
							continue;
						}
						byte[] voeData = new byte[voeLength];
						this.MailboxMemory.Seek(28 + 2068 * this.MailboxReadIndex, SeekOrigin.Begin);
						this.MailboxMemory.Read(voeData, 0, voeLength);
						this.MbCallback(slaveIndex, new VoeMessage(vendorId, vendorType, voeData));
					}
				}
			}
		}
		/// <summary>
		/// Does nothing when the file is missing, leaving every setting and ConfigurationFile as
		/// they were.
		/// </summary>
		protected override void LoadConfiguration(string configurationFile)
		{
			if (File.Exists(configurationFile))
			{
				SubsystemData subsystemData = SubsystemDataLoader.Load(configurationFile);
				this.Cycle = subsystemData.Cycle;
				this.AutoRepair = subsystemData.AutoRepair;
				this.AutoRestart = subsystemData.AutoRestart;
				this.Dc = subsystemData.Dc;
				this.DcMasterShift = subsystemData.DcMasterShift;
				this.DcCheck = subsystemData.DcCheck;
				this.HotConnect = subsystemData.HotConnect;
				this.Redundancy = subsystemData.Redundancy;
				this.Access = subsystemData.Access;
				this.SynchronizedControlMode = subsystemData.SynchronizedControlMode;
				this.AxisInput = subsystemData.AxisInput;
				this.AxisOutput = subsystemData.AxisOutput;
				this.SecondEncoder = subsystemData.SecondEncoder;
				this.ServerLog = subsystemData.ServerLog;
				this.ActualVelocity = subsystemData.ActualVelocity;
				this.ActualTorque = subsystemData.ActualTorque;
				this.ActualCurrent = subsystemData.ActualCurrent;
				this.FollowingError = subsystemData.FollowingError;
				this.TorqueOffset = subsystemData.TorqueOffset;
				this.TouchProbe = subsystemData.TouchProbe;
				// Rebuilds the axis list with exactly RequestedAxisCount entries. An index with no
				// matching AxisData gets a default AxisConfiguration, and SingleOrDefault throws
				// if two entries share an index.
				this.ConfiguredAxes.Clear();
				for (int i = 0; i < subsystemData.RequestedAxisCount; i++)
				{
					AxisConfiguration axisConfiguration = new AxisConfiguration();
					AxisData axisData = subsystemData.Axes.SingleOrDefault((AxisData e) => e.Index == i);
					if (axisData != null)
					{
						axisConfiguration.Resolution = (int)axisData.Resolution;
						axisConfiguration.VendorId = axisData.VendorId;
						axisConfiguration.ProductCode = axisData.ProductCode;
						axisConfiguration.RevisionNumber = axisData.RevisionNumber;
					}
					this.ConfiguredAxes.Add(axisConfiguration);
				}
				this.ConfiguredIoModules.Clear();
				// Same scheme for the I/O modules, matched by Index from GalvoDor.
				for (int j = 0; j < subsystemData.RequestedIoCount; j++)
				{
					IoConfiguration ioConfiguration = new IoConfiguration();
					IoModuleData ioModuleData = subsystemData.GalvoDor.SingleOrDefault((IoModuleData e) => e.Index == j);
					if (ioModuleData != null)
					{
						ioConfiguration.InputLength = ioModuleData.InputLength;
						ioConfiguration.OutputLength = ioModuleData.OutputLength;
						ioConfiguration.VendorId = ioModuleData.VendorId;
						ioConfiguration.ProductCode = ioModuleData.ProductCode;
						ioConfiguration.RevisionNumber = ioModuleData.RevisionNumber;
					}
					this.ConfiguredIoModules.Add(ioConfiguration);
				}
				// Set only after a successful load.
				this.ConfigurationFile = configurationFile;
			}
		}
		public override ILogCommand Log(KsLogChannel[] Channels, int TriggerChannel, double TriggerValue, KsLogTriggerType TriggerType, double Duration)
		{
			// Refuses to log unless the subsystem is running.
			if (!this.aPI.SubsystemIsRunning().Value)
			{
				throw new KsException("Subsystem not running", KsError.errSubsystemNotRunning, null);
			}
			KsCommandStatus<int> ksCommandStatus = this.aPI.Log(Channels, TriggerChannel, TriggerValue, TriggerType, Duration);
			if (ksCommandStatus.ErrorId != KsError.errNoError)
			{
				throw new KsException("Logging failed", ksCommandStatus.ErrorId, null);
			}
			// The sample count is Duration / Cycle truncated, and the last argument is Cycle ×
			// 10,000,000 truncated; with Duration 0.5 and Cycle 0.001 these are 500 and 10000. The
			// driver's returned int value is passed through as is.
			return new LogCommand(new KsCommand(this, ksCommandStatus), this.LogMemory, Channels, ksCommandStatus.Value, (int)(Duration / this.Cycle), (int)(this.Cycle * 10000000.0));
		}
	}
}
