/*
 * Mutable value pairing a severity with message text; a default-constructed instance has a null
 * Message.
 */
using System;

namespace KsTuning.RennoTo
{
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
