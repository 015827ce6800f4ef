/*
 * Asynchronous export to and import from a CSV file at a given path.
 */
namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    using System.Threading.Tasks;

    public interface ICsvExporter
    {
        Task Export(string filePath);

        Task Import(string filePath);
    }
}
