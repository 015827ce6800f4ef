/*
 * Tests write access by creating, then deleting, an empty file with a fresh GUID name in the
 * directory. Any exception, such as one from a missing directory or a failed delete, yields false.
 */
using System;
using System.IO;

namespace RennoLix.KINGSTAR.AppCore
{
    public static class FileHelper
    {
        /// <summary>
        /// 確認是否有該路徑底下的寫入檔案權限 
        /// </summary>
        public static bool HasWritePermission(string directoryPath)            
        {
            try {
                string tmpFile = Guid.NewGuid().ToString();
                string fullPath = Path.Combine(directoryPath, tmpFile);
                File.Create(fullPath).Close();
                File.Delete(fullPath);
            }
            catch (Exception) {
                return false;
            }
            return true;
        }
    }
}
