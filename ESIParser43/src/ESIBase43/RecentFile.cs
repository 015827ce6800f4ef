/*
 * Holds a file path and derives its name and lowercase extension through FileInfo on every read,
 * so those properties throw while the path is null.
 */
using System.IO;

namespace ESIBase
{
    public class RecentFile
    {
        private string _fullPath;

        public string FullPath
        {
            get => _fullPath;
            set => _fullPath = value;
        }

        public string FileName => new FileInfo(_fullPath).Name;

        public string FileType
        {
            get
            {
                var fileInfo = new FileInfo(_fullPath);
                return fileInfo.Extension.ToLower();
            }
        }
    }
}
