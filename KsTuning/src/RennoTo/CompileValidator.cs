/*
 * Checks a PLC variable's type and bit range before it is bound to an IO point, returning
 * KValidationError values instead of throwing.
 */
using KScope;
using System;
using System.Collections.Generic;
using KsLanguage;

namespace KsTuning.RennoTo
{
    public class CompileValidator
    {
        /// <summary>
        /// An empty list means the type is allowed; otherwise the list holds one Error, rejecting
        /// AXIS_REF and IO_REF by type name and strings by IEC type.
        /// </summary>
        public static List<KValidationError> ValidateVarTypeForIoVar(IPlcVar variable)
        {
            var errors = new List<KValidationError>();

            var varNotValid = string.Format(LAN.VAR_NOT_VALID, variable.Name);

            if (variable.Type == "AXIS_REF" || variable.Type == "IO_REF" ||
                variable.GetIecType() == IEC_Type.STRING)
            {
                errors.Add(create(ValidationErrorType.Error, string.Format("{0} {1}", varNotValid, LAN.VAR_TYPE_NOT_ALLOWED_FOR_IO)));
            }

            return errors;
        }

        /// <summary>
        /// End is a zero-based bit index: with ioBitLength 8, End 7 passes and End 8 yields a
        /// Warning. Message starts null, so += leaves just the formatted text; null is returned
        /// when the range fits.
        /// </summary>
        public static KValidationError? ValidateRangeForIoVar(BitRange range, uint ioBitLength)
        {
            if (range.End >= ioBitLength)
            {
                var error = new KValidationError();
                error.Message += string.Format("({0}) {1} - {2}", LAN.EXCEED_LENGTH, range.Start, range.End);
                error.Type = ValidationErrorType.Warning;
                return error;
            }

            return null;
        }

        private static KValidationError create(ValidationErrorType type, string message)
        {
            return new KValidationError(type, message);
        }
    }
}
