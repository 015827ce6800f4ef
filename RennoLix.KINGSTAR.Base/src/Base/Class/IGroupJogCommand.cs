/*
 * Returned by IGroup.Jog: the velocity array is fixed, while acceleration, deceleration, jerk and
 * the Cancel flag remain writable after creation.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IGroupJogCommand : IKsCommand, INotifyPropertyChanged
    {
        double[] Velocity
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
        
        bool Cancel
        {
            get;
            set;
        }
    }
}
