using System;
using System.Threading.Tasks;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// The runtime's auto-tuning of an axis (Axis.Tune): the arguments it was started with, the command's status and,
    /// once done, its result in the status's value (logged cycles, step OK and T-curve OK, 4 bytes each). RunTest
    /// starts the tuning again with the same arguments and follows that command.
    /// </summary>
    internal class TuningCommand : KsCommand, ITuningCommand
    {
        private readonly int _index;

        internal TuningCommand(BaseSubsystem subsystem, KsCommandStatus status, int index, int loopType, bool singleDirection, bool tcurveReversed,
            double tcurveDis, double tcurveVel, double tcurveAcc, double tcurveDec, double targetOvershoot, double targetTime)
            : base(subsystem, status)
        {
            _index = index;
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

        public bool StepOK => Result(4) == 1;
        public bool TCurveOK => Result(8) == 1;
        public int LoggedCycles => Result(0);

        private int Result(int at) => _status.Value?.Length >= at + 4 ? BitConverter.ToInt32(_status.Value, at) : 0;

        public void RunTest()
        {
            lock (_subsystem.tickLock)
            {
                _status = new KsCommandStatus<byte[]>(((IMotionInternal)_subsystem.motion).TuneAxisPid(_index, loopType, SingleDirection, TcurveReversed,
                    TcurveDis, TcurveVel, TcurveAcc, TcurveDec, TargetOvershoot, TargetTime));
                _run = new TaskCompletionSource<object>();
                if (_status.Busy)
                    _subsystem.AddCommand(this);
                else
                    SetCompletionSource(true, true, _status.Done);
            }
        }
    }
}
