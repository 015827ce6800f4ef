/*
 * Moves a cam table between the shared point collection and a CSV text file of master,slave rows.
 * Export writes the rows from IChartPoints in table order. Import parses a file on a worker thread
 * and checks each master value against the mode from ICamTablePositionMode. It then hands the
 * complete arrays to IChartPointsReseter in a single call. A file that cannot be opened becomes
 * FileAccessException in both directions. Any bad content in Import becomes CsvParsingException
 * with a localized message.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using log4net;
using System.Reflection;
using System.Collections.Generic;
using RennoLix.KINGSTAR.ChartControls;
using KsLanguage;

namespace RennoLix.KINGSTAR.ChartControls.CamChart
{
    public class CsvExporter : ICsvExporter
    {
        private readonly ICamTablePositionMode _camTablePositionMode;
        private readonly IChartPoints _chartPoints;
        private readonly IChartPointsReseter _chartPointsReseter;
        
        public CsvExporter(
            ICamTablePositionMode camTablePositionMode, 
            IChartPoints chartPoints, 
            IChartPointsReseter chartPointsReseter)
        {
            _camTablePositionMode = camTablePositionMode;
            _chartPoints = chartPoints;
            _chartPointsReseter = chartPointsReseter;
        }

        /// <summary>
        /// Writes one "master,slave" line per table point, in table order, with a decimal point
        /// whatever the current culture. Failure to create the file is reported as FileAccessException.
        /// Later write errors propagate as they are.
        /// </summary>
        public async Task Export(string filePath)
        {
            FileStream stream;
            try
            {
                // File.Create replaces any existing file at the path, so export overwrites rather
                // than appends.
                stream = File.Create(filePath);
            }
            catch (Exception ex)
            {
                // The cause is only logged here; callers receive a FileAccessException with no
                // message or inner exception.
                _logger.Error(ex.ToString());
                throw new FileAccessException();
            }

            try
            {
                using (var writer = new StreamWriter(stream))
                {
                    // Rows stay buffered until writeDataRow flushes on every ten-thousandth row or
                    // the final FlushAsync runs after the loop.
                    writer.AutoFlush = false;

                    for (int i = 0; i < _chartPoints.TablePoints.Count; i++)
                    {
                        await writeDataRow(i, writer);
                    }

                    await writer.FlushAsync();
                }
            }
            finally
            {
                stream?.Dispose();
            }
        }

        private async Task writeDataRow(int index, StreamWriter writer)
        {
            writer.Write(FormattableString.Invariant($"{_chartPoints.TablePoints[index].MasterValue},"));

            writer.Write(FormattableString.Invariant($"{_chartPoints.TablePoints[index].SlaveValue}"));

            // The CRLF ending is written literally, so it does not depend on Environment.NewLine.
            writer.Write("\r\n");

            // Rows 0, 10000, 20000 and so on trigger a flush, so a 25,000-row table flushes three
            // times here and once more after the loop.
            if ((index % 10000) == 0)
            {
                await writer.FlushAsync();
            }
        }

        public Task Import(string filePath)
        {
            return Task.Run(() =>
            {
                FileStream stream;

                try
                {
                    stream = File.OpenRead(filePath);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                    throw new FileAccessException();
                }

                try
                {
                    var xList = new List<double>();
                    var yList = new List<double>();

                    using (var reader = new StreamReader(stream))
                    {
                        // The first row seeds prevX and skips the order and sign checks. On an
                        // empty file, ReadLine returns null and Split throws, which ends up as
                        // CsvParsingException with FILE_CONTENCT_INCORRECT.
                        getXY(reader.ReadLine(), out double x, out double y);
                        xList.Add(x);
                        yList.Add(y);
                        var prevX = x;

                        var line = string.Empty;
                        while ((line = reader.ReadLine()) != null)
                        {
                            getXY(line, out var inX, out var inY);

                            // Absolute mode needs strictly increasing master values: 0, 10, 10
                            // fails on the third row. Relative mode only needs every master value
                            // after the first to be above zero.
                            if (_camTablePositionMode.IsMasterAbsolute)
                            {
                                if (inX <= prevX)
                                {
                                    throw new CsvParsingException($"{LAN.OPERATION_FAILED}{Environment.NewLine}{Environment.NewLine}{LAN.MASTER_POS_IN_ACC_ORDER}");
                                }
                            }
                            else
                            {
                                if (inX <= 0)
                                {
                                    throw new CsvParsingException($"{LAN.OPERATION_FAILED}{Environment.NewLine}{Environment.NewLine}{LAN.VALUES_SHOULD_LARGER_THAN_ZERO}");
                                }
                            }
                            
                            xList.Add(inX);
                            yList.Add(inY);
                            prevX = inX;
                        }
                    }

                    // The table is replaced only after the whole file has parsed, so any earlier
                    // throw leaves this code without having touched the points.
                    _chartPointsReseter.ResetPoints(xList.ToArray(), yList.ToArray());
                }
                catch (CsvParsingException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex.ToString());
                    throw new CsvParsingException(LAN.FILE_CONTENCT_INCORRECT);
                }
                finally
                {
                    stream?.Dispose();
                }
            });
        }

        /// <summary>
        /// Only the first two comma-separated fields are read, and any extra columns are ignored.
        /// Parsing takes a decimal point whatever the current culture, as Export writes it.
        /// </summary>
        private static void getXY(string firstLine, out double x, out double y)
        {
            var split = firstLine.Split(',');

            x = double.Parse(split[0], CultureInfo.InvariantCulture);
            y = double.Parse(split[1], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The logger is named after CsvExporter, the type that declares this field.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    /// <summary>
    /// Carries no message or inner exception; the underlying cause is available only in the log.
    /// </summary>
    public class FileAccessException : Exception
    {
    }

    public class CsvParsingException : Exception
    {
        public CsvParsingException(string message) : base(message) { }
        public CsvParsingException(string message, Exception innerException) : base(message, innerException) { }
    }
}
