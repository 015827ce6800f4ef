/*
 * Implements IUiNode with members that all throw NotImplementedException when read, set or called;
 * only the ConfigChanged event can be used without an exception.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;
using System.Collections.Generic;

namespace KsTuning
{
    public class TestUiNode : IUiNode
    {
        public List<ISettingState> DiffChildren => throw new System.NotImplementedException();

        public string DiffTooltip => throw new System.NotImplementedException();

        public bool HasInputErrors => throw new System.NotImplementedException();

        public bool IsDiff => throw new System.NotImplementedException();

        public bool IsDiffOrError => throw new System.NotImplementedException();

        public bool IsErrorInputRevertable => throw new System.NotImplementedException();

        public string Name { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }
        public IUiNode Parent => throw new System.NotImplementedException();

        /// <summary>
        /// Subscribing and unsubscribing work through the default event accessors, but nothing in
        /// this class raises the event.
        /// </summary>
        public event SettingConfigChangedEventHandler ConfigChanged;

        public void RevertTextInput()
        {
            throw new System.NotImplementedException();
        }
    }
}
