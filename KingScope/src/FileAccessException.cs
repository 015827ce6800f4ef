using System;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// A file that could not be opened for writing.
    /// </summary>
    public class FileAccessException : Exception
    {
        public FileAccessException(string fileName, Exception innerException)
            : base(fileName, innerException)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
