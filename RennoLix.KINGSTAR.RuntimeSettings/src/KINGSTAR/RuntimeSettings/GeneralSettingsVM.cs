/*
 * Backs the general page and serves as the runtime repository for the add dialogue. Adding or
 * deleting an instance writes the registry through RegistryHelper and then sends
 * OnKsRegistryChanged with InstanceChanged. The constructor's own subscription to that message
 * reloads Runtimes, so the list is refreshed by the message rather than edited directly. The HAL
 * timer period is passed straight through to the configurator.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using KsLanguage;
using log4net;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.RTX64.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// The general page: the real-time subsystem's HAL timer period, server console and network
    /// log, and the KINGSTAR runtime instances (HKLM\...\KINGSTAR\Runtime&lt;id&gt;) with the core
    /// each runs on. Instance 0 is the default one and stays.
    /// </summary>
    public class GeneralSettingsVM : PropertyChangedBase, IRuntimeDataRepository
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IAddRuntimeDialogueService _addRuntimeDialogueService;
        private readonly IKMessageBoxService _kMessageBoxService;
        private readonly Subsystem _subsystem;
        private readonly Network _network;
        private IList<RuntimeData> _runtimes;
        private RelayCommand _addRuntimeCommand;
        private RelayCommand<RuntimeData> _deleteRuntimeCommand;

        public GeneralSettingsVM(IRtxConfigurator rtxConfigurator, IAddRuntimeDialogueService addRuntimeDialogueService, IKMessageBoxService kMessageBoxService, Subsystem subsystem, Network network)
        {
            RtxConfigurator = rtxConfigurator;
            _addRuntimeDialogueService = addRuntimeDialogueService;
            _kMessageBoxService = kMessageBoxService;
            _subsystem = subsystem;
            _network = network;

            // Computed once, at construction. AddRuntimeCommand offers the first entry, so an
            // empty list makes First() throw, and the command's catch shows that as a message.
            CoreAffinities = AffinityHelper.GetValidAffinityValues(subsystem).ToList();
            loadRuntimes();

            // Runs for every InstanceChanged message, including the ones this class sends after
            // its own writes. Other change types are ignored.
            Messenger.Default.Register<OnKsRegistryChanged>(this, e =>
            {
                if (e.Type == KsRegistryChangeType.InstanceChanged)
                {
                    loadRuntimes();
                }
            });
        }

        public IRtxConfigurator RtxConfigurator { get; }

        public uint HalTimerPeriod
        {
            get => RtxConfigurator.HalTimerPeriod;
            set
            {
                try
                {
                    RtxConfigurator.HalTimerPeriod = value;
                }
                catch (Exception e)
                {
                    _logger.Error(e.ToString());
                    _kMessageBoxService.ShowDialogue(LAN.SET_HAL_FAILED, e.Message);
                }
                // Raised even when the set fails, so the binding reads the getter again and shows
                // the configurator's current value instead of the rejected input.
                RaisePropertyChanged(nameof(HalTimerPeriod));
            }
        }

        public IList<int> CoreAffinities { get; }

        public IList<RuntimeData> Runtimes
        {
            get => _runtimes;
            private set
            {
                _runtimes = value;
                RaisePropertyChanged(nameof(Runtimes));
            }
        }

        /// <summary>
        /// Checks the list as of the last reload, not the registry itself.
        /// </summary>
        public bool Contains(int id)
        {
            return Runtimes.Any(e => e.Id == id);
        }

        public void AddRuntime(int id, int coreAffinity)
        {
            RegistryHelper.CreateRuntime(id, coreAffinity);
            Messenger.Default.Send(new OnKsRegistryChanged(KsRegistryChangeType.InstanceChanged));
        }

        /// <summary>
        /// Offers the next free id on the first of the subsystem's cores.
        /// </summary>
        public RelayCommand AddRuntimeCommand => _addRuntimeCommand ?? (_addRuntimeCommand = new RelayCommand(() =>
        {
            try
            {
                // Takes one past the highest id, so gaps are not reused. For example, ids 0, 1 and
                // 3 give 4, and an empty list gives 0.
                var id = Runtimes.Count == 0 ? 0 : Runtimes.Max(e => e.Id) + 1;
                // Passes this object as the repository, so the dialogue's Contains and AddRuntime
                // act on this list.
                _addRuntimeDialogueService.ShowDialogue(id, CoreAffinities.First(), this, _subsystem, _kMessageBoxService, _network);
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                _kMessageBoxService.ShowDialogue(e.Message);
            }
        }));

        public RelayCommand<RuntimeData> DeleteRuntimeCommand => _deleteRuntimeCommand ?? (_deleteRuntimeCommand = new RelayCommand<RuntimeData>(runtime =>
        {
            try
            {
                RegistryHelper.DeleteRuntime(runtime.Id);
                Messenger.Default.Send(new OnKsRegistryChanged(KsRegistryChangeType.InstanceChanged));
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                _kMessageBoxService.ShowDialogue(e.Message);
            }
        }, runtime => runtime != null && !runtime.IsDefault));

        private void loadRuntimes()
        {
            try
            {
                // Sorted by instance id for display.
                Runtimes = RegistryHelper.GetCoreAffinityMappings()
                    .OrderBy(e => e.InstanceId)
                    .Select(e => new RuntimeData(e.InstanceId, e.CoreAffinity))
                    .ToList();
            }
            catch (Exception e)
            {
                _logger.Error(e.ToString());
                // On a read failure the list becomes empty rather than null, so Contains and the
                // add command keep working. The add command then offers id 0.
                Runtimes = new List<RuntimeData>();
            }
        }
    }

    /// <summary>
    /// One KINGSTAR runtime instance; setting its core writes the registry.
    /// </summary>
    public class RuntimeData : PropertyChangedBase
    {
        private int _coreAffinity;

        public RuntimeData(int id, int coreAffinity)
        {
            Id = id;
            _coreAffinity = coreAffinity;
        }

        public int Id { get; }

        public bool IsDefault => Id == 0;

        public int CoreAffinity
        {
            get => _coreAffinity;
            set
            {
                // Setting the same value returns early and writes nothing to the registry.
                if (_coreAffinity == value)
                {
                    return;
                }
                // The registry is written before the field changes. If SetAffinity throws, the old
                // value stays and no change is raised.
                RegistryHelper.SetAffinity(Id, value);
                _coreAffinity = value;
                RaisePropertyChanged(nameof(CoreAffinity));
            }
        }
    }
}
