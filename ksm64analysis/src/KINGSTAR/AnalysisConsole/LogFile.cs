/*
 * Writes text lines to a size-limited rolling log file. The file is opened in append mode on the
 * first write. After each line an estimated byte count is checked against the limit. Once the
 * limit is passed, the file is closed, renamed to a unique name and replaced by a fresh
 * default-named file, and files beyond the count limit are deleted. Subclasses can change the
 * directory and write initial data on each creation.
 */
using System;
using System.IO;

namespace RennoLix.KINGSTAR.AnalysisConsole
{
    public class LogFile
    {
        private readonly string _ext;
        private readonly ILogRollingInfo _logRollingInfo;
        private readonly string _namePrefix;
        private FileStream _fileStream;
        private long _byteLength;
        private string _currentDirectory;

        protected string CurrentPath { get; private set; } = "";

        public LogFile(ILogRollingInfo logRollingInfo, string fileExtension, string namePrefix)
        {
            _logRollingInfo = logRollingInfo;
            _ext = fileExtension;
            _namePrefix = namePrefix;
        }

        public bool IsCreated { get; private set; }

        protected virtual string GetCurrentDirectory() => _logRollingInfo.Directory;

        protected StreamWriter Writer { get; set; }

        public void CreateAndWriteLine(string text)
        {
            if (!IsCreated)
            {
                Create();
            }

            Writer.WriteLine(text);
            // The size is estimated as characters times BYTES_PER_CHARACTER rather than the
            // encoded length, and the line terminator is not counted.
            _byteLength += (text.Length * Constants.BYTES_PER_CHARACTER);

            // The check runs after the write, so a file can pass the limit by up to one line
            // before it rolls.
            if (_byteLength > _logRollingInfo.FileSizeLimitInByte)
            {
                Flush();
                Close();
                RenameFileToUniqueName();
                // The new file is created only after the rename, which frees the default name so
                // it can be reused.
                Create();
                RemoveExceededFiles();
            }
        }

        /// <summary>
        /// Writer stays null until the first Create, so Flush needs at least one earlier
        /// CreateAndWriteLine.
        /// </summary>
        public void Flush()
        {
            Writer.Flush();
        }

        public void Close()
        {
            Writer?.Dispose();
            _fileStream?.Dispose();
            IsCreated = false;
        }

        private void Create()
        {
            _currentDirectory = GetCurrentDirectory();
            if (!Directory.Exists(_currentDirectory))
            {
                Directory.CreateDirectory(_currentDirectory);
            }

            CurrentPath = Path.Combine(_currentDirectory, FileRollingUtils.GetDefaultFileName(_namePrefix, _ext));

            // Append mode keeps any content already at the default path, and the length read below
            // counts that content toward the limit.
            _fileStream = new FileStream(CurrentPath, FileMode.Append);
            Writer = new StreamWriter(_fileStream, Constants.Encoding);
            WriteInitialData();
            _byteLength = new FileInfo(CurrentPath).Length;
            IsCreated = true;
        }

        protected virtual void WriteInitialData() { }

        private void RenameFileToUniqueName() => File.Move(CurrentPath, Path.Combine(_currentDirectory, FileRollingUtils.GetUniqueNmae(_namePrefix, _currentDirectory, DateTime.Now, _ext)));

        private void RemoveExceededFiles()
        {
            // Without a count limit, renamed files are never deleted.
            if (!_logRollingInfo.FileCountLimit.HasValue)
            {
                return;
            }

            foreach (var fileName in FileRollingUtils.GetFileNamesExceedLimit(_namePrefix, _currentDirectory, _logRollingInfo.FileCountLimit.Value, _ext))
            {
                File.Delete(Path.Combine(_currentDirectory, fileName));
            }
        }
    }
}
