using System.Collections.Generic;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Api
{
	/// <summary>
	/// Calls that only the suite's own tools make (the OPC UA server reads the configuration the
	/// runtime holds through them); both clients implement them explicitly.
	/// </summary>
	internal interface IApiInternal
	{
		KsReturn<SubsystemConfiguration> GetSubsystemConfiguration();

		KsReturn<AxisConfiguration> GetAxisConfiguration(int Index);

		KsReturn<IList<McTriggerSource>> GetTriggers();

		KsReturn<IList<KeyValuePair<ulong, int[]>>> GetGroupsConfiguration();

		KsReturn<byte[]> DeviceTestCommand(int Command, byte[] Data);
	}

	/// <summary>
	/// The motion calls only the suite's own tuning tools make.
	/// </summary>
	internal interface IMotionInternal
	{
		KsCommandStatus TuneAxisPid(int Index, int loopType, bool SingleDirection, bool TcurveReversed, double TcurveDis, double TcurveVel, double TcurveAcc, double TcurveDec, double TargetOvershoot, double TargetTime);
	}
}
