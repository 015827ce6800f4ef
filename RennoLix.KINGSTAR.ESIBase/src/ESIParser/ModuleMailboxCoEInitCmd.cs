/*
 * Wraps one mailbox CoE init command and raises PropertyChanged when its main properties change.
 * The nested Data and Index objects carry the payload bytes, the adapt flag, the object index and
 * the slot dependency. XML-ignored convenience properties read these with fallbacks when the
 * objects are missing, and create them on demand when a meaningful value is written. ToKsInitCmd
 * copies the values into a CoEInitCmd wrapped in a KSCoEInitCommand, and it needs Index to be set
 * first.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using ESIBase;
using RennoLix.KINGSTAR.AppCore;
using Newtonsoft.Json;

namespace ESIParser
{
    [Serializable]
    public class ModuleMailboxCoEInitCmd : INotifyPropertyChanged, ICoEInitCmd
    {
        #region Backing Values

        /// <summary>
        /// Transition and Comment start as empty strings rather than null, so comparisons and
        /// ToString see "" on a new command.
        /// </summary>
        private string _transition = "";
        private bool _completeAccess;
        private bool _fixed;
        private CoEInitCmdData _data;
        private ModuleMailboxCoEInitCmdIndex _index;
        private uint _subIndex;
        private string _comment = "";

        #endregion

        #region ESI Parser

        /// <summary>
        /// Returns false when Index is null, so a command without an index never reports a
        /// slot-group dependency.
        /// </summary>
        public bool IndexDependOnSlotGroup => Index?.DependOnSlotGroup ?? false;

        /// <summary>
        /// (Serialisation convenience method) 
        /// </summary>
        [DatIgnore]
        [XmlIgnore]
        public ObservableCollection<byte> CommandData
        {
            // When Data or its byte list is missing, the getter returns a new empty collection on
            // every call, so changes made to that collection are not kept.
            get { return Data?.Data ?? new ObservableCollection<byte>(); }
            set
            {
                // ObservableCollection keeps reference equality, and the fallback above is a fresh
                // instance, so this early return fires only when the same stored collection is
                // assigned again.
                if (Equals(CommandData, value)) return;

                // A non-empty value creates Data as needed and stores the collection. An empty
                // value is stored only when Data and its byte list already exist, so clearing
                // never creates Data.
                if(value.Get().Any())
                {
                    if(Data == null) Data = new CoEInitCmdData();
                    if(Data.Data == null) Data.Data = new ObservableCollection<byte>();
                    Data.Data = value;
                }
                else
                {
                    if(Data?.Data != null) Data.Data = value;
                }
            }
        }

        /// <summary>
        /// (Serialisation convenience method) 
        /// </summary>
        [DatIgnore]
        [XmlIgnore]
        public bool Adapt
        {
            get { return Data?.AdaptAutomatically ?? false; }
            set
            {
                if (Adapt == value) return;

                // Setting true creates Data if it is missing. Setting false only touches an
                // existing Data whose flag is true, so turning Adapt off never allocates.
                if(value)
                {
                    if(Data == null) Data = new CoEInitCmdData();
                    Data.AdaptAutomatically = true;
                }
                else
                {
                    if(Data?.AdaptAutomatically ?? false) Data.AdaptAutomatically = false;
                }
            }
        }

        /// <summary>
        /// (Serialisation convenience method) 
        /// </summary>
        [DatIgnore]
        [XmlIgnore]
        uint ICoEInitCmd.Index
        {
            get { return Index?.Index ?? 0; }
            set
            {
                // When Index is null the lifted comparison is false, so even writing 0 creates a
                // ModuleMailboxCoEInitCmdIndex before the value is stored.
                if (Index?.Index == value) return;
                if(Index == null) Index = new ModuleMailboxCoEInitCmdIndex();
                Index.Index = value;
            }
        }

        [DatIgnore]
        [XmlIgnore]
        public bool IndexDependOnSlot
        {
            get { return Index?.DependOnSlot ?? false; }
            set
            {
                if (IndexDependOnSlot == value) return;

                // Follows the same pattern as Adapt: true allocates Index if needed, and false
                // only clears an existing true flag.
                if(value)
                {
                    if(Index == null) Index = new ModuleMailboxCoEInitCmdIndex();
                    Index.DependOnSlot = true;
                }
                else
                {
                    if(Index?.DependOnSlot ?? false) Index.DependOnSlot = false;
                }
            }
        }

        private int _ksFromSlotIndex = -1;

        [DatIgnore]
        [XmlIgnore]
        public int KSFromSlotIndex
        {
            get { return _ksFromSlotIndex; }
            set
            {
                if (_ksFromSlotIndex == value) return;
                _ksFromSlotIndex = value;
            }
        }

        [XmlAttribute]
        public bool CompleteAccess
        {
            get { return _completeAccess; }
            set
            {
                if (_completeAccess == value)
                {
                    return;
                }

                _completeAccess = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        /// This flag is to mark an init command fixed so that the command cannot be modified by a user.
        /// </summary>
        [XmlAttribute]
        public bool Fixed
        {
            get { return _fixed; }
            set
            {
                if (_fixed == value)
                {
                    return;
                }

                _fixed = value;
                OnNotifyPropertyChanged();
            }
        }

        public CoEInitCmdData Data
        {
            get { return _data; }
            set
            {
                // Replacing Data raises PropertyChanged. Writes made through CommandData or Adapt
                // to an existing Data change only that object and raise nothing here.
                if (Equals(_data, value))
                {
                    return;
                }

                _data = value;
                OnNotifyPropertyChanged();
            }
        }

        public ModuleMailboxCoEInitCmdIndex Index
        {
            get { return _index; }
            set
            {
                if (Equals(_index, value))
                {
                    return;
                }

                _index = value;
                OnNotifyPropertyChanged();
            }
        }

        public uint SubIndex
        {
            get { return _subIndex; }
            set
            {
                if (_subIndex == value)
                    return;

                _subIndex = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Transition
        {
            get { return _transition; }
            set
            {
                if (string.Equals(_transition, value))
                {
                    return;
                }

                _transition = value;
                OnNotifyPropertyChanged();
            }
        }

        public string Comment
        {
            get { return _comment; }
            set
            {
                if (string.Equals(_comment, value))
                {
                    return;
                }

                _comment = value;
                OnNotifyPropertyChanged();
            }
        }

        #endregion

        public override string ToString()
        {
            // Formats as the index hex text, a colon, the subindex, a space and the comment. A
            // null Index prints as the hex text of 0.
            return $"{(Index?.Index ?? 0).ToUiHexText()}:{SubIndex} {Comment}";
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// CallerMemberName fills in the calling property's name. The handler is copied to a local
        /// first, so an unsubscribe between the null check and the call cannot leave a null
        /// delegate.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
           
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public KSCoEInitCommand ToKsInitCmd()
        {
            // Index.Index is read without a null check, so calling this with a null Index throws
            // NullReferenceException. DependOnSlot, DependOnSlotGroup and KSFromSlotIndex are not
            // carried over.
            var initCmd = new CoEInitCmd
            {
                CompleteAccess = CompleteAccess,
                Fixed = Fixed,
                Comment = Comment,
                Data = Data,
                Index = Index.Index,
                SubIndex = SubIndex,
                Transition = Transition
            };

            return new KSCoEInitCommand(initCmd);
        }
    }
}
