/*
 * Holds four diagnostic flag values, one string and three integers, as a bindable, serializable
 * object. Each property setter stores the value and then raises PropertyChanged with the
 * property's name through OnNotifyPropertyChanged. A bound view therefore refreshes after every
 * assignment, even one that repeats the current value.
 */
namespace ESIParser
{
    using System;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Xml.Serialization;

    [Serializable()]
    public class DiagMessageFlags : INotifyPropertyChanged
    {

        /// <summary>
        /// Null until DiagClass is set; the three integer fields start at 0.
        /// </summary>
        private string _diagClass;

        private int _diagReaction;

        private int _diagReset;

        private int _diagType;

        public string DiagClass
        {
            get
            {
                return this._diagClass;
            }
            set
            {
                this._diagClass = value;
                // The literal must match the property name exactly, because listeners find the
                // changed property by this string.
                OnNotifyPropertyChanged("DiagClass");
            }
        }

        public int DiagReaction
        {
            get
            {
                return this._diagReaction;
            }
            set
            {
                this._diagReaction = value;
                OnNotifyPropertyChanged("DiagReaction");
            }
        }

        public int DiagReset
        {
            get
            {
                return this._diagReset;
            }
            set
            {
                this._diagReset = value;
                OnNotifyPropertyChanged("DiagReset");
            }
        }

        public int DiagType
        {
            get
            {
                return this._diagType;
            }
            set
            {
                this._diagType = value;
                OnNotifyPropertyChanged("DiagType");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The CallerMemberName default applies only when a caller leaves out the argument; every
        /// setter here passes the name explicitly.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {

            // Copying the delegate to a local first means a subscriber removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
