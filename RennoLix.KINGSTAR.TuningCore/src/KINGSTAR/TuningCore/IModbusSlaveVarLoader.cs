/*
 * Loads Modbus slave variables from the global variables in one parameterless call.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IModbusSlaveVarLoader
    {
        void LoadVariablesFromGlobalVariables();
    }
}
