using System;

namespace RennoLix.KINGSTAR.Base.Class {
    /// <summary>Class to configured the trigger source</summary>
    public class TriggerSource {
        /// <summary>The source object type, which can be: triggerIoInput (Fast IO), triggerIoOutput (Fast IO), triggerMotion (Motion profile), triggerUserVariable (User variable) or triggerEtherCatIO (PDO).</summary>
        public McTriggerSourceType SourceType { get; set; }
        /// <summary>The type of check to be made on the source, that can by: triggerOnGreater (check if the source is greater than or equal to the value), triggerOnLower (Check if the source is lower than or equal to the value) or triggerOnBitEdge (Check on a bit edge change from low level to high level).</summary>
        public McTriggerType Type { get; set; }
        /// <summary>The value to use with the source check. Only used when SourceType is triggerUserVariable.</summary>
        public double Value { get; set; }
        /// <summary>Selects the source to be used for the check. It should be <see langword="null"/> or a <see cref="KsCommand"/> (value = triggerMotion) or a <see cref="UserVariable{X}"/> (value = triggerUserVariable).</summary>
        public object SourceHandle { get; set; }
        /// <summary>The index of the object in the case of a Fast IO or EtherCAT I/O source.</summary>
        public int SourceIndex { get; set; }
        /// <summary>The bit configuration offset in the case of a Fast IO or EtherCAT I/O source.</summary>
        public int SourceBitOffset { get; set; }
        /// <summary>The type of the fast io or ethercat i/o source.</summary>
        public KsLogDataType DataType { get; set; }
        /// <summary>Selects the axis or group of axis variable source to use for the check.</summary>
        public McTriggerVariableType Variable { get; set; }
        /// <summary>
        /// Copies device state into this object but keeps the current SourceHandle wrapper when it
        /// already points at the same device handle or variable id, so callers keep their
        /// reference.
        /// </summary>
        internal void Update(RennoLix.KINGSTAR.Base.Api.McTriggerSource source, object sourceObject) {
            SourceType = source.SourceType;
            Type = source.Type;
            Value = source.Value;
            // A device handle of 0 means the trigger has no source object.
            if (source.SourceHandle == 0) {
                SourceHandle = null;
            }
            else if (SourceHandle == null) {
                SourceHandle = sourceObject;
            }
            else {
                // The new wrapper is taken when the type differs or when the command handle
                // changed.
                if (source.SourceType == McTriggerSourceType.triggerMotion) {
                    if (SourceHandle.GetType() != typeof(KsCommand)
                    || (SourceHandle as KsCommand)._status.Handle != (sourceObject as KsCommand)._status.Handle) {
                        SourceHandle = sourceObject;
                    }
                }
                if (source.SourceType == McTriggerSourceType.triggerUserVariable) {
                    // The check uses the exact type, so a UserVariable<T> stored here never equals
                    // typeof(UserVariable) and is always replaced by sourceObject.
                    if (SourceHandle.GetType() != typeof(UserVariable)
                    || (SourceHandle as UserVariable).variable.Id != (sourceObject as UserVariable).variable.Id) {
                        SourceHandle = sourceObject;
                    }
                }
            }
            SourceIndex = source.SourceIndex;
            SourceBitOffset = source.SourceBitOffset;
            DataType = source.DataType;
            Variable = source.Variable;
        }
        /// <summary>
        /// Builds the API structure; SourceHandle becomes the command handle or the variable id,
        /// and 0 when it is null.
        /// </summary>
        internal Api.McTriggerSource Get() {
            Api.McTriggerSource result = new Api.McTriggerSource();
            result.SourceType = SourceType;
            result.Type = Type;
            result.Value = Value;
            if (SourceHandle == null) {
                result.SourceHandle = 0;
            }
            else {
                // For source types other than motion and user variable, a non-null SourceHandle is
                // not written out, so the field keeps its default value.
                if (SourceType == McTriggerSourceType.triggerMotion) {
                    result.SourceHandle = (SourceHandle as KsCommand)._status.Handle;
                }
                if (SourceType == McTriggerSourceType.triggerUserVariable) {
                    result.SourceHandle = (SourceHandle as UserVariable).variable.Id;
                }
            }
            result.SourceIndex = SourceIndex;
            result.SourceBitOffset = SourceBitOffset;
            result.DataType = DataType;
            result.Variable = Variable;
            return result;
        }
    }
}
