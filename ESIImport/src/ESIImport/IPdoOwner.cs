using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;

namespace ESIImport
{
    /// <summary>
    /// Provides an owner with Rx/Tx pdo
    /// </summary>
    public interface IPdoOwner : IPdoAssignRequester
    {
        /// <summary>
        /// Rx pdo collection
        /// </summary>
        SmartCollection<IPdoModel> RxPdos { get; }
        /// <summary>
        /// Tx pdo collection
        /// </summary>
        SmartCollection<IPdoModel> TxPdos { get; }

        /// <summary>
        /// Returns Rx/Tx pdo collection
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        SmartCollection<IPdoModel> GetPdos(PdoDir dir);
        /// <summary>
        /// Returns every Rx and Tx pdo collection
        /// </summary>
        /// <returns></returns>
        IEnumerable<IPdoModel> GetPdos();
    }
}
