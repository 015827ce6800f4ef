/*
 * Holds the current subsystem and its OPC UA client, and creates a new subsystem for a given
 * runtime instance; changes are observable.
 */
using RennoLix.KINGSTAR.Base.Class;
using System.ComponentModel;

namespace RennoLix.KINGSTAR.AppCore
{
    public interface IRuntimeSubsystemContainer : INotifyPropertyChanged
    {
        ISubsystem Subsystem { get; }
        ISubsystemOpcUaClient SubsystemOpcUaClient { get; }
        void CreateNewSubsystem(int runtimeInstance);
    }
}
