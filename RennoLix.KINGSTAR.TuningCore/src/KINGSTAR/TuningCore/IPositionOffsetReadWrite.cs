/*
 * Saves and loads position offset data at a file path, and checks whether the file is empty or
 * whether its offsets match the project's offsets.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IPositionOffsetReadWrite
    {
        void SavePositionOffsetData(string filePath);
        void LoadPositionOffsetData(string filePath);
        bool CheckFileOffsetsMatchProjectOffsets(string filePath);
        bool CheckIfOffsetsFileEmpty(string filePath);
    }
}
