/*
 * Loads a project file through SubsystemDataLoader.Load and turns any failure into a logged error,
 * a message box and a null result, so callers check for null instead of catching. A KsException
 * shows its own translated error text. Any other exception shows a generic open-file message
 * naming only the file, followed by the exception message.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System;
using System.IO;

using log4net;

using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.Base.Class;

namespace RennoLix.KINGSTAR.TuningCore
{
    /// <summary>
    /// Reads a project file, showing the error to the user and returning null on any failure.
    /// </summary>
    public class FileReader : IFileReader
    {
        private readonly IKMessageBoxService _kMessageBoxService;

        public FileReader(IKMessageBoxService kMessageBoxService)
        {
            _kMessageBoxService = kMessageBoxService;
        }

        public SubsystemData TryReadFile(string filePath)
        {
            SubsystemData data;
            try
            {
                data = SubsystemDataLoader.Load(filePath);
            }
            catch (KsException ex)
            {
                _logger.Error(ex.ToString());
                _kMessageBoxService.ShowDialogue(ex.Error.ToTranslationWithOriginalValue());
                return null;
            }
            catch (Exception ex)
            {
                // The file name is taken without its directory, and the exception message follows
                // after a blank line; for example, a failure on a file in any folder shows just
                // its name.
                _logger.Error(ex.ToString());
                _kMessageBoxService.ShowDialogue(
                    String.Format(KsLanguage.LAN.EORROR_OCCURRED_WHEN_OPEN_FILE, Path.GetFileName(filePath))
                    + Environment.NewLine + Environment.NewLine
                    + ex.Message);
                return null;
            }
            return data;
        }

        private static readonly ILog _logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
