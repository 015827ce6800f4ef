/*
 * Gets and sets the source code of a project object by its name.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectScriptAccessor
    {
        string GetObjectSource(string objName);
        void SetObjectSource(string objName, string sourceCode);
    }
}
