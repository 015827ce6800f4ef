using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Maps module IoModules to elements of the <see cref="Motion"/> controller.
    /// </summary>
    public class VirtualAxis
    {
        /// <summary>
        /// Read servo status. See <see cref="Motion.TestServoStatus(uint)"/>.
        /// </summary>
        public Switch PowerStatus { get; set; }

        /// <summary>
        /// Read axis alarm. See <see cref="Motion.TestAlarm"/>.
        /// </summary>
        public Switch Alarm { get; set; }

        /// <summary>
        /// Write servo status. See <see cref="Motion.ServoOn"/>.
        /// </summary>
        public Switch PowerControl { get; set; }

        /// <summary>
        /// Write reset alarm. See <see cref="Motion.Reset"/>.
        /// </summary>
        public Switch Reset { get; set; }

        /// <summary>
        /// Source of encoder feedback data. See <see cref="Motion.GetEncoder"/>.
        /// </summary>
        public Switch Encoder { get; set; }

        /// <summary>
        /// Read the encoder data length in bytes from the module IO. See <see cref="Motion.GetEncoder"/>.
        /// </summary>
        public int EncoderLength { get; set; }

        /// <summary>
        /// Target which the command buffer position to. See <see cref="Motion.TargetPosition"/>.
        /// </summary>
        public Switch TargetPosition { get; set; }

        /// <summary>
        /// Target position data length in bytes. See <see cref="Motion.TargetPositionLength"/>.
        /// </summary>
        public int TargetPositionLength { get; set; }

        /// <summary>
        /// Read axis actual speed. See <see cref="Motion.GetSpeed"/>.
        /// </summary>
        public Switch TargetVelocity { get; set; }

        /// <summary>
        /// Target velocity data length in bytes. See <see cref="Motion.TargetVelocityLength"/>.
        /// </summary>
        public int TargetVelocityLength { get; set; }

        /// <summary>
        /// Read axis actual torque. See <see cref="Motion.GetTorque"/>.
        /// </summary>
        public Switch TargetTorque { get; set; }

        /// <summary>
        /// Target torque data length in bytes. See <see cref="Motion.TargetTorqueLength"/>.
        /// </summary>
        public int TargetTorqueLength { get; set; }

        /// <summary>
        /// Builds the structure passed to the controller. Each unset switch, and each switch with
        /// no module, gets module -1, and an unset switch also gets offset 0 and no inversion. For
        /// example, a null Alarm gives AlarmModule -1, AlarmOffset 0 and AlarmInvert false.
        /// </summary>
        internal McVirtualAxis GetStruct()
        {
            var vAxis = new McVirtualAxis();

            if (this.PowerStatus != null)
            {
                // A switch with no module still passes its own offset and invert flag, but its
                // module is -1.
                vAxis.PowerStatusModule = (this.PowerStatus.Module != null) ? this.PowerStatus.Module.IndexAlias : -1;
                vAxis.PowerStatusOffset = this.PowerStatus.Offset;
                vAxis.PowerStatusInvert = this.PowerStatus.Invert;
            }
            else
            {
                // -1 marks the IO as unmapped, the same value used above when a switch has no
                // module.
                vAxis.PowerStatusModule = -1;
                vAxis.PowerStatusOffset = 0;
                vAxis.PowerStatusInvert = false;
            }

            if (this.Alarm != null)
            {
                vAxis.AlarmModule = (this.Alarm.Module != null) ? this.Alarm.Module.IndexAlias : -1;
                vAxis.AlarmOffset = this.Alarm.Offset;
                vAxis.AlarmInvert = this.Alarm.Invert;
            }
            else
            {
                vAxis.AlarmModule = -1;
                vAxis.AlarmOffset = 0;
                vAxis.AlarmInvert = false;
            }

            if (this.PowerControl != null)
            {
                // The write switches PowerControl and Reset are mapped the same way as the read
                // switches above.
                vAxis.PowerControlModule = (this.PowerControl.Module != null) ? this.PowerControl.Module.IndexAlias : -1;
                vAxis.PowerControlOffset = this.PowerControl.Offset;
                vAxis.PowerControlInvert = this.PowerControl.Invert;
            }
            else
            {
                vAxis.PowerControlModule = -1;
                vAxis.PowerControlOffset = 0;
                vAxis.PowerControlInvert = false;
            }

            if (this.Reset != null)
            {
                vAxis.ResetModule = (this.Reset.Module != null) ? this.Reset.Module.IndexAlias : -1;
                vAxis.ResetOffset = this.Reset.Offset;
                vAxis.ResetInvert = this.Reset.Invert;
            }
            else
            {
                vAxis.ResetModule = -1;
                vAxis.ResetOffset = 0;
                vAxis.ResetInvert = false;
            }

            // Encoder and the three target mappings have no invert flag; only module and offset
            // come from the switch.
            if (this.Encoder != null)
            {
                vAxis.EncoderModule = (this.Encoder.Module != null) ? this.Encoder.Module.IndexAlias : -1;
                vAxis.EncoderOffset = this.Encoder.Offset;
            }
            else
            {
                vAxis.EncoderModule = -1;
                vAxis.EncoderOffset = 0;
            }
            // Lengths are copied whether or not the matching switch is set, so a length can be
            // non-zero while its module is -1.
            vAxis.EncoderLength = this.EncoderLength;

            if (this.TargetPosition != null)
            {
                vAxis.TargetPositionModule = (this.TargetPosition.Module != null) ? this.TargetPosition.Module.IndexAlias : -1;
                vAxis.TargetPositionOffset = this.TargetPosition.Offset;
            }
            else
            {
                vAxis.TargetPositionModule = -1;
                vAxis.TargetPositionOffset = 0;
            }
            vAxis.TargetPositionLength = this.TargetPositionLength;

            if (this.TargetVelocity != null)
            {
                vAxis.TargetVelocityModule = (this.TargetVelocity.Module != null) ? this.TargetVelocity.Module.IndexAlias : -1;
                vAxis.TargetVelocityOffset = this.TargetVelocity.Offset;
            }
            else
            {
                vAxis.TargetVelocityModule = -1;
                vAxis.TargetVelocityOffset = 0;
            }
            vAxis.TargetVelocityLength = this.TargetVelocityLength;

            // TargetTorque follows the same rule: module -1 and offset 0 when unset, with the
            // length copied regardless.
            if (this.TargetTorque != null)
            {
                vAxis.TargetTorqueModule = (this.TargetTorque.Module != null) ? this.TargetTorque.Module.IndexAlias : -1;
                vAxis.TargetTorqueOffset = this.TargetTorque.Offset;
            }
            else
            {
                vAxis.TargetTorqueModule = -1;
                vAxis.TargetTorqueOffset = 0;
            }
            vAxis.TargetTorqueLength = this.TargetTorqueLength;

            return vAxis;
        }
    }
}
