using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ESIParser43
{
    /// <summary>
    /// Wraps one string. With no XML attributes on it, ParentGroup is serialized as a child
    /// element, and it is left out when null.
    /// </summary>
    [Serializable]
    public class ParentGroupType : INotifyPropertyChanged
    {
        private static readonly PropertyChangedEventArgs PropertyChangedEventArgsParentGroup = new PropertyChangedEventArgs("ParentGroup");

        private string _parentGroup;

        public string ParentGroup
        {
            get
            {
                return this._parentGroup;
            }
            set
            {
                // Ordinal comparison is case-sensitive and null equals only null, so "a" to "A" or
                // null to "" both notify.
                if (System.String.Equals(this._parentGroup, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this._parentGroup = value;
                this.NotifyPropertyChanged(ParentGroupType.PropertyChangedEventArgsParentGroup);
                this.OnNotifyPropertyChanged(); //^= "ParentGroup"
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
