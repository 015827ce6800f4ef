/*
 * Declares a contract for reading an entry's header information object.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;
using log4net;
using MvvmValidation;

namespace ESIImport
{
    public interface IEntryHeaderInfoGetter
    {
        EntryHeaderInfo Info { get; }
    }
}
