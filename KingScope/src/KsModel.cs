/*
 * Tracks the EtherCAT subsystem by polling. While the OPC UA connection is up,
 * StartMonitoringSubsystem reads status through the API every 50 ms and sets IsEcatLinkStarted
 * from the result. When the link comes up, the model refreshes the IO module and axis lists, the
 * cycle time and the axis input/output enable flags. When the link goes down, it resets the flags
 * and clears the cycle time. Each transition raises a property change and then sends
 * EthercatConnected or EthercatDisconnected through the MVVM Light messenger. _subsystemStatus is
 * shared state: each poll fills it, and the device refresh reads its counts.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Scope
{
    public class KsModel : ViewModelBase, IKsModel, IKsSlaves, IAxisIoEnableStatus
    {
        private readonly IApi _api;
        private readonly IOpcUaConnection _opcUaConnection;
        /// <summary>
        /// Filled by GetStatus on each poll. updateDevices reads IOCount and AxesCount from it, so
        /// the device refresh uses the counts from the same poll that brought the link up.
        /// </summary>
        private readonly SubsystemStatus _subsystemStatus = new SubsystemStatus();

        private readonly static ILog _logger =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static readonly int MONITOR_SUBSYSTEM_CYCLE_IN_MS = 50;

        /// <summary>
        /// Enabled is assumed while the link is down and whenever a feature read fails.
        /// </summary>
        private const bool AXIS_IO_DEFAULT_ENABLE_STATUS = true;

        private bool _isLinkStarted;
        private int? _CycleTime;
        private bool _IsAxisInputEnabled = AXIS_IO_DEFAULT_ENABLE_STATUS;
        private bool _IsAxisOutputEnabled = AXIS_IO_DEFAULT_ENABLE_STATUS;
        private List<SlaveInfo> _IoModules = new List<SlaveInfo>();
        private List<SlaveInfo> _Axes = new List<SlaveInfo>();

        public KsModel(IApi api, IOpcUaConnection opcUaConnection)
        {
            _api = api;
            _opcUaConnection = opcUaConnection;
        }

        public bool IsEcatLinkStarted
        {
            get
            {
                return _isLinkStarted;
            }

            private set
            {
                // Only real transitions go on, so repeated polls with the same state cause no
                // refresh and no messages.
                if (IsEcatLinkStarted == value)
                {
                    return;
                }

                if (value)
                {
                    // These refreshes run before _isLinkStarted is set. Their own change
                    // notifications therefore fire while IsEcatLinkStarted still reads false.
                    updateDevices();
                    updateCycleTime();
                    updateAxisIoEnableStatus();
                }
                else
                {
                    // IoModules and Axes are not cleared here, so they keep their last contents while
                    // the link is down.
                    IsAxisInputEnabled = AXIS_IO_DEFAULT_ENABLE_STATUS;
                    IsAxisOutputEnabled = AXIS_IO_DEFAULT_ENABLE_STATUS;
                    CycleTime = null;
                }

                _isLinkStarted = value;
                RaisePropertyChanged(nameof(IsEcatLinkStarted));

                if (!IsEcatLinkStarted)
                {
                    // The message is sent after the property change notification, and once per
                    // transition.
                    Messenger.Default.Send(new EthercatDisconnected());
                }
                else
                {
                    Messenger.Default.Send(new EthercatConnected());
                }
            }
        }

        public int? CycleTime
        {
            get
            {
                return _CycleTime;
            }

            private set
            {
                if (Equals(_CycleTime, value))
                {
                    return;
                }
                _CycleTime = value;
                RaisePropertyChanged(nameof(CycleTime));
            }
        }

        public bool IsAxisInputEnabled
        {
            get
            {
                return _IsAxisInputEnabled;
            }

            private set
            {
                if (_IsAxisInputEnabled == value)
                {
                    return;
                }
                _IsAxisInputEnabled = value;
                RaisePropertyChanged(nameof(IsAxisInputEnabled));
            }
        }

        public bool IsAxisOutputEnabled
        {
            get
            {
                return _IsAxisOutputEnabled;
            }

            private set
            {
                if (_IsAxisOutputEnabled == value)
                {
                    return;
                }
                _IsAxisOutputEnabled = value;
                RaisePropertyChanged(nameof(IsAxisOutputEnabled));
            }
        }

        public List<SlaveInfo> IoModules
        {
            get
            {
                return _IoModules;
            }

            private set
            {
                if (Equals(_IoModules, value))
                {
                    return;
                }
                _IoModules = value;
                RaisePropertyChanged(nameof(IoModules));
            }
        }

        public List<SlaveInfo> Axes
        {
            get
            {
                return _Axes;
            }

            private set
            {
                if (Equals(_Axes, value))
                {
                    return;
                }
                _Axes = value;
                RaisePropertyChanged(nameof(Axes));
            }
        }

        /// <summary>
        /// Returns null when no entry has this index. Single throws InvalidOperationException if
        /// two entries share the index. The index matched is the one stored by updateDevices, which
        /// is the alias when aliases are enabled.
        /// </summary>
        public SlaveInfo? GetSlaveInfo(bool isAxis, int index)
        {
            if (isAxis)
            {
                if (!Axes.Any((info) => info.Index == index))
                {
                    return null;
                }
                return Axes.Single((info) => info.Index == index);
            }
            if (!IoModules.Any((info) => info.Index == index))
            {
                return null;
            }
            return IoModules.Single((info) => info.Index == index);
        }

        /// <summary>
        /// Runs until the token is cancelled. Cancellation is seen only inside Task.Delay, and the
        /// loop then breaks, so the task completes normally rather than as cancelled.
        /// </summary>
        public async Task StartMonitoringSubsystem(CancellationToken cancellationToken)
        {
            while (true)
            {
                if (_opcUaConnection.IsConnected)
                {
                    var result = _api.GetStatus(_subsystemStatus, null);
                    // The link counts as started only when the call succeeds and the state is
                    // ecatOP. Any error or other state counts as down.
                    IsEcatLinkStarted = result == KsError.errNoError && _subsystemStatus.State == EthercatState.ecatOP;
                }
                else
                {
                    // A lost OPC UA connection is treated as link down, without calling the API.
                    IsEcatLinkStarted = false;
                }

                try
                {
                    await Task.Delay(MONITOR_SUBSYSTEM_CYCLE_IN_MS, cancellationToken);
                }
                catch (TaskCanceledException)
                {
                    break;
                }
            }
        }

        private void updateCycleTime()
        {
            var cycleTimeResult = _api.GetFeatureStatus(KsFeature.featureCycleTime);
            if (cycleTimeResult.ErrorId == KsError.errNoError)
            {
                // CycleTime changes only on a successful read. After a link-down reset a failed
                // read leaves it null.
                CycleTime = CycleTimeHelper.GetCycleTimeInMicroSecond(cycleTimeResult.Value);
            }
        }

        private void updateDevices()
        {
            // The result's Value is used without checking its ErrorId.
            bool isAliasesEnabled = _api.GetAliasesStatus().Value;

            // The lists are refilled in place and the setter is bypassed, so no IoModules or Axes change
            // notification is raised.
            IoModules.Clear();
            for (int ioIndex = 0; ioIndex < _subsystemStatus.IOCount; ioIndex++)
            {
                // Without aliases the loop position is the index used. With aliases, the alias
                // read at that position gives the index, and a failed alias read drops that
                // module.
                int ioIndexForApiCall = ioIndex;
                if (isAliasesEnabled)
                {
                    var aliasResult = _api.ReadIOAlias(ioIndex);
                    if (aliasResult.ErrorId != KsError.errNoError)
                    {
                        continue;
                    }
                    ioIndexForApiCall = aliasResult.Value;
                }

                var ioResult = _api.GetIOByIndex(ioIndexForApiCall);
                if (ioResult.ErrorId == KsError.errNoError)
                {
                    // The stored index is the one used for the API call, which is what
                    // GetSlaveInfo later matches.
                    IoModules.Add(new SlaveInfo(ioIndexForApiCall, false, ioResult.Value));
                }
            }

            Axes.Clear();
            for (int axisIndex = 0; axisIndex < _subsystemStatus.AxesCount; axisIndex++)
            {
                // Same alias rule as for IO modules: a failed alias read skips the axis, otherwise
                // the alias becomes the index.
                int axisIndexForApiCall = axisIndex;
                if (isAliasesEnabled)
                {
                    var aliasResult = _api.ReadAxisAlias(axisIndex);
                    if (aliasResult.ErrorId != KsError.errNoError)
                    {
                        continue;
                    }
                    axisIndexForApiCall = aliasResult.Value;
                }

                var axisResult = _api.GetAxisByIndex(axisIndexForApiCall);
                if (axisResult.ErrorId == KsError.errNoError)
                {
                    // Only the axis Status is kept in the entry.
                    Axes.Add(new SlaveInfo(axisIndexForApiCall, true, axisResult.Value.Status));
                }
            }

            // Without aliases the entries are already in ascending index order. With aliases they
            // follow alias order: for example, aliases 5 then 2 are sorted to 2, 5.
            if (isAliasesEnabled)
            {
                IoModules.Sort((x, y) => x.Index.CompareTo(y.Index));
                Axes.Sort((x, y) => x.Index.CompareTo(y.Index));
            }
        }

        private void updateAxisIoEnableStatus()
        {
            var inputResult = _api.GetFeatureStatus(KsFeature.featureAxisInput);
            if (inputResult.ErrorId != KsError.errNoError)
            {
                _logger.Error($"Failed to get featureAxisInput: {inputResult.ErrorId}");
                IsAxisInputEnabled = AXIS_IO_DEFAULT_ENABLE_STATUS;
            }
            else
            {
                // A feature value of 1 means enabled; any other value means disabled.
                IsAxisInputEnabled = inputResult.Value == 1;
            }

            var outputResult = _api.GetFeatureStatus(KsFeature.featureAxisOutput);
            if (outputResult.ErrorId != KsError.errNoError)
            {
                _logger.Error($"Failed to get featureAxisOutput: {outputResult.ErrorId}");
                // On a failed read the default is applied and the error code is logged, as for
                // input.
                IsAxisOutputEnabled = AXIS_IO_DEFAULT_ENABLE_STATUS;
            }
            else
            {
                IsAxisOutputEnabled = outputResult.Value == 1;
            }
        }
    }
}
