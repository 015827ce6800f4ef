using System.ComponentModel;

namespace RennoLix.KINGSTAR.API
{
    /// <summary>
    /// Values 0 to 15 are general errors and 100 upward are SDO errors; keep new members inside the
    /// matching range.
    /// </summary>
    public enum MC_Error
    {
        /// No errors occurred - No error occurred.
        [Description("No errors occured")] mcNoError = 0,
        /// A parameter was not specified (NULL) while Functions
        mcNullParameter = 1,
        /// <summary>
        /// These members carry an empty Description, so a lookup of their text returns nothing
        /// useful.
        /// </summary>
        [Description("")] mcWrongParameter = 2,
        [Description("")] mcWrongEnvironment = 3,
        [Description("")] mcLinkBusy = 4,
        /// <summary>
        /// Compatibility attributes mark when each code was added; older drivers never return those
        /// values.
        /// </summary>
        [BackwardCompatibleSince(2013, 10, 10, 5400)]
        mcCommandBufferFull = 5,
        [BackwardCompatibleSince(2014, 5, 26, 5471)]
        mcWrongQueueIndex = 6,
        /// The axis is configured for a slave device on the EtherCAT network (or Slot<-1) and the
        /// current master network state is not mcEcatStateOP
        [BackwardCompatibleSince(2010, 4, 29, 5121)]
        mcWrongAxisState = 7,
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcWrongControlMode = 8,
        [BackwardCompatibleSince(2010, 11, 22, 5155)]
        mcNoSensorDefined = 9,
        [BackwardCompatibleSince(2011, 4, 7, 5191)]
        mcTimeout = 10,
        [BackwardCompatibleSince(2011, 7, 27, 5201)]
        mcFollowingError = 11,
        [BackwardCompatibleSince(2016, 4, 21, 5568)]
        mcMinimumLimit = 12,
        [BackwardCompatibleSince(2016, 4, 21, 5568)]
        mcMaximumLimit = 13,
        [BackwardCompatibleSince(2016, 12, 22, 5603)]
        mcFileNotFound = 14,
        /// Driver jump the command because the target value is out of limit.
        [BackwardCompatibleSince(2014, 5, 26, 5471)]
        mcCommandJump = 15,

        #region CAN errors

        /// <summary>
        /// SDO errors are numbered consecutively from 100; inserting one in the middle would shift
        /// every later value.
        /// </summary>
        mcSdoToggleBit = 100,
        mcSdoTimeout = 101,
        mcSdoCommandSpecifier = 102,
        mcSdoOutOfMemory = 103,
        mcSdoUnsupportedAccess = 104,
        mcSdoWriteOnly = 105,
        mcSdoReadOnly = 106,
        mcSdoSubindexReadOnly = 107,
        mcSdoNoCompleteAccess = 108,
        mcSdoObjectTooLong = 109,
        mcSdoObjectInPdo = 110,
        mcSdoObjectNotExist = 111,
        mcSdoNoPdoMapping = 112,
        mcSdoPdoLengthExceeded = 113,
        mcSdoParameterIncompatible = 114,
        mcSdoInternalIncompatible = 115,
        mcSdoHardwareError = 116,
        mcSdoLengthIncorrect = 117,
        mcSdoLengthTooHigh = 118,
        mcSdoLengthTooLow = 119,
        mcSdoSubindexNotExist = 120,
        mcSdoValueOutOfRange = 121,
        mcSdoValueTooHigh = 122,
        mcSdoValueTooLow = 123,
        mcSdoMaxBelowMin = 124,
        mcSdoGeneralError = 125,
        mcSdoCannotTransfer = 126,
        mcSdoCannotTransferLocal = 127,
        mcSdoWrongState = 128,
        mcSdoDictionaryNotAvailable = 129,

        #endregion
    }
}
