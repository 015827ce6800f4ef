/*
 * Records the arguments one cam coupling was sent with, beside the runtime status that the base
 * KsCommand tracks, so a caller can read back the master, table, offsets, scalings, start mode and
 * buffer mode. Each value is stored once by the constructor and has only a private setter, so none
 * can change afterwards.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of Axis.Cam. Every value is fixed once the coupling is
    /// sent, as for TestCommand, so this command has no Update.
    /// </summary>
    internal class CamCommand : KsCommand, ICamCommand
    {
        public IAxis Master { get; private set; }
        public ICamTable Table { get; private set; }
        public bool Permanent { get; private set; }
        public double MasterOffset { get; private set; }
        public double SlaveOffset { get; private set; }
        public double MasterScaling { get; private set; }
        public double SlaveScaling { get; private set; }
        public McCamStartMode StartMode { get; private set; }
        public double StartParameter { get; private set; }
        public McSource MasterValueSource { get; private set; }
        public McBufferMode BufferMode { get; private set; }

        /// <summary>
        /// Stores every argument as given, with no check or conversion, so a null master or table
        /// stays null; the subsystem and status go to KsCommand.
        /// </summary>
        internal CamCommand(BaseSubsystem subsystem, KsCommandStatus status, IAxis master, ICamTable table, bool permanent, double masterOffset,
                            double slaveOffset, double masterScaling, double slaveScaling, McCamStartMode startMode, double startParameter,
                            McSource masterValueSource, McBufferMode bufferMode) : base(subsystem, status)
        {
            Master = master;
            Table = table;
            Permanent = permanent;
            MasterOffset = masterOffset;
            SlaveOffset = slaveOffset;
            MasterScaling = masterScaling;
            SlaveScaling = slaveScaling;
            StartMode = startMode;
            StartParameter = startParameter;
            MasterValueSource = masterValueSource;
            BufferMode = bufferMode;
        }
    }
}
