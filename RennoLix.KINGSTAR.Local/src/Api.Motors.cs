/*
 * Wraps subsystem calls for motor libraries and axes in the same three-step pattern. Each method
 * passes LockExecute a function id and three delegates: one writes arguments through SetParam, one
 * reads the reply through GetParam, and one wraps an error code. Both the writer and the reader
 * share a single MemoryOffset per call. The code repositions it by assigning Offset before reading
 * or writing at fixed byte positions. The reply positions differ between calls, so each layout
 * must match the subsystem side exactly.
 */
using RennoLix.KINGSTAR.Base;
using RennoLix.KINGSTAR.Base.Api;
using System;
using System.Linq;
using System.Text;

namespace RennoLix.KINGSTAR.Local.Api
{
    public partial class Api
    {
        /// <summary>
        /// Загружает библиотеку эмулятора указанную в MotorLibraryParam и возвращает
        /// ее ID или код ошибки.
        /// </summary>
        public KsReturn<int> LoadCustomMotorLibrary(McMotorLibraryParam MotorLibraryParam)
        {
            // Null checks run before LockExecute, so a missing parameter or path never reaches the
            // subsystem.
            if (MotorLibraryParam == null || MotorLibraryParam.FilePath == null)
                return new KsReturn<int>(KsError.errNullParameter);

            // Paths of up to 260 characters pass; a 261-character path returns errFailed.
            if (260 < MotorLibraryParam.FilePath.Length)
                return new KsReturn<int>(KsError.errFailed);

            var offset = new MemoryOffset();
            return LockExecute(KsFunctions.fctLibraryLoad,

                //Ram
                () =>
                {
                    // The ulong 16 is written at byte offset 12, followed by the path as ASCII,
                    // where any non-ASCII character becomes '?'.
                    ulong hMC_LIBRARY_EMULATION = 16;
                    offset.Offset = 12;
                    SetParam(offset, BitConverter.GetBytes(hMC_LIBRARY_EMULATION));
                    SetParam(offset, Encoding.ASCII.GetBytes(MotorLibraryParam.FilePath));
                },

                //Ksys
                () =>
                {
                    // The library id is read as a 4-byte int at byte offset 8 of the reply, with
                    // status 0.
                    offset.Offset = sizeof(ulong);
                    var result = GetParam(offset, sizeof(int));
                    return new KsReturn<int>(0, BitConverter.ToInt32(result, 0));
                },

                Err => new KsReturn<int>(Err));
        }

        /// <summary>
        /// ConfigureAxis конфигурирует указанную ось.
        /// Аргументы:
        ///     - Index, индекс оси для обновления.
        ///     - Details, детали оси.
        ///     - UseCustomMotor, использовать пользовательский двигатель.
        ///     - LibraryId, идентификатор библиотеки, которая управляет данной осью.
        /// </summary>
        public KsError ConfigureAxis(int Index, AxisDetails Details, bool UseCustomMotor, int LibraryId)
        {
            // Only Details is null-checked; a null Details.Status would throw inside the writer
            // delegate.
            if (Details == null) return KsError.errNullParameter;
            var offset = new MemoryOffset();
            return LockExecute(KsFunctions.fctConfigureAxis,

                //Ram
                () =>
                {
                    offset.Offset = sizeof(ulong);
                    SetParam(offset, BitConverter.GetBytes(Index));
                    SetParam(offset, BitConverter.GetBytes(Details.Resolution));
                    // The flag travels as a 4-byte int, 1 or 0.
                    var arg = UseCustomMotor ? 1 : 0;
                    SetParam(offset, BitConverter.GetBytes(arg));
                    SetParam(offset, BitConverter.GetBytes(LibraryId));
                    // A null name is replaced on the caller's own object, not on a copy.
                    if (Details.Status.Name == null) 
                        Details.Status.Name = "";
                    // The name is cut to at most 64 characters and zero-padded to exactly 64
                    // bytes, e.g. "Axis1" gives 5 name bytes then 59 zeros.
                    var n = 64;
                    var nameBytes = Encoding.ASCII.GetBytes(Details.Status.Name.ToCharArray(), 0, Math.Min(Details.Status.Name.Length, n));
                    var paddedName = new byte[n];
                    Array.Copy(nameBytes, paddedName, Math.Min(nameBytes.Length, n));
                    SetParam(offset, paddedName);
                    SetParam(offset, BitConverter.GetBytes(Details.Status.VendorId));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.ProductCode));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.RevisionNumber));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.SerialNumber));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.SlaveId));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.SlotId));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.PhysAddress));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.AliasAddress));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.ExplicitId));
                    // The position jumps to byte 120 (8 × 15) before the state fields, whatever
                    // the preceding writes reached.
                    offset.Offset = sizeof(ulong) * 15;
                    // Both state enums are sent as 4-byte ints.
                    SetParam(offset, BitConverter.GetBytes((int)Details.Status.State));
                    SetParam(offset, BitConverter.GetBytes((int)Details.Status.RequestedState));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.InputLength));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.OutputLength));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.CycleTime));
                    SetParam(offset, BitConverter.GetBytes(Details.Status.VariableIndexOffset));
                },

                //Ksys
                () =>
                {
                    // Nothing is read back; reaching this delegate is treated as success.
                    return KsError.errNoError;
                    
                },

                Err => Err);
        }
 
        /// <summary>
        /// Эту функцию можно использовать для запроса типа двигателя для определенной оси
        ///     имеет в настоящее время.
        /// </summary>
        /// <param name="Index">Заказанный индекс оси.</param>
        /// <returns>
        ///     Подходящий тип двигателя, если вызов завершается, или
        ///     ненулевой код ошибки.
        /// </returns>
        public KsReturn<McMotorType> GetAxisMotorType(int Index)
        {
            var offset = new MemoryOffset();
            return LockExecute(KsFunctions.fctGetAxisMotorType,

                //Ram
                () =>
            {
                // The axis index is written as a 4-byte int at byte offset 8.
                offset.Offset = sizeof(ulong);
                SetParam(offset, BitConverter.GetBytes(Index));
            },

                //Ksys
                () =>
                {
                    // The motor type is read at byte offset 12 (3 × 4) and cast directly to
                    // McMotorType, with no range check on the value.
                    offset.Offset = sizeof(int) * 3; 
                    var result = BitConverter.ToInt32(GetParam(offset, sizeof(int)), 0);
                    return new KsReturn<McMotorType>(0, (McMotorType)result);
                },

                Err => new KsReturn<McMotorType>(Err));
        }
    }
}
