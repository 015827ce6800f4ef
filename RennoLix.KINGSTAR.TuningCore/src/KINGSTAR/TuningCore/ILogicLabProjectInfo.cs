/*
 * Returns the LogicLab project path, the project folder and the KingStar files folder as strings.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface ILogicLabProjectInfo
    {
        string GetProjectPath();
        string GetProjectFolder();
        string GetKingStarFilesFolder();
    }
}
