using System.ComponentModel;
using RennoLix.KINGSTAR.Base.Api;

namespace RennoLix.KINGSTAR.Base.Class
{
    /// <summary>
    /// One trigger of the runtime, by its index, with the source the runtime reported for it; SetTrigger hands the
    /// runtime a new source and keeps it once the runtime has taken it.
    /// </summary>
    internal class Trigger : ITrigger
    {
        private readonly BaseSubsystem _subsystem;

        internal Trigger(BaseSubsystem subsystem, int index, McTriggerSource source)
        {
            _subsystem = subsystem;
            Index = index;
            Source = new TriggerSource();
            Source.Update(source, null);
            Defined = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Index { get; }

        public bool Defined { get; private set; }

        public TriggerSource Source { get; }

        public void SetTrigger(TriggerSource source)
        {
            McTriggerSource value = source.Get();
            KsError error = _subsystem.aPI.SetTrigger(Index, value);
            if (error != KsError.errNoError)
                throw new KsException("SetTrigger", error);
            Source.Update(value, source.SourceHandle);
            Defined = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Source)));
        }
    }
}
