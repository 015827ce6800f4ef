using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The EtherCAT link as the scope sees it: whether it is up, its cycle time in µs and its devices.
    /// </summary>
    public interface IKsModel : INotifyPropertyChanged
    {
        bool IsEcatLinkStarted { get; }
        int? CycleTime { get; }
        SlaveInfo? GetSlaveInfo(bool isAxis, int index);
        Task StartMonitoringSubsystem(CancellationToken cancellationToken);
    }

    /// <summary>
    /// The devices of the link: its axes and its IO devices.
    /// </summary>
    public interface IKsSlaves
    {
        List<SlaveInfo> Axes { get; }
        List<SlaveInfo> IoModules { get; }
    }

    /// <summary>
    /// Whether the axes' inputs and outputs are mapped, so they can be logged.
    /// </summary>
    public interface IAxisIoEnableStatus : INotifyPropertyChanged
    {
        bool IsAxisInputEnabled { get; }
        bool IsAxisOutputEnabled { get; }
    }
}
