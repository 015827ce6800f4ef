using KsLanguage;
using RennoLix.KINGSTAR.AppCore;
using System.Windows;

namespace RennoLix.KINGSTAR.RuntimeSettings
{
    /// <summary>
    /// Asks before one adapter is given to KINGSTAR, telling what it loses on the way.
    /// </summary>
    public class ToKsNicDialogueService : IToKsNicDialogueService
    {
        private readonly IKMessageBoxService _kMessageBoxService;

        public ToKsNicDialogueService(IKMessageBoxService kMessageBoxService)
        {
            _kMessageBoxService = kMessageBoxService;
        }

        public MessageBoxResult ShowDialouge(string nicName, string ipAddress, ToKsNicCase toKsNicCase)
        {
            string subMessage = null;
            // Any other case leaves subMessage null, so the question is shown without a
            // sub-message.
            switch (toKsNicCase)
            {
                case ToKsNicCase.FromWindowsDriver:
                    subMessage = LAN.CANT_USED_BY_WINDOWS_UNDER_KS;
                    // The sentence about losing the network is added only when Windows has an IP
                    // address for the adapter.
                    if (!string.IsNullOrEmpty(ipAddress))
                    {
                        subMessage += " " + string.Format(LAN.CANT_USED_FOR_NETWORK_UNDER_KS, ipAddress);
                    }
                    break;
                case ToKsNicCase.FromRtxNicSet:
                    subMessage = LAN.USE_RTX_NIC_FOR_KS_MSG;
                    break;
            }
            return _kMessageBoxService.ShowDialogue(string.Format(LAN.COVERT_TO_KS_QUESTION, nicName), MessageBoxButton.OKCancel, null, null, null, false, subMessage);
        }
    }
}
