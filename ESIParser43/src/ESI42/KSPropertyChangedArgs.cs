/*
 * Holds one PropertyChangedEventArgs per property name, created once when the class is first used
 * and then shared. Setters that raise a change notification can pass the matching field instead of
 * allocating new arguments on each change. Each field takes its event name from nameof of the
 * field itself, so the field's name is the property name that handlers receive in PropertyName.
 */
using System.ComponentModel;

namespace ESI42
{
    /// <summary>
    /// Shared event arguments of the KS device, module and PDO properties.
    /// </summary>
    internal static class KSPropertyChangedArgs
    {
        /// <summary>
        /// Renaming any field here also renames the property that its notification reports, so a
        /// field must keep the exact name of the property it stands for. A handler that matches on
        /// the name would otherwise stop seeing that property's changes.
        /// </summary>
        public static readonly PropertyChangedEventArgs AccessMode = new PropertyChangedEventArgs(nameof(AccessMode));
        public static readonly PropertyChangedEventArgs AssignmentEntry = new PropertyChangedEventArgs(nameof(AssignmentEntry));
        public static readonly PropertyChangedEventArgs BitLen = new PropertyChangedEventArgs(nameof(BitLen));
        public static readonly PropertyChangedEventArgs CycleTimeInterval = new PropertyChangedEventArgs(nameof(CycleTimeInterval));
        public static readonly PropertyChangedEventArgs DefaultPitch = new PropertyChangedEventArgs(nameof(DefaultPitch));
        public static readonly PropertyChangedEventArgs DefaultResolution = new PropertyChangedEventArgs(nameof(DefaultResolution));
        public static readonly PropertyChangedEventArgs DisplayName = new PropertyChangedEventArgs(nameof(DisplayName));
        public static readonly PropertyChangedEventArgs InputLength = new PropertyChangedEventArgs(nameof(InputLength));
        public static readonly PropertyChangedEventArgs Item = new PropertyChangedEventArgs(nameof(Item));
        public static readonly PropertyChangedEventArgs MaxPdoObjects = new PropertyChangedEventArgs(nameof(MaxPdoObjects));
        public static readonly PropertyChangedEventArgs MinimumCycleTime = new PropertyChangedEventArgs(nameof(MinimumCycleTime));
        public static readonly PropertyChangedEventArgs MopReadonly = new PropertyChangedEventArgs(nameof(MopReadonly));
        public static readonly PropertyChangedEventArgs MotionProtocol = new PropertyChangedEventArgs(nameof(MotionProtocol));
        public static readonly PropertyChangedEventArgs NotOffset = new PropertyChangedEventArgs(nameof(NotOffset));
        public static readonly PropertyChangedEventArgs OtReverse = new PropertyChangedEventArgs(nameof(OtReverse));
        public static readonly PropertyChangedEventArgs OutputLength = new PropertyChangedEventArgs(nameof(OutputLength));
        public static readonly PropertyChangedEventArgs PdoConfiguration = new PropertyChangedEventArgs(nameof(PdoConfiguration));
        public static readonly PropertyChangedEventArgs PotOffset = new PropertyChangedEventArgs(nameof(PotOffset));
        public static readonly PropertyChangedEventArgs Resolution = new PropertyChangedEventArgs(nameof(Resolution));
        public static readonly PropertyChangedEventArgs SupportedAxisModes = new PropertyChangedEventArgs(nameof(SupportedAxisModes));
    }
}
