/*
 * Wraps the CoE collection of a module mailbox and exposes its first entry as CoeInstance and that
 * entry's presence as IsCoeSupported; XmlSerializer skips both. Setting either derived property
 * replaces the whole CoE collection through the CoE setter, which announces all three names. The
 * derived setters then announce their own names again.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace ESIParser
{
    [Serializable]
    public class ModuleTypeMailbox : INotifyPropertyChanged
    {
        private ObservableCollection<ModuleMailboxCoE> _CoE;

        [XmlIgnore]
        [DatIgnore()]
        public ModuleMailboxCoE CoeInstance
        {
            get { return CoE?.FirstOrDefault(); }
            set
            {
                if (Equals(CoeInstance, value))
                    return;

                // A null value leaves an empty collection rather than null. Any entries beyond the
                // first are dropped: CoE [A, B] set to C becomes [C].
                if (value == null)
                    this.CoE = new ObservableCollection<ModuleMailboxCoE>();
                else
                    this.CoE = new ObservableCollection<ModuleMailboxCoE>() { value };
                OnNotifyPropertyChanged(nameof(IsCoeSupported));
                OnNotifyPropertyChanged();
            }
        }

        [XmlIgnore()]
        [DatIgnore()]
        public bool IsCoeSupported
        {
            // True only when CoE exists and its first item is non-null; a null or empty CoE gives
            // false.
            get { return CoeInstance != null; }
            set
            {
                if (IsCoeSupported == value)
                    return;

                if (value && CoeInstance == null)
                    CoeInstance = new ModuleMailboxCoE();

                // Clearing goes through CoeInstance, so CoE becomes an empty collection rather
                // than null.
                if (!value && CoeInstance != null)
                    CoeInstance = null;

                OnNotifyPropertyChanged();
            }
        }

        

        [XmlElement(IsNullable = true)]
        public ObservableCollection<ModuleMailboxCoE> CoE
        {
            get { return this._CoE; }
            set
            {
                // ObservableCollection does not override Equals, so any newly built collection
                // counts as a change, even one with the same items.
                if (Equals(_CoE, value))
                    return;

                this._CoE = value;
                OnNotifyPropertyChanged(nameof(CoeInstance));
                OnNotifyPropertyChanged(nameof(IsCoeSupported));
                OnNotifyPropertyChanged();
            }
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnNotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
