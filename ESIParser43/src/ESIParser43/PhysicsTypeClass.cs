using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ESIParser43
{
    /// <summary>
    /// Wraps one string written as the Physics attribute. A null value is left out of the XML.
    /// </summary>
    [Serializable]
    public class PhysicsTypeClass : INotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsPhysics = new PropertyChangedEventArgs("Physics");

        private string _physics;

        [XmlAttribute]
        public string Physics
        {
            get
            {
                return this._physics;
            }
            set
            {
                // Ordinal comparison, so case changes notify and null matches only null. Handlers
                // receive each real change twice.
                if (System.String.Equals(this._physics, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._physics = value;
                this.NotifyPropertyChanged(PhysicsTypeClass.PropertyChangedEventArgsPhysics);
                this.OnNotifyPropertyChanged(); //^= "Physics"
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // This method is called by the Set accessor of each property.
        // The CallerMemberName attribute that is applied to the optional propertyName
        // parameter causes the property name of the caller to be substituted as an argument.
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, new PropertyChangedEventArgs(propertyName)); }
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = this.PropertyChanged;
            if (handler != null) { handler(this, eventArgs); }
        }
    }
}
