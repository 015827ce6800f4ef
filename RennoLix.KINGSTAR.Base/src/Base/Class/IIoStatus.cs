/*
 * Holds an axis's digital inputs and outputs as two writable uint words.
 */
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface IIoStatus : INotifyPropertyChanged
    {
        uint DigitalInputs
        {
            get; set;
        }

        uint DigitalOutputs
        {
            get; set;
        }
    }
}
