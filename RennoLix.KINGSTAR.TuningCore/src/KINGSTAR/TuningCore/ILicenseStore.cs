/*
 * Observable store of the current license info; its auto-update is started asynchronously, and
 * property changes notify listeners.
 */
using RennoLix.KINGSTAR.AppCore;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ILicenseStore : INotifyPropertyChanged
    {
        Task StartLicenseAutoUpdate();
        LicenseInfo CurrentLicenses { get; }
    }
}
