/*
 * Lets the user pick which axes get motion mode, then applies motion-mode defaults to a set of
 * axes and downloads them. SelectAxesForMotion wraps a selection dialogue and turns its result
 * into the chosen axes. SetToDefaultMotionSettingsAndDownload then configures each axis, clears
 * its alarm where needed, and downloads it, one axis after another under a single progress window.
 */
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base;
using KsLanguage;
using log4net;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class AxesConnectedHelper : IAxesConnectedHelper
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IProgressWindow _progressWindow;
        private readonly ISelectAxesForMotionDialogueService _selectAxesForMotionDialogueService;

        public AxesConnectedHelper(IProgressWindow progressWindow, ISelectAxesForMotionDialogueService selectAxesForMotionDialogueService)
        {
            _progressWindow = progressWindow;
            _selectAxesForMotionDialogueService = selectAxesForMotionDialogueService;
        }

        public (bool isSelected, IEnumerable<AxisCamp> selectedAxes) SelectAxesForMotion(IEnumerable<AxisCamp> axes, int licensedAxes)
        {
            var (isOk, selection) = _selectAxesForMotionDialogueService.ShowDialogue(axes, licensedAxes);

            // When the dialogue is cancelled the selection is null rather than empty, so callers
            // must check isSelected first; the filtered sequence is lazy and is read only when
            // enumerated.
            return (isOk, isOk ? selection.Where(a => a.IsSelected).Select(a => a.Axis) : null);
        }

        public async Task SetToDefaultMotionSettingsAndDownload(IEnumerable<AxisCamp> axesForMotion)
        {
            using (_progressWindow.Show(LAN.CONFIG_AXIS))
            {
                foreach (var axis in axesForMotion)
                {
                    // The mode is set after the defaults so the downloaded configuration always
                    // carries Motion, whatever the defaults contain; each axis is awaited before
                    // the next starts.
                    axis.AxisConfig.SetToDefaultValues(axis.Axis);
                    axis.AxisConfig.SetAxisModeConfigValue(AxisMode.Motion);
                    if (axis.Axis.IsInMotionMode)
                    {
                        await ResetAlarm(axis);
                    }
                    await axis.AxisDownloader.DownloadSettings(DialogueOption.PopupErrors);
                }
            }
        }

        private static async Task ResetAlarm(AxisCamp axis)
        {
            if (axis.Axis.IsAlarming)
            {
                try
                {
                    // Any failure of the reset or its wait is only logged, so the caller still
                    // goes on to download this axis's settings.
                    await axis.Axis.Reset().WaitAsync(6000, true);
                }
                catch (System.Exception ex)
                {
                    _logger.Error(ex.ToString());
                }
            }
        }        
    }
}
