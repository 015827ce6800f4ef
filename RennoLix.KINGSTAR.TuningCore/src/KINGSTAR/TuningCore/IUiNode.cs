/*
 * Node in a tree of UI settings with a parent link and a settable name. It carries difference and
 * input-error flags, the differing child setting states with a tooltip, a ConfigChanged event, and
 * a way to revert text input.
 */
using RennoLix.KINGSTAR.AppCore;
using System.Collections.Generic;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IUiNode
    {
        List<ISettingState> DiffChildren { get; }
        string DiffTooltip { get; }

        bool HasInputErrors { get; }
        bool IsDiff { get; }
        bool IsDiffOrError { get; }
        /// <summary>
        /// Whether erroneous input can be reverted is exposed separately from HasInputErrors.
        /// </summary>
        bool IsErrorInputRevertable { get; }
        string Name { get; set; }

        IUiNode Parent { get; }
        event SettingConfigChangedEventHandler ConfigChanged;
        void RevertTextInput();
    }
}
