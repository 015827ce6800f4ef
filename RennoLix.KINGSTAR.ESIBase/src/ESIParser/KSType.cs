/*
 * A serializable base that implements INotifyPropertyChanged for settings classes. Every raise
 * ends in OnPropertyChanged(PropertyChangedEventArgs), which passes this as the sender. A subclass
 * either names the property, and CallerMemberName fills the name in from the calling setter, or it
 * passes one of the shared argument objects held in the nested static classes, which saves an
 * allocation per change. The remaining methods only forward to that same path. The event's field
 * is kept out of serialization, so subscribers are not written with the object.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    /// <summary>
    /// Base of the KS* settings classes: raises PropertyChanged for the property names its
    /// subclasses pass, by name or as cached event arguments.
    /// </summary>
    [Serializable]
    public class KSType : INotifyPropertyChanged
    {
        /// <summary>
        /// The field: target puts NonSerialized on the delegate field the compiler generates for
        /// the event, since the attribute applies only to fields; a deserialized object therefore
        /// starts with no handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional Invoke reads the delegate once, so raising with no subscriber does
        /// nothing.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => PropertyChanged?.Invoke(this, eventArgs);

        /// <summary>
        /// When a property setter calls this with no argument, the compiler passes the setter's
        /// property name; for example, a call in the Name setter raises with "Name". Each call
        /// allocates new arguments, unlike the cached ones below.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// This behaves the same as OnPropertyChanged(string): the name is filled in from this
        /// method's caller and then passed on explicitly, so the inner overload's attribute does
        /// not replace it.
        /// </summary>
        protected void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(propertyName);

        /// <summary>
        /// NotifyChanged and NotifyChange are both plain aliases of
        /// OnPropertyChanged(PropertyChangedEventArgs).
        /// </summary>
        protected void NotifyChanged(PropertyChangedEventArgs eventArgs) => OnPropertyChanged(eventArgs);

        protected void NotifyChange(PropertyChangedEventArgs eventArgs) => OnPropertyChanged(eventArgs);

        /// <summary>
        /// Event arguments of the entry and access-mode properties.
        /// </summary>
        protected static class PropertyNames
        {
            /// <summary>
            /// Each argument object is created once and shared by every raiser. Because nameof
            /// yields the field's own name, PropertyName always equals the field name (BitLen gives
            /// "BitLen"). A listener reacts only if the raising property bears that same name.
            /// </summary>
            public static readonly PropertyChangedEventArgs BitLen = new PropertyChangedEventArgs(nameof(BitLen));
            public static readonly PropertyChangedEventArgs Dir = new PropertyChangedEventArgs(nameof(Dir));
            public static readonly PropertyChangedEventArgs Entry = new PropertyChangedEventArgs(nameof(Entry));
            public static readonly PropertyChangedEventArgs Index = new PropertyChangedEventArgs(nameof(Index));
            public static readonly PropertyChangedEventArgs IndexText = new PropertyChangedEventArgs(nameof(IndexText));
            public static readonly PropertyChangedEventArgs Name = new PropertyChangedEventArgs(nameof(Name));
            public static readonly PropertyChangedEventArgs Offset = new PropertyChangedEventArgs(nameof(Offset));
            public static readonly PropertyChangedEventArgs SubIndex = new PropertyChangedEventArgs(nameof(SubIndex));
            /// <summary>
            /// PropertyName is the literal short name as written, for example "PV" for the PV
            /// field.
            /// </summary>
            public static readonly PropertyChangedEventArgs P = new PropertyChangedEventArgs(nameof(P));
            public static readonly PropertyChangedEventArgs V = new PropertyChangedEventArgs(nameof(V));
            public static readonly PropertyChangedEventArgs T = new PropertyChangedEventArgs(nameof(T));
            public static readonly PropertyChangedEventArgs PV = new PropertyChangedEventArgs(nameof(PV));
            public static readonly PropertyChangedEventArgs VP = new PropertyChangedEventArgs(nameof(VP));
            public static readonly PropertyChangedEventArgs PVT = new PropertyChangedEventArgs(nameof(PVT));
            public static readonly PropertyChangedEventArgs VPT = new PropertyChangedEventArgs(nameof(VPT));
        }

        /// <summary>
        /// Event arguments of the PDO and applied-entry properties.
        /// </summary>
        protected static class KSEntryValues
        {
            /// <summary>
            /// This class repeats all eight names of PropertyNames (BitLen, Dir, Entry, Index,
            /// IndexText, Name, Offset, SubIndex). The duplicates are separate objects with equal
            /// PropertyName, so listeners see no difference whichever class a subclass uses.
            /// </summary>
            public static readonly PropertyChangedEventArgs AccessModeSm = new PropertyChangedEventArgs(nameof(AccessModeSm));
            public static readonly PropertyChangedEventArgs AppliedBitLen = new PropertyChangedEventArgs(nameof(AppliedBitLen));
            public static readonly PropertyChangedEventArgs AppliedEntries = new PropertyChangedEventArgs(nameof(AppliedEntries));
            public static readonly PropertyChangedEventArgs BitLen = new PropertyChangedEventArgs(nameof(BitLen));
            public static readonly PropertyChangedEventArgs CorrectedBitLen = new PropertyChangedEventArgs(nameof(CorrectedBitLen));
            public static readonly PropertyChangedEventArgs DataType = new PropertyChangedEventArgs(nameof(DataType));
            public static readonly PropertyChangedEventArgs DefaultEntries = new PropertyChangedEventArgs(nameof(DefaultEntries));
            public static readonly PropertyChangedEventArgs DefaultSm = new PropertyChangedEventArgs(nameof(DefaultSm));
            public static readonly PropertyChangedEventArgs Dir = new PropertyChangedEventArgs(nameof(Dir));
            public static readonly PropertyChangedEventArgs EntriesCorrection = new PropertyChangedEventArgs(nameof(EntriesCorrection));
            public static readonly PropertyChangedEventArgs EntriesSelection = new PropertyChangedEventArgs(nameof(EntriesSelection));
            public static readonly PropertyChangedEventArgs Entry = new PropertyChangedEventArgs(nameof(Entry));
            public static readonly PropertyChangedEventArgs ExcludePdos = new PropertyChangedEventArgs(nameof(ExcludePdos));
            public static readonly PropertyChangedEventArgs ExcludedFromDriveChannel = new PropertyChangedEventArgs(nameof(ExcludedFromDriveChannel));
            public static readonly PropertyChangedEventArgs ExcludedSmSingleValue = new PropertyChangedEventArgs(nameof(ExcludedSmSingleValue));
            public static readonly PropertyChangedEventArgs ExcludedSms = new PropertyChangedEventArgs(nameof(ExcludedSms));
            public static readonly PropertyChangedEventArgs Fixed = new PropertyChangedEventArgs(nameof(Fixed));
            public static readonly PropertyChangedEventArgs Index = new PropertyChangedEventArgs(nameof(Index));
            public static readonly PropertyChangedEventArgs IndexText = new PropertyChangedEventArgs(nameof(IndexText));
            public static readonly PropertyChangedEventArgs IsAppliedEntriesRead = new PropertyChangedEventArgs(nameof(IsAppliedEntriesRead));
            public static readonly PropertyChangedEventArgs IsDefaultEntriesRead = new PropertyChangedEventArgs(nameof(IsDefaultEntriesRead));
            public static readonly PropertyChangedEventArgs IsManualEntriesRead = new PropertyChangedEventArgs(nameof(IsManualEntriesRead));
            public static readonly PropertyChangedEventArgs Mandatory = new PropertyChangedEventArgs(nameof(Mandatory));
            public static readonly PropertyChangedEventArgs ManualEntries = new PropertyChangedEventArgs(nameof(ManualEntries));
            public static readonly PropertyChangedEventArgs ManualSm = new PropertyChangedEventArgs(nameof(ManualSm));
            public static readonly PropertyChangedEventArgs MaxEntryCount = new PropertyChangedEventArgs(nameof(MaxEntryCount));
            public static readonly PropertyChangedEventArgs Name = new PropertyChangedEventArgs(nameof(Name));
            public static readonly PropertyChangedEventArgs Offset = new PropertyChangedEventArgs(nameof(Offset));
            public static readonly PropertyChangedEventArgs SubIndex = new PropertyChangedEventArgs(nameof(SubIndex));
            public static readonly PropertyChangedEventArgs Virtual = new PropertyChangedEventArgs(nameof(Virtual));
        }

        /// <summary>
        /// Event arguments of the hex list's properties.
        /// </summary>
        protected static class KSHexListValues
        {
            /// <summary>
            /// Because these caches are protected nested classes, they can be reached only from
            /// KSType and its subclasses.
            /// </summary>
            public static readonly PropertyChangedEventArgs Items = new PropertyChangedEventArgs(nameof(Items));
            public static readonly PropertyChangedEventArgs Values = new PropertyChangedEventArgs(nameof(Values));
        }
    }
}
