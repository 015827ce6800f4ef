/*
 * Builds a subsystem and its OPC UA client together for a runtime instance and returns them as a
 * tuple.
 */
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.AppCore
{
    public interface ISubsystemFactory
    {
        (ISubsystem, ISubsystemOpcUaClient) CreateSubsystem(int runtimeInstance);
    }
}
