using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Api;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Provides the result of an invocation of <see cref="Motion.Test(double)"/>.
    /// </summary>
    /// <seealso cref="Motion.Test(double)"/>
    /// <seealso cref="View.MotionsForm"/>
    /// <seealso cref="CommandConverter"/>
    /// <seealso cref="MotionPropertyGrid"/>
    internal class TestCommand : KsCommand, ITestCommand
    {
        /// <inheritdoc cref="ITestCommand.Amplitude"/>
        [DisplayName("Amplitude")]
        [Description("Target maximum speed.")]
        public double Amplitude { get; private set; }


        /// <summary>
        /// Amplitude is fixed here. This command has no Update, so nothing it holds is sent to the
        /// controller later.
        /// </summary>
        internal TestCommand(BaseSubsystem subsystem,
                             KsCommandStatus status,
                             double amplitude) : base(subsystem, status)

        {
            this.Amplitude = amplitude;
        }
    }
}
