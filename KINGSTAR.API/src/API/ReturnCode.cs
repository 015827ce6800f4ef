using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Negative values are failures and zero is success, so a check for a value below zero detects
    /// an error.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/RennoLix.KINGSTAR.API")]
    public enum ReturnCode
    {
        /// Operation in progress
        [EnumMember]
        LinkBusy = -4,
        /// Wrong environment
        [EnumMember]
        WrongEnv = -3,
        /// Wrong parameter
        [EnumMember]
        WrongParam = -2,
        /// General error. This is usually due to internal errors such as errors communicating with the driver
        [EnumMember]
        Failed = -1,
        /// There is no error and successfully done this requested function
        [EnumMember]
        NoError = 0,
    }
}
