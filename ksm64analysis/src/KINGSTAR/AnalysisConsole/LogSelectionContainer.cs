/*
 * Holds the three log selections (status, user and trace), each built from its saved data in the
 * settings, and hands out the one that matches a log memory type. Each selection is built once in
 * the constructor and then kept.
 */
using RennoLix.KINGSTAR.AppCore;
using System;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogSelectionContainer : ILogSelectionContainer
    {
        /// <summary>
        /// Create all selections with the data stored in settings file
        /// </summary>
        /// <param name="settingsManager"></param>
        public LogSelectionContainer(ISettingsManager<KingStarAnalysisConsoleSettings> settingsManager)
        {
            StatusLogSelection = new LogSelection(settingsManager.Settings.StatusLogSelectionData);
            UserLogSelection = new UserLogSelection(settingsManager.Settings.UserLogSelectionData);
            TraceLogSelection = new LogSelection(settingsManager.Settings.TraceLogSelectionData);
        }

        public LogSelection StatusLogSelection { get; }
        public LogSelection TraceLogSelection { get; }
        public UserLogSelection UserLogSelection { get; }

        /// <summary>
        /// Status, User and Trace map to their selections; any other LogMemoryType throws
        /// NotSupportedException.
        /// </summary>
        public ILogSelectionMaps GetLogSelectionMaps(LogMemoryType type)
        {
            switch (type)
            {
                case LogMemoryType.Status: return StatusLogSelection;
                case LogMemoryType.User: return UserLogSelection;
                case LogMemoryType.Trace: return TraceLogSelection;
                default: throw new NotSupportedException();
            }
        }
    }
}
