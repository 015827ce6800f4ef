/*
 * Command returned by IAxis.Gear: the master, permanence, ratio and value source are fixed, while
 * acceleration, deceleration and jerk remain writable; status and waiting come from IKsCommand.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IGearCommand : IKsCommand, INotifyPropertyChanged
    {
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

        double Acceleration
        {
            get; set;
        }

        double Deceleration
        {
            get; set;
        }

        double Jerk
        {
            get; set;
        }
        
        McBufferMode BufferMode
        {
            get;
        }
    }
}
