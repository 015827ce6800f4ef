using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Asks how to convert an adapter whose model other adapters share, since a driver change
    /// converts them all: automatically (Yes, the others are listed), or by hand in the device
    /// manager (No, which opens it and lists the steps).
    /// </summary>
    public class MultipleToKsNicDialogueService : IMultipleToKsNicDialogueService
    {
        private readonly IKMessageBoxService _kMessageBoxService;

        public MultipleToKsNicDialogueService(IKMessageBoxService kMessageBoxService)
        {
            _kMessageBoxService = kMessageBoxService;
        }

        public ExecuteAutoConversion ShowDialogue(Nic nic, IEnumerable<Nic> otherAffectedNics)
        {
            return MultipleNicDialogue.Show(_kMessageBoxService, nic, otherAffectedNics,
                LAN.SPACE_TO_KS_USE,
                LAN.CONVERT_AUTOMATICALLY_WARNING,
                new[] { LAN.UPDATE_TO_RTX_DRIVER, LAN.CLICK_REFRESH_TO_CHANGE_CONTROL, LAN.CLEAR_INVALID_IF_ASKED, LAN.CLICK_TO_COVERT_TO_KS });
        }
    }

    /// <summary>
    /// The counterpart for converting back to Windows use. It has two manual steps, not four.
    /// </summary>
    public class MultipleToWindowsNicDialogueService : IMultipleToWindowsNicDialogueService
    {
        private readonly IKMessageBoxService _kMessageBoxService;

        public MultipleToWindowsNicDialogueService(IKMessageBoxService kMessageBoxService)
        {
            _kMessageBoxService = kMessageBoxService;
        }

        public ExecuteAutoConversion ShowDialogue(Nic nic, IEnumerable<Nic> otherAffectedNics)
        {
            return MultipleNicDialogue.Show(_kMessageBoxService, nic, otherAffectedNics,
                LAN.SPACE_TO_WIN_USE,
                LAN.CONVERT_TO_WIN_AUTOMATICALLY_WARNING,
                new[] { LAN.UPDATE_TO_WIN_DRIVER, LAN.CLICK_REFRESH_TO_CHANGE_CONTROL_FOR_WIN });
        }
    }

    /// <summary>
    /// Both services share this dialogue; only the texts and steps differ.
    /// </summary>
    internal static class MultipleNicDialogue
    {
        public static ExecuteAutoConversion Show(IKMessageBoxService kMessageBoxService, Nic nic, IEnumerable<Nic> otherAffectedNics,
            string toUse, string automaticWarning, string[] manualSteps)
        {
            var message = LAN.HOW_TO_CONVERT_SPACE + nic.Name + toUse;
            // Each other affected adapter goes on its own line below the warning. An empty list
            // leaves only a trailing line break.
            var yesDesc = LAN.CONVERT_AUTOMATICALLY + ": " + automaticWarning + Environment.NewLine
                + string.Join(Environment.NewLine, otherAffectedNics.Select(e => e.Name));
            var noDesc = LAN.CONVERT_MANUALLY + ": " + LAN.OPEN_SPACE + LAN.DEVICE_MANAGER + LAN.SPACE_FOLLOW_THE_STEPS + Environment.NewLine
                + string.Join(Environment.NewLine, manualSteps.Select((step, i) => $"{i + 1}. {step}"));

            // Any result other than Yes counts as no auto-conversion. Only No opens the device
            // manager; closing the box does not.
            var result = kMessageBoxService.ShowDialogue(message, MessageBoxButton.YesNo, yesDesc, noDesc, null, true);
            if (result == MessageBoxResult.Yes)
            {
                return ExecuteAutoConversion.True;
            }
            if (result == MessageBoxResult.No)
            {
                NicSettingsVM.OpenDeviceManager();
            }
            return ExecuteAutoConversion.False;
        }
    }
}
