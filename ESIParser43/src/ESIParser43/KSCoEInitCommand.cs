using System;

namespace ESIParser
{
    /// <summary>
    /// CoE init command that also carries an access mode. Every other field is copied from an
    /// existing CoEInitCmd by the converting constructor.
    /// </summary>
    public class KSCoEInitCommand : CoEInitCmd
    {
        public int AccessMode
        {
            get => _accessMode;
            set
            {
                if (_accessMode == value)
                {
                    return;
                }

                _accessMode = value;
                OnPropertyChanged(nameof(AccessMode));
                OnNotifyPropertyChanged(nameof(AccessMode));
            }
        }

        /// <summary>
        /// Starts at -1, so an instance built with the parameterless constructor holds -1 until
        /// AccessMode is assigned.
        /// </summary>
        private int _accessMode = -1;

        /// <summary>
        /// The slot whose module the command was merged from; -1 for the device's own commands.
        /// Neither written to the XML nor to the data file.
        /// </summary>
        [DatIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public int KSFromSlotIndex { get; set; } = -1;

        public KSCoEInitCommand() { }

        /// <summary>
        /// Makes a shallow copy of cmd's fields. Data keeps whatever reference cmd holds, and a
        /// null cmd throws on the first member read.
        /// </summary>
        public KSCoEInitCommand(CoEInitCmd cmd, int accessMode = -1)
        {
            // Raises both change events, unless accessMode equals the starting -1.
            AccessMode = accessMode;
            CompleteAccess = cmd.CompleteAccess;
            Fixed = cmd.Fixed;
            OverwrittenByModule = cmd.OverwrittenByModule;
            Comment = cmd.Comment;
            Data = cmd.Data;
            Index = cmd.Index;
            SubIndex = cmd.SubIndex;
            Transition = cmd.Transition;
        }
    }
}
