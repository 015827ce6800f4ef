// Stands in for the SciChart chart library's chart modifiers (SciChart.Charting.ChartModifiers): the
// mouse and wheel handlers a surface passes its input to. A group passes it on to its enabled
// members; the series-selection modifier selects the series under the mouse. The zoom, pan, rollover
// and legend modifiers carry the settings the XAML gives them and change no range.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using SciChart.Charting.Visuals;
using SciChart.Core.Utility.Mouse;

namespace SciChart.Charting.ChartModifiers
{
    public abstract class ChartModifierBase : FrameworkElement, INotifyPropertyChanged
    {
        private SciChartSurface _parentSurface;

        public event PropertyChangedEventHandler PropertyChanged;

        public SciChartSurface ParentSurface
        {
            get => _parentSurface;
            internal set
            {
                _parentSurface = value;
                OnParentSurfaceChanged();
            }
        }

        public Canvas ModifierSurface => ParentSurface?.ModifierSurface;

        protected virtual void OnParentSurfaceChanged()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void OnModifierMouseDown(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseMove(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseUp(ModifierMouseArgs e)
        {
        }

        public virtual void OnModifierMouseWheel(ModifierMouseArgs e)
        {
        }
    }

    [ContentProperty(nameof(ChildModifiers))]
    public class ModifierGroup : ChartModifierBase
    {
        public ModifierGroup()
        {
            ChildModifiers.CollectionChanged += (s, e) =>
            {
                foreach (ChartModifierBase modifier in e.OldItems ?? new ChartModifierBase[0])
                {
                    modifier.ParentSurface = null;
                    RemoveLogicalChild(modifier);
                }
                foreach (ChartModifierBase modifier in e.NewItems ?? new ChartModifierBase[0])
                {
                    AddLogicalChild(modifier);
                    modifier.ParentSurface = ParentSurface;
                }
            };
        }

        public ObservableCollection<ChartModifierBase> ChildModifiers { get; } = new ObservableCollection<ChartModifierBase>();

        protected override IEnumerator LogicalChildren => ChildModifiers.GetEnumerator();

        protected override void OnParentSurfaceChanged()
        {
            foreach (var modifier in ChildModifiers)
            {
                modifier.ParentSurface = ParentSurface;
            }
        }

        private IEnumerable<ChartModifierBase> enabled => ChildModifiers.Where(e => e.IsEnabled).ToList();

        public override void OnModifierMouseDown(ModifierMouseArgs e)
        {
            foreach (var modifier in enabled)
            {
                modifier.OnModifierMouseDown(e);
            }
        }

        public override void OnModifierMouseMove(ModifierMouseArgs e)
        {
            foreach (var modifier in enabled)
            {
                modifier.OnModifierMouseMove(e);
            }
        }

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            foreach (var modifier in enabled)
            {
                modifier.OnModifierMouseUp(e);
            }
        }

        public override void OnModifierMouseWheel(ModifierMouseArgs e)
        {
            foreach (var modifier in enabled)
            {
                modifier.OnModifierMouseWheel(e);
            }
        }
    }

    /// <summary>A click selects the visible series that has a point under the mouse and deselects the others.</summary>
    public class SeriesSelectionModifier : ChartModifierBase
    {
        private const double HIT_TEST_RADIUS = 10;

        public override void OnModifierMouseUp(ModifierMouseArgs e)
        {
            if (ParentSurface == null)
            {
                return;
            }
            var hit = ParentSurface.RenderableSeries
                .FirstOrDefault(s => s.IsVisible && s.HitTest(e.MousePoint, HIT_TEST_RADIUS, false).IsHit);
            foreach (var series in ParentSurface.RenderableSeries)
            {
                series.IsSelected = series == hit;
            }
        }

        public void DeselectAll()
        {
            foreach (var series in ParentSurface?.RenderableSeries ?? Enumerable.Empty<Visuals.RenderableSeries.IRenderableSeries>())
            {
                series.IsSelected = false;
            }
        }
    }

    /// <summary>
    /// Wheel input ends in the base class's empty OnModifierMouseWheel, so XyDirection is only
    /// stored, whereas SciChart's modifier zooms the axes in that direction.
    /// </summary>
    public class MouseWheelZoomModifier : ChartModifierBase
    {
        public static readonly DependencyProperty XyDirectionProperty =
            DependencyProperty.Register(nameof(XyDirection), typeof(XyDirection), typeof(MouseWheelZoomModifier),
                new PropertyMetadata(XyDirection.XYDirection));

        public XyDirection XyDirection
        {
            get => (XyDirection)GetValue(XyDirectionProperty);
            set => SetValue(XyDirectionProperty, value);
        }
    }

    public class ZoomPanModifier : ChartModifierBase
    {
    }

    public class RubberBandXyZoomModifier : ChartModifierBase
    {
    }

    /// <summary>
    /// No markers, lines or tooltips are drawn here, unlike SciChart's rollover modifier, which
    /// shows the values of each series under the mouse.
    /// </summary>
    public class RolloverModifier : ChartModifierBase
    {
    }

    /// <summary>Hands a legend the series of its surface.</summary>
    public class LegendModifier : ChartModifierBase
    {
        public static readonly DependencyProperty ShowLegendProperty =
            DependencyProperty.Register(nameof(ShowLegend), typeof(bool), typeof(LegendModifier));

        public static readonly DependencyProperty LegendDataProperty =
            DependencyProperty.Register(nameof(LegendData), typeof(ChartDataObject), typeof(LegendModifier));

        public bool ShowLegend
        {
            get => (bool)GetValue(ShowLegendProperty);
            set => SetValue(ShowLegendProperty, value);
        }

        public ChartDataObject LegendData
        {
            get => (ChartDataObject)GetValue(LegendDataProperty);
            set => SetValue(LegendDataProperty, value);
        }

        protected override void OnParentSurfaceChanged()
        {
            LegendData = ParentSurface == null ? null : new ChartDataObject(ParentSurface.RenderableSeries);
        }
    }
}
