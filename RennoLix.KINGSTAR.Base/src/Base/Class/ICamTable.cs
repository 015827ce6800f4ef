/*
 * Describes an indexed cam table whose settings and points are read-only; SetTable replaces them
 * all in a single awaitable call.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Base.Class
{
    public interface ICamTable : INotifyPropertyChanged
    {
        int Index
        {
            get;
        }

        bool MasterAbsolute
        {
            get;
        }

        bool SlaveAbsolute
        {
            get;
        }

        bool Periodic
        {
            get;
        }

        McCamInterpolationType InterpolationType
        {
            get;
        }

        /// <summary>
        /// The points and flags change only through SetTable, which takes them all at once.
        /// </summary>
        CamPoint[] Points
        {
            get;
        }

        Task SetTable(bool masterAbsolute, bool slaveAbsolute, bool periodic, McCamInterpolationType interpolationType, CamPoint[] points);
    }
}
