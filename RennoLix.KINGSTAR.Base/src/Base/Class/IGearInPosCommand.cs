/*
 * Exposes the arguments given to IAxis.GearInPos, together with the command status from
 * IKsCommand. Unlike IGearCommand, every value here is read-only, the dynamics included.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Synchronization is reached when the master reaches MasterSyncPosition while the slave
    /// reaches SlaveSyncPosition.
    /// </summary>
    public interface IGearInPosCommand : IKsCommand, INotifyPropertyChanged
    {
        /// <summary>
        /// Master is an axis object, while IMotion.SetAxisGearInPos takes the master as an index.
        /// </summary>
        IAxis Master
        {
            get;
        }

        bool Permanent
        {
            get;
        }

        double Ratio
        {
            get;
        }

        McSource MasterValueSource
        {
            get;
        }

        double MasterSyncPosition
        {
            get;
        }

        double SlaveSyncPosition
        {
            get;
        }

        McSyncMode SyncMode
        {
            get;
        }

        double MasterStartDistance
        {
            get;
        }

        double Velocity
        {
            get;
        }

        double Acceleration
        {
            get;
        }

        double Deceleration
        {
            get;
        }

        double Jerk
        {
            get;
        }

        /// <summary>
        /// BufferMode decides how this command is queued behind commands already on the slave axis.
        /// </summary>
        McBufferMode BufferMode
        {
            get;
        }
    }
}
