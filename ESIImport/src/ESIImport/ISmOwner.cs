using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ESIImport
{
    /// <summary>
    /// Contract to provide an owner with sm elements
    /// </summary>
    public interface ISmOwner : INotifyPropertyChanged
    {
        /// <summary>
        /// All sm element collection. NOTE that the count in this collection could differ from the total of the Rx sm element collection and Tx sm element collection
        /// since the sm element serving both dir is counted 1.
        /// </summary>
        SmartCollection<ISmModel> Sms { get; }
        /// <summary>
        /// Whether there is any sm element serving both dir
        /// </summary>
        bool IsMultipleIoSm { get; }
        /// <summary>
        /// Gets sm element collection by dir
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        IEnumerable<ISmModel> GetSms(PdoDir dir);
    }
}
