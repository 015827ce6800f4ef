/*
 * Static checks for PLC variables bound to I/O. One check rejects variable types that cannot map
 * onto I/O data. The other flags a bit range that runs past the I/O length.
 */
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    
    public class CompileValidator
    {
        public static List<KValidationError> ValidateVarTypeForIoVar(IPlcVar variable)
        {
            var errors = new List<KValidationError>();

            var validateMsg = string.Format(LAN.VAR_NOT_VALID, variable.Name);

            // AXIS_REF, IO_REF and any STRING type each give one Error; every other type gives an
            // empty list.
            if (variable.Type == "AXIS_REF" || variable.Type == "IO_REF" ||
                variable.GetIecType() == IEC_Type.STRING)
            {
                errors.Add(create(ValidationErrorType.Error, validateMsg + " " + KsLanguage.LAN.VAR_TYPE_NOT_ALLOWED_FOR_IO));
            }            

            return errors;
        }

        /// <summary>
        /// Bits count from 0, so for a 16-bit I/O the last allowed End is 15, and End 16 returns a
        /// Warning; Start is not checked.
        /// </summary>
        public static KValidationError? ValidateRangeForIoVar(BitRangeData range, uint ioBitLength)
        {
            //check int bit range
            if (range.End >= ioBitLength)
            {
                var msg = new KValidationError();
                // A default struct starts with a null Message, and += with a string yields just
                // that string.
                msg.Message += string.Format("({0}) {1} - {2}", LAN.EXCEED_LENGTH, range.Start, range.End);
                msg.Type = ValidationErrorType.Warning;
                return msg;
            }

            return null;
        }

        private static KValidationError create(ValidationErrorType type, string message)
        {
            return new KValidationError(type, message);
        }
    }

    public struct KValidationError
    {
        public KValidationError(ValidationErrorType type, string message)
        {
            Type = type;
            Message = message;
        }

        public ValidationErrorType Type { get; set; }
        public string Message { get; set; }
    }
}
