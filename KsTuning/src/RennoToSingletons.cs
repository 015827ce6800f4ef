/*
 * Registrations for offline LogicLab mode, used instead of TuningSingletons when isAxelOffline is
 * true. A test OPC UA connection and an OfflineSubsystem stand in for the runtime. With the
 * singleton default, the forwarding lambdas make IWindow and IToastMessageShower both return the
 * one LogicLabMainWindow. These registrations replace IWindow and others registered earlier by
 * SingletonRegister.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.OpcUa.Api;
using RennoLix.KINGSTAR.TuningCore;
using RennoLix.KINGSTAR.TuningCore.LogicLab;
using KsTuning.RennoTo;
using KsTuning.Test;
using log4net;
using System.Windows.Forms;

namespace KsTuning
{
    //KLabを起動する時の注入クラスを設定。
    public static class RennoToSingletons
    {
        static SimpleInjector.Container _ioc => CompositionRoot.Ioc;

        public static void RegisterForLogicLab()
        {
            // Supplies the connection that SubsystemModel and other consumers would otherwise get
            // from OpcUaConnection.
            _ioc.Register<IOpcUaConnection>(() => new TestOpcUaConnection());
            _ioc.Register<LogicLabMainWindow>();
            // Forwarding through GetInstance keeps a single window object behind both interfaces.
            _ioc.Register<IWindow>(() => _ioc.GetInstance<LogicLabMainWindow>());
            _ioc.Register<IToastMessageShower>(() => _ioc.GetInstance<LogicLabMainWindow>());
            _ioc.Register<OfflineSubsystem>();
            // ISubsystemModel resolves to the same OfflineSubsystem instance registered on the
            // previous line.
            _ioc.Register<ISubsystemModel>(() => _ioc.GetInstance<OfflineSubsystem>());
            _ioc.Register<IGlobalVariableNameChecker, LogicLabGlobalVariableNameChecker>();
            //logiclab用　modbus登録機能クラス
            _ioc.Register<ScanBusVM>();
            _ioc.Register<AddSlaveWizardVM>();
            _ioc.Register<SelectSlaveVM>();
            _ioc.Register<BusAutoMatchingVM>();
            _ioc.Register<MatchingVM>();
            _ioc.Register<ConfigSlaveVM>();
            _ioc.Register<ModbusSlaveVM>();
            _ioc.Register<PairSaver>();
            _ioc.Register<IKLabSlavesConfigChangeHandler, RennoToSlavesConfigChangeHandler>();
            _ioc.Register<IKLabSubsystemConfigChangeHandler, RennoToSubsystemConfigChangeHandler>();
            _ioc.Register<IKLabModbusSlaveVarChangeHandler, RennoToModbusSlaveVarChangeHandler>();
            _ioc.Register<IKLabCamProfileChangeHandler, RennoToCamProfileChangeHandler>();
            _ioc.Register<IKLabCamTablePointsChangeHandler, RennoToCamTablePointsChangeHandler>();
            // ESI data is replaced by an empty object in this mode.
            _ioc.Register<IESIData>(()=> new EmptyESIData());
            // Offline settings live in the RennoToToolSettings instance rather than in the
            // settings object that online mode obtains from App.SettingsManager.
            _ioc.Register<IConfigToolSettings, RennoToToolSettings>();
        }
        
    }

    public class EmptyESIData : IESIData
    {
        /// <summary>
        /// Each read of ESI creates a new DefaultAndUserDBData.
        /// </summary>
        public DefaultAndUserDBData ESI => new DefaultAndUserDBData();
    }

    /// <summary>
    /// Settings object whose two flags are held in fields. Each setter returns early when the value
    /// is unchanged, so PropertyChanged fires only on a real change.
    /// </summary>
    public class RennoToToolSettings : PropertyChangedBase,IConfigToolSettings
    {
        public bool IsAliasSupportEnabledProcessCache
        {
            get { return _isAliasSupportEnabledProcessCache; }
            set
            {
                if (_isAliasSupportEnabledProcessCache == value)
                    return;
                _isAliasSupportEnabledProcessCache = value;
                RaisePropertyChanged(nameof(IsAliasSupportEnabledProcessCache));
            }
        }
        private bool _isAliasSupportEnabledProcessCache;

        public bool IsSaveAndRestorePositionOffsetEnabledProcessCache
        {
            get { return _isSaveAndRestorePositionOffsetEnabledProcessCache; }
            set
            {
                if (_isSaveAndRestorePositionOffsetEnabledProcessCache == value)
                    return;
                _isSaveAndRestorePositionOffsetEnabledProcessCache = value;
                RaisePropertyChanged(nameof(IsSaveAndRestorePositionOffsetEnabledProcessCache));
            }
        }
        private bool _isSaveAndRestorePositionOffsetEnabledProcessCache;
    }
}
