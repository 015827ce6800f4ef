/*
 * Base for ESI XML types, holding raw XML text and raising change notifications for data binding.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using PropertyChanged;

#pragma warning disable 1591

namespace ESIParser
{
    /// <summary>
    /// XML base type
    /// </summary>
    [System.Serializable()]
    public class XmlType : INotifyPropertyChanged
    {

        #region Property

        [AlsoNotifyFor("Xml")]
        public string Xml { get; set; }

        #endregion

        #region INotifyProeprtyChanged member

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a setter can call this with no
        /// argument.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
