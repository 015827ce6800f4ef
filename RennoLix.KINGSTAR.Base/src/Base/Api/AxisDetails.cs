namespace RennoLix.KINGSTAR.Base.Api
{
    #region AxisDetails

    /// <summary>
    /// This class is used to limit the amount of data that is
    /// in KsDebugKit log file.
    /// This class is used to create an instance that
    /// turns true and false SKAPI_LOG_ macros that refer
    /// to various types of KINGSTAR commands and replies.
    ///  For instance, if SKAPI_LOG_ACTUAL_POSITION is 
    /// not true then the actual position info from KingStar
    /// is not saved in the log file.
    /// </summary>
    public class AxisDetails
    {
        /// <summary>
        /// Initialized in the constructor, so it is never null on a freshly built instance.
        /// </summary>
        public SlaveStatus Status { get; set; }
        // Status
        public int Resolution { get; set; }
        /// <summary>
        /// Status (input) logging switches. A true value enables logging of the matching item.
        /// </summary>
        public bool StatusWord { get; set; }
        public bool ActualPosition { get; set; }
        public bool SecondEncoder { get; set; }
        public bool ActualVelocity { get; set; }
        public bool ActualTorque { get; set; }
        public bool TouchProbeStatus { get; set; }


        /// <summary>
        /// Logging switches for the display and axis-input items of the status data.
        /// </summary>
        public bool MopDisplay { get; set; }
        public bool AxisInputs { get; set; }

        // Control
        public bool ControlWord { get; set; }
        /// <summary>
        /// Control (output) logging switches. A true value enables logging of the matching item.
        /// </summary>
        public bool TargetPosition { get; set; }
        public bool TargetVelocity { get; set; }
        public bool TargetTorque { get; set; }
        public bool TorqueOffset { get; set; }
        public bool TouchProbeControl { get; set; }


        /// <summary>
        /// Logging switches for the output items of the control data.
        /// </summary>
        public bool Mop { get; set; }
        public bool AxisOutputs { get; set; }

        /// <summary>
        /// Every logging switch starts off, so nothing optional is written to the log until a flag
        /// is set. Resolution starts at 10000.
        /// </summary>
        public AxisDetails()
        {
            Resolution = 10000;
            StatusWord = false;
            ActualPosition = false;
            SecondEncoder = false;
            ActualVelocity = false;
            ActualTorque = false;
            TouchProbeStatus = false;
            MopDisplay = false;
            AxisInputs = false;
            ControlWord = false;
            TargetPosition = false;
            TargetVelocity = false;
            TargetTorque = false;
            TouchProbeControl = false;
            Mop = false;
            AxisOutputs = false;

            Status = new SlaveStatus();
        }
    }
    #endregion
}
