/*
 * Base of replacement rows. It holds a Replace flag the user toggles and the ImportItem the row
 * belongs to. Each raises property-changed only when its value actually changes.
 */
using ESIParser;
using RennoLix.KINGSTAR.AppCore;

namespace ESIImport
{
    public class Replacement : PropertyChangedBase
    {
        private bool _replace;
        private ImportItem _item;

        public bool Replace
        {
            get { return _replace; }
            set
            {
                if (_replace == value)
                {
                    return;
                }

                _replace = value;
                RaisePropertyChanged(nameof(Replace));
            }
        }

        /// <summary>
        /// Only derived classes can set this, which they do in their constructors.
        /// </summary>
        public ImportItem Item
        {
            get { return _item; }
            protected set
            {
                // The static object.Equals accepts null on either side, so clearing or first
                // setting the item works.
                if (Equals(_item, value))
                {
                    return;
                }

                _item = value;
                RaisePropertyChanged(nameof(Item));
            }
        }
    }
}
