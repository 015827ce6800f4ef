/*
 * Holds one sensor input's configuration in memory: a bit offset, enable and invert flags, and an
 * owning IModule. Each value is stored in a field and reported through RaisePropertyChanged only
 * when it differs from the current one.
 */
using RennoLix.KINGSTAR.Base.Class;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Class;

namespace KsTuning
{
    public class SensorImpl : PropertyChangedBase, ISensor
    {
        private int bitOffset;
        private bool enable;
        private bool invert;
        private IModule module;

        public int BitOffset
        {
            get { return bitOffset; }
            set
            {
                if (bitOffset == value)
                    return;

                bitOffset = value;
                // BitOffset and Enable pass their names as string literals, unlike Invert and
                // Module, so renaming either property means updating the literal to keep the
                // notified name matching.
                RaisePropertyChanged("BitOffset");
            }
        }

        public bool Enable
        {
            get { return enable; }
            set
            {
                if (enable == value)
                    return;
                enable = value;
                RaisePropertyChanged("Enable");
            }
        }

        public bool Invert
        {
            get { return invert; }
            set
            {
                if (invert == value)
                    return;
                invert = value;
                RaisePropertyChanged(nameof(Invert));
            }
        }

        public IModule Module
        {
            get { return module; }
            set
            {
                if (Equals(module, value)) return;
                module = value;
                RaisePropertyChanged(nameof(Module));
            }
        }
    }
}
