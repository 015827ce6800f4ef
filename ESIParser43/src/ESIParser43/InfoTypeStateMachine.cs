/*
 * Pairs a behavior object and a timeout object for the state machine description; each is replaced
 * as a whole and announced through PropertyChanged when the instance changes.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser
{
    [Serializable]
    public class InfoTypeStateMachine : INotifyPropertyChanged
    {
        #region [public] event

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        private InfoTypeStateMachineBehavior _Behavior;
        private StateMachineTimeout _Timeout;

        public InfoTypeStateMachineBehavior Behavior
        {
            get
            {
                return _Behavior;
            }
            set
            {
                // A reference check via object.Equals unless the type overrides Equals; changing
                // flags inside the existing Behavior raises events on that object, not here.
                if ((object.Equals(this._Behavior, value) != true))
                {
                    _Behavior = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Behavior");
                }
            }
        }
        public StateMachineTimeout Timeout
        {
            get
            {
                return _Timeout;
            }
            set
            {
                // Timeout is never created here, so it stays null until it is assigned or read
                // from XML.
                if ((object.Equals(this._Timeout, value) != true))
                {
                    _Timeout = value;
                    // WPF의 경우 Data Binding을 위해서 별도로 OnNotifyPropertyChanged을 호출함.
                    OnNotifyPropertyChanged("Timeout");
                }
            }
        }
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
