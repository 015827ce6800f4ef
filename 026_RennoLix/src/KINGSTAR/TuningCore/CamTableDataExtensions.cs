using RennoLix.KINGSTAR.ProjectLoader;
using RennoLix.KINGSTAR.ChartControls.CamChart;
using System;
using System.IO;
using System.Linq;

namespace RennoLix.KINGSTAR.TuningCore
{
    public static class CamTableDataExtensions
    {
        /// <summary>
        /// The index goes in brackets, so index 3 gives "KS_CamPositions_[3].dat".
        /// IsCamTableBinFile and GetCamTableIndex depend on this exact prefix and suffix.
        /// </summary>
        private const string TABLE_BIN_FILE_NAME = "KS_CamPositions_[{0}].dat";

        public static string GetPositionBinFileName(this CamTableData data)
        {
            return string.Format(TABLE_BIN_FILE_NAME, data.Index);
        }

        public static bool IsCamTableBinFile(this string filePath)
        {
            var fileName = Path.GetFileName(filePath);
            return fileName.StartsWith("KS_CamPositions_[") && fileName.EndsWith("].dat");
        }

        public static int GetCamTableIndex(this string binFileName)
        {
            // Expects a bare file name; a directory part left in the string makes int.Parse throw.
            return int.Parse(binFileName.Replace("KS_CamPositions_[", "").Replace("].dat", ""));
        }

        /// <summary>
        /// Layout is an Int32 count, then count X doubles, then count Y doubles, 8 raw bytes each.
        /// Reading uses the X count for both arrays, so Y must be the same length.
        /// </summary>
        public static void WritePositions(this CamTableData data, BinaryWriter writer)
        {
            writer.Write(data.XValues.Length);
            writer.Write(getBytes(data.XValues));
            writer.Write(getBytes(data.YValues));
        }

        private static byte[] getBytes(double[] values)
        {
            // 8 bytes per double, so 100 points give 800 bytes per array and a 1604-byte file.
            var bytes = new byte[values.Length * 8];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static void ReadPositions(this CamTableData data, Stream stream)
        {
            // Disposing the reader also closes the stream that was passed in.
            using (BinaryReader binaryReader = new BinaryReader(stream))
            {
                var arrayLength = binaryReader.ReadInt32();
                data.XValues = new double[arrayLength];
                data.YValues = new double[arrayLength];
                var byteLength = arrayLength * 8;

                // If the stream is too short, ReadBytes returns fewer bytes and BlockCopy throws.
                Buffer.BlockCopy(
                    binaryReader.ReadBytes(byteLength),
                    0,
                    data.XValues,
                    0,
                    byteLength);

                Buffer.BlockCopy(
                    binaryReader.ReadBytes(byteLength),
                    0,
                    data.YValues,
                    0,
                    byteLength);
            }
        }

        public static CamTableData Create(this ICamProfile camProfile)
        {
            var data = CreateWithoutPoints(camProfile);
            data.XValues = camProfile.ChartPointRepository.TablePoints.Select(a => a.MasterValue).ToArray();
            data.YValues = camProfile.ChartPointRepository.TablePoints.Select(a => a.SlaveValue).ToArray();
            return data;
        }

        /// <summary>
        /// Length holds the point count even though no points are copied.
        /// </summary>
        public static CamTableData CreateWithoutPoints(this ICamProfile camProfile)
        {
            var data = new CamTableData
            {
                Name = camProfile.Name,
                Index = camProfile.Index,
                MasterAbsolute = camProfile.CamTablePositionMode.IsMasterAbsolute,
                SlaveAbsolute = camProfile.CamTablePositionMode.IsSlaveAbsolute,
                Periodic = camProfile.IsPeriodic,
                InterpolationType = camProfile.InterpolationType,
                Length = camProfile.ChartPointRepository.TablePoints.Count
            };

            return data;
        }
    }
}
