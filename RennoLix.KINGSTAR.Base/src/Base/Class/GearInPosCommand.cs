/*
 * Holds the settings of a command that gears an axis to a master axis by position. It carries a
 * ratio, master and slave sync positions, a sync mode, a master start distance, velocity and
 * dynamics. All values arrive through the constructor, along with the subsystem and the starting
 * status passed to the base class.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class;

internal class GearInPosCommand : KsCommand, IGearInPosCommand, IKsCommand
{
	public IAxis Master { get; private set; }

	public bool Permanent { get; private set; }

	public double Ratio { get; private set; }

	public McSource MasterValueSource { get; private set; }

	public double MasterSyncPosition { get; private set; }

	public double SlaveSyncPosition { get; private set; }

	public McSyncMode SyncMode { get; private set; }

	public double MasterStartDistance { get; private set; }

	public double Velocity { get; private set; }

	/// <summary>
	/// Unlike GearCommand, these dynamics have private setters, so they cannot be changed while the
	/// command runs.
	/// </summary>
	public double Acceleration { get; private set; }

	public double Deceleration { get; private set; }

	public double Jerk { get; private set; }

	public McBufferMode BufferMode { get; private set; }

	/// <summary>
	/// Every argument is stored as given, with no range or null checks.
	/// </summary>
	internal GearInPosCommand(BaseSubsystem subsystem, KsCommandStatus status, IAxis master, bool permanent, double ratio, McSource masterValueSource, double masterSyncPosition, double slaveSyncPosition, McSyncMode syncMode, double masterStartDistance, double velocity, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
		: base(subsystem, status)
	{
		Master = master;
		Permanent = permanent;
		Ratio = ratio;
		MasterValueSource = masterValueSource;
		MasterSyncPosition = masterSyncPosition;
		SlaveSyncPosition = slaveSyncPosition;
		SyncMode = syncMode;
		MasterStartDistance = masterStartDistance;
		Velocity = velocity;
		Acceleration = acceleration;
		Deceleration = deceleration;
		Jerk = jerk;
		BufferMode = bufferMode;
	}
}
