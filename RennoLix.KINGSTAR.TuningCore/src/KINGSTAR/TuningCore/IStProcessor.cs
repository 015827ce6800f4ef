/*
 * Reads ST scripts and writes the main, axes and cam table scripts.
 */
namespace RennoLix.KINGSTAR.TuningCore
{
    public interface IStProcessor
    {
        void ReadStScripts();
        void WriteKsMain();
        void WriteKsAxes();
        void WriteKsCamTables();
    }
}
