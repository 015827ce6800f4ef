/*
 * Lists the process exit codes. Codes 0 to 2 report the result of a command. The failure codes are
 * grouped by subsystem, and each stop code is 500 above its start code.
 */
using System.Linq;

namespace KINGSTAR
{
    public enum ExitCode
    {
        // results from stop/start commands
        SUCCESS = 0,
        OPERATION_FAILED = 1,
        FALSE = 2,

        NOT_A_VALID_COMMAND = 1000,
        RTX_START_FAILED    = 4000,
        RTX_STOP_FAILED     = 4500,
        KS_START_FAILED     = 5000,
        KS_STOP_FAILED      = 5500,
        PLC_START_FAILED    = 6000,
        PLC_STOP_FAILED     = 6500,
        OPCUA_START_FAILED  = 7000,
        OPCUA_STOP_FAILED   = 7500,
    };
}
