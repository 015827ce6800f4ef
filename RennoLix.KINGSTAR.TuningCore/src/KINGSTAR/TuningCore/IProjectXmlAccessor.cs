/*
 * Reads and writes project XML data by path and index, where DataSet returns a bool, and can
 * enable the save button.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IProjectXmlAccessor
    {
        string DataGet(string path, int index);
        bool DataSet(string path, int index, object value);
        void EnableSaveButton();
    }
}
