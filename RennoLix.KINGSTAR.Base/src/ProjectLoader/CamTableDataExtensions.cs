/*
 * Links a cam table to a binary file named from its index and stores the table's point arrays
 * there. WritePositions emits one count, then all X doubles, then all Y doubles, and ReadPositions
 * reads that same layout back. Cam files are recognised by their fixed prefix and suffix, and the
 * index is recovered by stripping both.
 */
using System;
using System.IO;

namespace RennoLix.KINGSTAR.ProjectLoader
{
    public static class CamTableDataExtensions
    {
        const string TABLE_BIN_FILE_PREFIX = "KS_CamPositions_["; // KS_CamPositions_[10].dat
        const string TABLE_BIN_FILE_POSTFIX = "].dat";
        const string TABLE_BIN_FILE_NAME = "KS_CamPositions_[{0}].dat";

        public static string GetPositionBinFileName(this CamTableData data)
        {
            return string.Format(TABLE_BIN_FILE_NAME, data.Index);
        }

        public static bool IsCamTableBinFile(this string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            return fileName.StartsWith(TABLE_BIN_FILE_PREFIX) && fileName.EndsWith(TABLE_BIN_FILE_POSTFIX);
        }

        public static int GetCamTableIndex(this string binFileName)
        {
            // Every occurrence of prefix and suffix is removed, so "KS_CamPositions_[10].dat"
            // gives 10; leftover non-digit text makes int.Parse throw.
            return int.Parse(binFileName.Replace(TABLE_BIN_FILE_PREFIX, "").Replace(TABLE_BIN_FILE_POSTFIX, ""));
        }

        public static void WritePositions(this CamTableData data, BinaryWriter writer)
        {
            // ReadPositions sizes both arrays from this single count, so YValues must hold as many
            // values as XValues.
            writer.Write(data.XValues.Length);
            writer.Write(getBytes(data.XValues));
            writer.Write(getBytes(data.YValues));
        }

        private static byte[] getBytes(double[] values)
        {
            var result = new byte[values.Length * sizeof(double)];
            // Copies the doubles' raw in-memory bytes, so the file takes the machine's byte order.
            Buffer.BlockCopy(values, 0, result, 0, result.Length);
            return result;
        }

        public static void ReadPositions(this CamTableData data, Stream stream)
        {
            // Disposing the reader also closes the stream passed in.
            using (var reader = new BinaryReader(stream))
            {
                var length = reader.ReadInt32();
                data.XValues = new double[length];
                data.YValues = new double[length];
                var numBytes = length * sizeof(double);
                Buffer.BlockCopy(reader.ReadBytes(numBytes), 0, data.XValues, 0, numBytes);
                Buffer.BlockCopy(reader.ReadBytes(numBytes), 0, data.YValues, 0, numBytes);
            }
        }
    }
}
