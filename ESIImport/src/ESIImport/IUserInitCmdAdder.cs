/*
 * Contract for adding a named init command by index and sub-index.
 */
namespace ESIImport
{
    public interface IUserInitCmdAdder
    {
        void AddInitCommand(string name, uint index, uint subIndex);
    }
}
