/*
 * Returns only the exception's Message followed by a line terminator; inner exceptions and the
 * stack trace are left out.
 */
using System;
using System.Text;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class  ErrorMessageFormatter
    {
        public static string GetErrorMessage(Exception ex)
        {
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.AppendLine(ex.Message);
            return messageBuilder.ToString();
        }
    }
}
