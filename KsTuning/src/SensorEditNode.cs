/*
 * Watches a sensor's existence flag, module type, index and bit offset, and turns any mismatch
 * into a tooltip. The tooltip compares configured values with the actual ones, and whether a
 * tooltip results decides IsDiff.
 */
using System.ComponentModel;

namespace KsTuning
{
    public class SensorEditNode : UiNode
    {
        private readonly SensorConfig _sensor;

        public SensorEditNode(UiNode parent, SensorConfig sensor) : base(parent)
        {
            _sensor = sensor;
            WatchChildren(_sensor.IsModuleSettingExist,
                    _sensor.ModuleType,
                    _sensor.Index,
                    _sensor.BitOffset);
        }

        public override string DiffTooltip
        {
            get
            {
                // With no difference flagged, no tooltip is shown.
                if(!IsDiff) return null;

                // When the actual side has no sensor, a message appears only if the configured
                // side says one exists. Otherwise the result is null, which clears IsDiff below.
                if(!_sensor.IsModuleSettingExist.ActualValue) return _sensor.IsModuleSettingExist.ConfigValue ? 
                        KsLanguage.LAN.SENSOR_NOT_SET_ON_AXIS : null;

                // The tooltip describes the sensor currently present on the actual side from its
                // module type, index and bit offset.
                return string.Format(KsLanguage.LAN.SENSOR_FOR_AXIS_IS, 
                    SwitchHelper.GetStaticDesc(_sensor.ModuleType.ActualValue.Value, _sensor.Index.ActualValue, 
                                               _sensor.BitOffset.ActualValue));
            }
        }
        /// <summary>
        /// The base handler runs first, so any state it updates is in place before the tooltip is
        /// read. IsDiff is then set true only when the tooltip yields text.
        /// </summary>
        protected override void Child_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.Child_PropertyChanged(sender, e);
            RaisePropertyChanged(nameof(DiffTooltip));
            IsDiff = !string.IsNullOrEmpty(DiffTooltip);
        }
    }
}
