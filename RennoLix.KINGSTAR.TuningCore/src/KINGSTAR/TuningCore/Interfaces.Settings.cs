using System;
using System.ComponentModel;
using RennoLix.KINGSTAR.AppCore;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// State the screen needs to mark a setting as changed or invalid and to revert bad input.
    /// </summary>
    public interface ISettingState : IDiffState
    {
        string Name { get; }
        bool HasInputErrors { get; }
        bool IsDiffOrError { get; }
        string DiffTooltip { get; }
        bool IsErrorInputRevertable { get; }
        void RevertTextInput();

        #region Config Events
        /// <summary>
        /// Raised only when ConfigValue actually changes, carrying the previous value.
        /// </summary>
        event SettingConfigChangedEventHandler ConfigChanged;
        #endregion
    }

    public delegate void SettingConfigChangedEventHandler(object sender, SettingConfigChangedEventArgs e);

    public interface ISetting<T> : ITextInputSource<T> where T : IEquatable<T>
    {
        /// <summary>
        /// Assigning an equal value raises no notifications.
        /// </summary>
        T ConfigValue { get; set; }
    }

    public interface ITextInputSource<T> : INotifyPropertyChanged where T : IEquatable<T>
    {
        /// <summary>
        /// Input in text format
        /// </summary>
        string TextInput { get; set; }

        /// <summary>
        /// TextInput string extracted to its specific type.
        /// </summary>
        KNullable<T> TextInputValue { get; }

        /// <summary>
        /// The error associated with TextInput.
        /// May be null.
        /// </summary>
        string TextInputError { get; }
    }
}
