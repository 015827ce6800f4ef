/*
 * Maps cam tables to binary position files named by table Index, and writes and reads those files.
 * The file layout is an Int32 count, then that many raw X doubles, then that many raw Y doubles.
 */
using System;
using System.IO;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    static class CamTableDataExtensions
    {
        private const string TABLE_BIN_FILE_PREFIX = "KS_CamPositions_[";
        private const string TABLE_BIN_FILE_POSTFIX = "].dat";
        private const string TABLE_BIN_FILE_NAME = "KS_CamPositions_[{0}].dat";

        public static string GetPositionBinFileName(this CamTableData data)
        {
            return string.Format(TABLE_BIN_FILE_NAME, data.Index);
        }

        /// <summary>
        /// Checks the file name only, so any directory part of filePath is ignored.
        /// </summary>
        public static bool IsCamTableBinFile(string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            return fileName.StartsWith(TABLE_BIN_FILE_PREFIX) && fileName.EndsWith(TABLE_BIN_FILE_POSTFIX);
        }

        /// <summary>
        /// Removes the prefix and postfix and parses what remains, so KS_CamPositions_[7].dat
        /// yields 7. A non-numeric middle makes int.Parse throw.
        /// </summary>
        public static int GetCamTableIndex(string binFileName)
        {
            return int.Parse(binFileName.Replace(TABLE_BIN_FILE_PREFIX, "").Replace(TABLE_BIN_FILE_POSTFIX, ""));
        }

        /// <summary>
        /// Only XValues.Length is written, so YValues must be the same length for ReadPositions to
        /// read both arrays back.
        /// </summary>
        public static void WritePositions(this CamTableData data, BinaryWriter writer)
        {
            writer.Write(data.XValues.Length);

            writer.Write(getBytes(data.XValues));
            writer.Write(getBytes(data.YValues));
        }

        private static byte[] getBytes(double[] values)
        {
            var result = new byte[values.Length * sizeof(double)];
            Buffer.BlockCopy(values, 0, result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// Disposing the reader also closes the stream. If the file is short, ReadBytes returns too
        /// few bytes and BlockCopy throws.
        /// </summary>
        public static void ReadPositions(this CamTableData data, Stream stream)
        {
            using (var reader = new BinaryReader(stream))
            {
                var length = reader.ReadInt32();
                data.XValues = new double[length];
                data.YValues = new double[length];

                var bytesLength = length * sizeof(double);
                Buffer.BlockCopy(reader.ReadBytes(bytesLength), 0, data.XValues, 0, bytesLength);
                Buffer.BlockCopy(reader.ReadBytes(bytesLength), 0, data.YValues, 0, bytesLength);
            }
        }
    }
}
