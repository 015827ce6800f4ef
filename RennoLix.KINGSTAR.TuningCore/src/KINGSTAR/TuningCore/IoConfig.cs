/*
 * Keeps an I/O module's configuration settings in step with a live I/O model. At construction,
 * every setting's actual, config and input values are copied from the model. Afterward, any model
 * property change made while the model is online refreshes only the actual values. Setting-change
 * forwarding is hooked last, so the initial copy raises no ModuleConfigChanged.
 */
using System.ComponentModel;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
namespace RennoLix.KINGSTAR.TuningCore {
    public class IoConfig : ModuleConfig, IIoConfig {
        IIoModel _io;

        public IoConfig(string customName,
                                   IOnlineInfo onlineInfo,
                                   IIoModel io, 
                                   ModuleConfigValidatorFactory moduleConfigValidatorFactory,
                                   IConfigToolSettings configToolSettings)
                 : base(onlineInfo, customName, moduleConfigValidatorFactory, configToolSettings) {
            watch(io);
            UpdateSettingValuesByIO(UpdateTarget.ConfigInputAndActual);
            WatchInnerConfigChange();
        }


        /// <summary>
        /// Replaces the watched module. Its changes are taken only while it is online, so an offline
        /// module never pushes actual values, and one that comes online later does.
        /// </summary>
        void watch(IIoModel io) {
            // The field is null on the first call, so there is nothing to unhook.
            if (_io != null) {
                _io.PropertyChanged -= IO_PropertyChanged;
            }
            _io = io;
            _io.PropertyChanged += IO_PropertyChanged;
        }



        public void UpdateSettingValuesByIO(UpdateTarget updateTarget) {
            UpdateValuesByModule(_io, updateTarget);
            UpdateValues(InputLength, _io.InputLength, updateTarget);
            UpdateValues(OutputLength, _io.OutputLength, updateTarget);
        }



        public override ModuleType ModuleType {
            get {
                return ModuleType.IO;
            }
        }

        void IO_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Offline changes are dropped; online ones overwrite actual values only, leaving
            // config and input values as they are.
            if (_io.IsOnline) {
                UpdateSettingValuesByIO(UpdateTarget.ActualValue);
            }
        }
    }
}
