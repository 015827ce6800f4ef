/*
 * Moves cam table point data between the repository's cam profiles and binary position files in
 * the project files folder. Saving builds a CamTableData from each profile and writes its
 * positions to a file named by that data. Loading does the reverse and pushes the X and Y values
 * it reads back into each profile's chart points. A comma-separated list file records the expected
 * bin file names, and the path queries return the bin files on disk plus that list file.
 */
using RennoLix.KINGSTAR.ProjectLoader;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RennoLix.KINGSTAR.ChartControls.CamChart;

namespace RennoLix.KINGSTAR.TuningCore
{
    public class CamTableDataSerializer : ICamTableDataSerializer
    {
        private readonly ICamObjectRepository _camObjectRepository;
        private readonly ILogicLabProjectInfo _logicLabProjectInfo;

        public CamTableDataSerializer(ICamObjectRepository camObjectRepository, ILogicLabProjectInfo logicLabProjectInfo)
        {
            _camObjectRepository = camObjectRepository;
            _logicLabProjectInfo = logicLabProjectInfo;
        }

        public void SaveCamTableBinFiles()
        {
            _camObjectRepository.CamObjects.Select(a => a.CamProfile.Create()).ToList().ForEach(camTableData =>
            {
                // File.Create overwrites an existing file of the same name, and files for profiles
                // no longer in the repository are left on disk.
                using (FileStream fileStream = File.Create(Path.Combine(GetCamFilesFolder(), camTableData.GetPositionBinFileName())))
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                    {
                        camTableData.WritePositions(binaryWriter);
                    }
                }
            });
        }

        public void LoadCamTableBinFiles()
        {
            foreach (ICamProfile camProfile in _camObjectRepository.CamObjects.Select(a=>a.CamProfile))
            {
                CamTableData camTableData = camProfile.Create();

                // File.OpenRead throws when a profile's bin file is missing, which ends the loop
                // for the remaining profiles; the chart point repository must also implement
                // IChartPointsReseter, or the cast throws.
                using (FileStream fileStream = File.OpenRead(Path.Combine(GetCamFilesFolder(), camTableData.GetPositionBinFileName())))
                {
                    camTableData.ReadPositions(fileStream);
                }

                ((IChartPointsReseter)camProfile.ChartPointRepository).ResetPoints(camTableData.XValues, camTableData.YValues);
            }
        }

        public void DeleteCamTableBinFiles()
        {
            // Only files that pass IsCamTableBinFile are deleted, so the list file stays unless it
            // also passes that test.
            Directory.GetFiles(GetCamFilesFolder()).Where(a => a.IsCamTableBinFile()).ToList().ForEach(filePath =>
            {
                File.Delete(filePath);
            });
        }

        public void SaveCamFileList()
        {
            // CreateWithoutPoints is enough here because only the file name is needed.
            IEnumerable<string> binFileNames = _camObjectRepository.CamObjects.Select(a => a.CamProfile.CreateWithoutPoints().GetPositionBinFileName());
            File.WriteAllText(Path.Combine(GetCamFilesFolder(), "KS_CamTablePositionFiles.txt"), string.Join(",", binFileNames));
        }

        public IEnumerable<string> GetCamFilesPaths()
        {
            string camTablePositionList = Path.Combine(GetCamFilesFolder(), "KS_CamTablePositionFiles.txt");

            // Union drops duplicate paths, and the list file path is added whether or not that
            // file exists.
            return Directory.GetFiles(GetCamFilesFolder()).Where(a => a.IsCamTableBinFile())
                .Union(Enumerable.Repeat(camTablePositionList, 1));
        }

        public IEnumerable<string> GetCamFilesNames()
        {
            return GetCamFilesPaths().Select(a => Path.GetFileName(a));
        }

        public string GetCamFilesFolder()
        {
            return _logicLabProjectInfo.GetKingStarFilesFolder();
        }
    }
}
