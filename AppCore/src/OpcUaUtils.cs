/*
 * Reads the per-user OpcuaOperationTimeoutInMs environment variable as milliseconds, or returns
 * null when it is unset; int.Parse throws on text that isn't a number.
 */
using System;

namespace RennoLix.KINGSTAR.AppCore
{
    public class OpcUaUtils
    {
        public static int? GetOpcuaOperationTimeoutFromEnvironmentVariable()
        {
            var opcuaOperationTimeoutText = Environment.GetEnvironmentVariable("OpcuaOperationTimeoutInMs", EnvironmentVariableTarget.User);

            // if no variable this will return null

            if (opcuaOperationTimeoutText != null)
            {
                return int.Parse(opcuaOperationTimeoutText);
            }

            return null;
        }
    }
}
