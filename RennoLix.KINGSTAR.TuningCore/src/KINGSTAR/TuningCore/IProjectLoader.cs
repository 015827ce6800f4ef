/*
 * Opens a KST file either through a dialog or directly from a path; both calls are asynchronous.
 */
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectLoader
    {
        Task OpenKstFile_WithDialog();
        Task OpenKstFileCore(string filePath);
    }
}
