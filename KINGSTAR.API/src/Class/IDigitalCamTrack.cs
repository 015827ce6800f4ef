/*
 * Settable settings for one digital cam track, tied to an IModule and bit offset; Id is read-only,
 * the compensation and hysteresis values mirror the fields of MC_Track, and changes are reported
 * through INotifyPropertyChanged.
 */
using System;
using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.Class
{
    public interface IDigitalCamTrack : INotifyPropertyChanged
    {
        int BitOffset { get; set; }

        Boolean Enable { get; set; }

        double Hysteresis { get; set; }

        int Id { get; }

        IModule Module { get; set; }

        double OffCompensation { get; set; }

        double OnCompensation { get; set; }
    }
}
