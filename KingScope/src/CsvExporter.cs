using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// Writes the chart's samples as CSV: a Cycle column, then one column a series that holds
    /// samples, headed by the series' name; a row a cycle, an empty cell where a series has no
    /// sample at that cycle.
    /// </summary>
    public static class CsvExporter
    {
        /// <summary>
        /// The chart draws in sweeps that start again at cycle 0, so the cycles after currentCycle
        /// hold the previous sweep. In time-ascending order those rows come first; otherwise the
        /// rows follow the cycle.
        /// </summary>
        public static Task ExportToFile(string fileName, bool exportInTimeAscendingOrder,
            IEnumerable<XyDataSeriesExt> dataSeriesList, int currentCycle)
        {
            var series = dataSeriesList.Where(d => d != null && d.InnerSeries.Count > 0).Select(d => d.InnerSeries).ToList();
            return Task.Run(() =>
            {
                var columns = series.Select(s =>
                {
                    var values = new Dictionary<int, object>();
                    for (int i = 0; i < s.Count; i++)
                    {
                        values[(int)s.XValues[i]] = s.YValues[i];
                    }
                    return values;
                }).ToList();
                var cycles = columns.SelectMany(d => d.Keys).Distinct().OrderBy(d => d).ToList();
                if (exportInTimeAscendingOrder)
                {
                    cycles = cycles.Where(d => d > currentCycle).Concat(cycles.Where(d => d <= currentCycle)).ToList();
                }

                StreamWriter writer;
                try
                {
                    writer = new StreamWriter(fileName, false, Encoding.UTF8);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    throw new FileAccessException(fileName, e);
                }
                using (writer)
                {
                    writer.WriteLine(string.Join(",", new[] { "Cycle" }.Concat(series.Select(s => quote(s.SeriesName)))));
                    foreach (var cycle in cycles)
                    {
                        writer.WriteLine(string.Join(",", new[] { cycle.ToString(CultureInfo.InvariantCulture) }
                            .Concat(columns.Select(c => c.TryGetValue(cycle, out var v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : ""))));
                    }
                }
            });
        }

        private static string quote(string text)
        {
            text = text ?? "";
            return text.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
