/*
 * Holds a collection of rows and rebuilds them from device details plus one extra argument whose
 * type each manager picks.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;

namespace DiagnosticTool
{
    public interface IErrorRowManager<TRow, TUpdateArg>
    {
        SmartCollection<TRow> Rows { get; }
        void UpdateRows(IEnumerable<DeviceDetails> devices, TUpdateArg arg);
    }
}
