/*
 * Sensor wiring given as a module plus bit offset, with settable invert and enable flags and
 * change notification.
 */
using System;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public interface ISensor : INotifyPropertyChanged
    {
        IModule Module { get; set; }

        int BitOffset { get; set; }

        Boolean Invert { get; set; }

        Boolean Enable { get; set; }
    }
}
