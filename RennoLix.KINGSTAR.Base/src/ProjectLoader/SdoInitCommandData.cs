using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    /// <summary>
    /// Represents initial sdo command, which is sent to the slave
    /// </summary>
    public class SdoInitCommandData
    {
        public const string IP = "IP";
        public const string PS = "PS";
        public const string SO = "SO";

        /// <summary>
        /// Name of the SDO command, which can be set by the user
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// If set, status of the sdo transition will be read and sent to listeners
        /// </summary>
        public SdoDataType Type { get; set; }

        /// <summary>
        /// Element type of an array object
        /// </summary>
        public SdoArrayElementType? ArrayElementType { get; set; }

        /// <summary>
        /// Size of the object, in bits
        /// </summary>
        public int BitSize { get; set; }

        /// <summary>
        /// Main index of the SDO command
        /// </summary>
        public ushort ObjectIndex { get; set; }

        /// <summary>
        /// Sub index of the SDO command
        /// </summary>
        public byte SubIndex { get; set; }

        /// <summary>
        /// Format and Encoding are serialized as XML elements, so renaming them breaks existing
        /// project files.
        /// </summary>
        public SdoDataFormat Format { get; set; }
        public SdoStringEncoding Encoding { get; set; }

        /// <summary>
        /// Data of the SDO command
        /// </summary>
        public string InitialValue { get; set; }

        /// <summary>
        /// The value as the user entered it
        /// </summary>
        public string InitialValueText { get; set; }

        /// <summary>
        /// When and how this command should be sent to the module
        /// </summary>
        public string Transition { get; set; }
    }
}
