using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// A channel's row: the channel and its value at the chart's current cycle, read again every
    /// UPDATE_ROLLOVER_VALUES_INTERVAL ms until the main window closes.
    /// </summary>
    public class ChannelRowVM : ViewModelBase
    {
        public const int UPDATE_ROLLOVER_VALUES_INTERVAL = 200;

        private readonly ISciChartVM _chart;
        private bool _isClosing;
        private string _value;

        public ChannelRowVM(Channel channel, ISciChartVM chart)
        {
            Channel = channel;
            _chart = chart;
            Messenger.Default.Register<MainWindowClosingMessage>(this, _ => _isClosing = true);
            updateValueContinuously();
        }

        public Channel Channel { get; }

        public string Value
        {
            get { return _value; }
            private set { Set(ref _value, value); }
        }

        private async void updateValueContinuously()
        {
            while (!_isClosing)
            {
                Value = readValue();
                await Task.Delay(UPDATE_ROLLOVER_VALUES_INTERVAL);
            }
        }

        /// <summary>
        /// Empty for a deleted channel and for a cycle the channel's series does not hold.
        /// </summary>
        private string readValue()
        {
            var series = _chart.DataSeriesList.FirstOrDefault(d => d.Channel == Channel)?.InnerSeries;
            if (series == null || Channel.IsDeleted)
            {
                return null;
            }
            var index = series.XValues.IndexOf(_chart.CurrentCycle);
            return index < 0 ? null : Convert.ToString(series.YValues[index], CultureInfo.CurrentCulture);
        }
    }
}
