using System;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// The runtime's auto-tuning of an axis (Axis.Tune): the arguments it was started with and the command's status.
    /// The runtime's API returns no result of the step and T-curve tests, no count of logged cycles and has no call
    /// that runs a test again, so those members are not supported.
    /// </summary>
    internal class TuningCommand : KsCommand, ITuningCommand
    {
        internal TuningCommand(BaseSubsystem subsystem, KsCommandStatus status, int loopType, bool singleDirection, bool tcurveReversed,
            double tcurveDis, double tcurveVel, double tcurveAcc, double tcurveDec, double targetOvershoot, double targetTime)
            : base(subsystem, status)
        {
            this.loopType = loopType;
            SingleDirection = singleDirection;
            TcurveReversed = tcurveReversed;
            TcurveDis = tcurveDis;
            TcurveVel = tcurveVel;
            TcurveAcc = tcurveAcc;
            TcurveDec = tcurveDec;
            TargetOvershoot = targetOvershoot;
            TargetTime = targetTime;
        }

        public int loopType { get; }
        public bool SingleDirection { get; }
        public bool TcurveReversed { get; }
        public double TcurveDis { get; }
        public double TcurveVel { get; }
        public double TcurveAcc { get; }
        public double TcurveDec { get; }
        public double TargetOvershoot { get; }
        public double TargetTime { get; }

        public bool StepOK => throw new NotSupportedException();
        public bool TCurveOK => throw new NotSupportedException();
        public int LoggedCycles => throw new NotSupportedException();

        public void RunTest() => throw new NotSupportedException();
    }
}
