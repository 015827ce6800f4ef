// Stands in for the SciChart chart library's series view models (SciChart.Charting.Model.ChartSeries):
// what a chart bound through SeriesBinding shows for each series. Values are kept in a property bag
// and announced through INotifyPropertyChanged; a colour or marker is only read by the surface.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.PointMarkers;

namespace SciChart.Charting.Model.ChartSeries
{
    public interface IRenderableSeriesViewModel : INotifyPropertyChanged
    {
        IDataSeries DataSeries { get; set; }

        bool IsVisible { get; set; }

        bool IsSelected { get; set; }

        string YAxisId { get; set; }
    }

    public abstract class BaseRenderableSeriesViewModel : IRenderableSeriesViewModel
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected BaseRenderableSeriesViewModel()
        {
            IsVisible = true;
            StrokeThickness = 2;
        }

        protected T Get<T>([CallerMemberName] string name = null)
        {
            return _values.TryGetValue(name, out var value) ? (T)value : default(T);
        }

        /// <summary>Stores the value and raises PropertyChanged when it differs from the one held.</summary>
        protected void Set<T>(T value, [CallerMemberName] string name = null)
        {
            if (_values.TryGetValue(name, out var old) && Equals(old, value))
            {
                return;
            }
            _values[name] = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public IDataSeries DataSeries { get => Get<IDataSeries>(); set => Set(value); }

        public bool IsVisible { get => Get<bool>(); set => Set(value); }

        public bool IsSelected { get => Get<bool>(); set => Set(value); }

        public string YAxisId { get => Get<string>(); set => Set(value); }

        public Color Stroke { get => Get<Color>(); set => Set(value); }

        public int StrokeThickness { get => Get<int>(); set => Set(value); }

        public bool AntiAliasing { get => Get<bool>(); set => Set(value); }

        /// <summary>The key of the style the surface applies to this series.</summary>
        public string StyleKey { get => Get<string>(); set => Set(value); }

        public BasePointMarker PointMarker { get => Get<BasePointMarker>(); set => Set(value); }

        public BasePointMarker SelectedPointMarker { get => Get<BasePointMarker>(); set => Set(value); }
    }

    public class LineRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
    }

    /// <summary>The area between the Y and Y1 values of an XyyDataSeries.</summary>
    public class BandRenderableSeriesViewModel : BaseRenderableSeriesViewModel
    {
        public Color Fill { get => Get<Color>(); set => Set(value); }

        public Color FillY1 { get => Get<Color>(); set => Set(value); }

        public Color StrokeY1 { get => Get<Color>(); set => Set(value); }
    }
}

namespace SciChart.Charting.Visuals.PointMarkers
{
    /// <summary>The shape drawn at each data point of a series.</summary>
    public abstract class BasePointMarker
    {
        public Color Fill { get; set; }

        public double Width { get; set; } = 7;

        public double Height { get; set; } = 7;
    }

    public class EllipsePointMarker : BasePointMarker
    {
    }
}
