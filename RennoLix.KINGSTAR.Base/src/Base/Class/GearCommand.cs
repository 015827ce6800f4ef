/*
 * Holds the settings of a command that gears an axis to a master axis. Master, ratio, value
 * source, permanence and buffer mode are fixed at construction. Acceleration, deceleration and
 * jerk can still be changed afterwards. Each such change is ignored once the status reports
 * InSync. Otherwise it stores the value and calls Update, which sends the new dynamics to the
 * motion layer under the subsystem's tick lock.
 */
using System.Runtime.CompilerServices;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class;

internal class GearCommand : KsCommand, IGearCommand, IKsCommand
{
	private double _acceleration;

	private double _deceleration;

	private double _jerk;

	public IAxis Master { get; private set; }

	public bool Permanent { get; private set; }

	public double Ratio { get; private set; }

	public McSource MasterValueSource { get; private set; }

	public double Acceleration
	{
		get
		{
			return _acceleration;
		}
		set
		{
			// Once the status reports InSync, a set is dropped without notice and the old value
			// stays in place.
			if (!_status.InSync)
			{
				_acceleration = value;
				Update();
			}
		}
	}

	public double Deceleration
	{
		get
		{
			return _deceleration;
		}
		set
		{
			if (!_status.InSync)
			{
				_deceleration = value;
				Update();
			}
		}
	}

	public double Jerk
	{
		get
		{
			return _jerk;
		}
		set
		{
			if (!_status.InSync)
			{
				_jerk = value;
				Update();
			}
		}
	}

	public McBufferMode BufferMode { get; private set; }

	internal GearCommand(BaseSubsystem subsystem, KsCommandStatus status, IAxis master, bool permanent, double ratio, McSource masterValueSource, double acceleration, double deceleration, double jerk, McBufferMode bufferMode)
		: base(subsystem, status)
	{
		Master = master;
		Permanent = permanent;
		Ratio = ratio;
		MasterValueSource = masterValueSource;
		_acceleration = acceleration;
		_deceleration = deceleration;
		_jerk = jerk;
		BufferMode = bufferMode;
	}

	private void Update()
	{
		lock (_subsystem.tickLock)
		{
			if (_status.Busy)
			{
				// The three leading zeros go where other values would be, so that only the
				// dynamics change, and the returned status replaces the old one.
				_status = new KsCommandStatus<byte[]>(_subsystem.motion.UpdateCommand(0.0, 0.0, 0.0, Acceleration, Deceleration, Jerk, _status));
				bool complete = false;
				// If the refreshed properties report the command as complete, it is taken out of
				// the subsystem.
				UpdateProperties(ref complete);
				if (complete)
				{
					_subsystem.RemoveCommand(this);
				}
			}
		}
	}
}
