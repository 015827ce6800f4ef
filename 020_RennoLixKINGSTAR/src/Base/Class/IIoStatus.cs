// Moved from 013's src/Class/IIoStatus.cs into the Base library, where callers name it.
using System.ComponentModel;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// Each uint holds one bit per digital channel.
    /// </summary>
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
