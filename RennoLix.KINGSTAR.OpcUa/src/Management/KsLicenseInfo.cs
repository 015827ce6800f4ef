namespace RennoLix.KINGSTAR.OpcUa.Management
{
    /// <summary>
    /// Class describing what the license currently on the controller can do.
    /// </summary>
    public class KsLicenseInfo
    {
        /// <summary>An id given to the customer that purchased KINGSTAR. No real use.</summary>
        public int CustomerId { get; internal set; }

        /// <summary>Whether the controller can support real time EtherCAT master.</summary>
        public bool Fieldbus { get; internal set; }

        /// <summary>The cycle time of the controller in microseconds.</summary>
        public int Cycle { get; internal set; }

        /// <summary>Returns true if the cycle time is below 1ms.</summary>
        public bool HighSpeed { get { return Cycle < 1000; } }

        /// <summary>Whether the controller can support a dual redundant EtherCAT master.</summary>
        public bool Redundancy { get; internal set; }

        /// <summary>Whether the controller support hot connect (adding and removing EtherCAT devices while online).</summary>
        public bool Hotconnect { get; internal set; }

        /// <summary>Whether the controller supports MultiInstance.</summary>
        public bool MultiInstance { get; internal set; }

        /// <summary>The level of motion support of controller.</summary>
        public int Motion { get; internal set; }

        /// <summary>The number of axes supported by the controller.</summary>
        public int Axes { get; internal set; }

        /// <summary>Whether embedded PLC support is available.</summary>
        public bool PLC { get; internal set; }
    }
}
