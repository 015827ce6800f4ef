using System;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// A CoE (SDO) transfer the slave refused; Error is the abort code the slave sent.
    /// </summary>
    [Serializable]
    public class CoeException : Exception
    {
        /// <summary>
        /// Each CoE abort code has the KsError member of the same name suffix (errCoeToggleBit and
        /// errSdoToggleBit), whose text it shares; the numbers differ, so the match goes by name.
        /// </summary>
        public static string GetMessage(CoeError code)
        {
            KsError error;
            string name = code.ToString();
            if (name.StartsWith("errCoe") && Enum.TryParse("errSdo" + name.Substring(6), out error))
                return KsException.GetMessage(error);
            return "Unknown Error code: " + code.ToString("X");
        }

        public CoeException(string command, CoeError error)
            : base(command + ": " + GetMessage(error))
        {
            Error = error;
        }

        public CoeError Error { get; set; }
    }

    /// <summary>
    /// A FoE file transfer the slave refused; Error is the error code the slave sent.
    /// </summary>
    [Serializable]
    public class FoeException : Exception
    {
        public static string GetMessage(FoeError code)
        {
            switch (code)
            {
                case FoeError.errFoeNotDefined: return "FoE error: Not defined";
                case FoeError.errFoeNotFound: return "FoE error: The file was not found";
                case FoeError.errFoeAccessDenied: return "FoE error: Access denied";
                case FoeError.errFoeDiskFull: return "FoE error: The disk is full";
                case FoeError.errFoeIllegal: return "FoE error: Illegal request";
                case FoeError.errFoePacketNumberWrong: return "FoE error: Wrong packet number";
                case FoeError.errFoeAlreadyExists: return "FoE error: The file already exists";
                case FoeError.errFoeNoUser: return "FoE error: No user";
                case FoeError.errFoeBootstrapOnly: return "FoE error: Only allowed in the Bootstrap state";
                case FoeError.errFoeNotBootstrap: return "FoE error: Not allowed in the Bootstrap state";
                case FoeError.errFoeNoRights: return "FoE error: No access rights";
                case FoeError.errFoeProgramError: return "FoE error: Program error";
                case FoeError.errFoeChecksumWrong: return "FoE error: Wrong checksum";
                case FoeError.errFoeInvalidFirmware: return "FoE error: The firmware does not fit the hardware";
                case FoeError.errFoeReserved: return "FoE error: Reserved";
                case FoeError.errFoeNoFileToRead: return "FoE error: No file to read";
                case FoeError.errFoeNoFileHeader: return "FoE error: The file header is missing";
                case FoeError.errFoeFlashProblem: return "FoE error: Flash problem";
                case FoeError.errFoeFileIncompatible: return "FoE error: The file is incompatible";
                default: return "Unknown Error code: " + code.ToString("X");
            }
        }

        public FoeException(string command, FoeError error)
            : base(command + ": " + GetMessage(error))
        {
            Error = error;
        }

        public FoeError Error { get; set; }
    }
}
