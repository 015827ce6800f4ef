/*
 * Exposes the axis feedback settings under a parent node: unit ratio and inversion, unit
 * conversion, resolution, position-to-velocity ratio, torque reversal, modulo, and the
 * position-offset restore values. The second-encoder settings sit in a child ExtraEncoderUI. All
 * are registered with WatchChildren so this node follows their state. Every setting object is
 * shared with the axis config, so edits here are what AxisDownloader later writes.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class FeedbackUI : UiNode
    {
        public FeedbackUI(IUiNode parent, IAxisConfig axisConfig)
            : base(parent)
        {
            // Built first because it is watched as a child node alongside the plain settings.
            this.ExtraEncoderUI = new ExtraEncoderUI(this, axisConfig);
            // Still editable here, but the downloader only reports a changed resolution as
            // unsupported and never writes it.
            this.Resolution = axisConfig.Resolution;
            this.UnitConversion = axisConfig.UnitConversion;
            this.Numerator = axisConfig.Unit.Numerator;
            this.Denominator = axisConfig.Unit.Denominator;
            this.Invert = axisConfig.Unit.Invert;
            this.PosToVelRatio = axisConfig.PosToVelRatio;
            this.TorqueReverse = axisConfig.TorqueReverse;
            this.EnableModulo = axisConfig.EnableModulo;
            this.ModuloValue = axisConfig.ModuloValue;
            // These two values reach the axis only when the subsystem config has position offsets
            // and offset loading enabled.
            this.SaveAndRestoreActualPositionOffset = axisConfig.SaveAndRestoreActualPositionOffset;
            this.ActualPositionOffsetForRestore = axisConfig.ActualPositionOffsetForRestore;

            WatchChildren(new List<ISettingState> { UnitConversion, Resolution, ExtraEncoderUI, Numerator, Denominator, Invert, PosToVelRatio, TorqueReverse, EnableModulo, ModuloValue, SaveAndRestoreActualPositionOffset, ActualPositionOffsetForRestore }.ToArray());
        }

        public ExtraEncoderUI ExtraEncoderUI { get; }
        public Setting<uint> Resolution { get; }
        public Setting<bool> UnitConversion { get; }
        public Setting<double> Numerator { get; }
        public Setting<double> Denominator { get; }
        public Setting<bool> Invert { get; }
        public Setting<double> PosToVelRatio { get; }
        public Setting<bool> TorqueReverse { get; }
        public Setting<bool> EnableModulo { get; }
        public Setting<double> ModuloValue { get; }
        public Setting<bool> SaveAndRestoreActualPositionOffset { get; }
        public Setting<double> ActualPositionOffsetForRestore { get; }
    }

}
