/*
 * Expected sensor placement as a module and bit offset, with enabled and invert flags, all
 * settable and reported through INotifyPropertyChanged.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public interface IExpectedSensorInfo : INotifyPropertyChanged
    {
        int ExpectedBitOffset { get; set; }

        bool Invert { get; set; }

        bool ExpectedEnabled { get; set; }

        IModule ExpectedModule { get; set; }
    }
}
