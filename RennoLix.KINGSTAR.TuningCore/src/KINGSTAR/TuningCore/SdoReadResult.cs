using System.Collections.Generic;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Outcome of reading an SDO value: no error, the runtime's error, or an exception's text.
    /// </summary>
    public class SdoReadResult
    {
        public SdoReadResult(KsError error)
        {
            Error = error;
            ErrorList = error == KsError.errNoError ? new List<string>() : new List<string> { error.ToTranslation() };
        }

        public SdoReadResult(string errorMessage)
        {
            Error = KsError.errNoError;
            ErrorList = new List<string> { errorMessage };
        }

        public KsError Error { get; }
        public List<string> ErrorList { get; }
        public bool IsSuccess => ErrorList.Count == 0;
    }
}
