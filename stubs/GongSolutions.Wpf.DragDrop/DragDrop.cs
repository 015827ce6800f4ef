// Stands in for the drag-and-drop library GongSolutions.Wpf.DragDrop (a WPF behaviour library, not served here):
// the attached properties IsDragSource, IsDropTarget and DropHandler on an ItemsControl, the drop handler's
// interface IDropTarget with the drag and drop information it is handed, and the insert adorner's name. A drag
// starts when the mouse moves with the left button down over an item of a drag source; over a drop target the
// handler's DragOver and Drop get the item dragged, the list and item under the mouse and whether the drop falls
// before or after that item. No adorner is drawn.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// Has only None, BeforeTargetItem and AfterTargetItem; the library's enum also has
    /// TargetItemCenter, which this stub never reports.
    /// </summary>
    [Flags]
    public enum RelativeInsertPosition
    {
        None = 0,
        BeforeTargetItem = 1,
        AfterTargetItem = 2
    }

    public interface IDragInfo
    {
        object Data { get; }
        IEnumerable SourceCollection { get; }
        object SourceItem { get; }
        int SourceIndex { get; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        IDragInfo DragInfo { get; }
        IEnumerable TargetCollection { get; }
        object TargetItem { get; }
        RelativeInsertPosition InsertPosition { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    public class DragInfo : IDragInfo
    {
        public object Data { get; set; }
        public IEnumerable SourceCollection { get; set; }
        public object SourceItem { get; set; }
        public int SourceIndex { get; set; }
    }

    public class DropInfo : IDropInfo
    {
        public object Data { get; set; }
        public IDragInfo DragInfo { get; set; }
        public IEnumerable TargetCollection { get; set; }
        public object TargetItem { get; set; }
        public RelativeInsertPosition InsertPosition { get; set; }
        public Type DropTargetAdorner { get; set; }
        public DragDropEffects Effects { get; set; }
    }

    /// <summary>The adorner kinds a handler names; each stands for its own type.</summary>
    public static class DropTargetAdorners
    {
        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    public class DropTargetInsertionAdorner
    {
    }

    public static class DragDrop
    {
        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, IsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);
        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        private const string Format = "GongSolutions.Wpf.DragDrop";
        private static DragInfo _dragInfo;
        private static bool _dragging;

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= SourceMouseDown;
            element.PreviewMouseMove -= SourceMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += SourceMouseDown;
                element.PreviewMouseMove += SourceMouseMove;
            }
        }

        private static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.PreviewDragOver -= TargetDragOver;
            element.PreviewDrop -= TargetDrop;
            if ((bool)e.NewValue)
            {
                element.PreviewDragOver += TargetDragOver;
                element.PreviewDrop += TargetDrop;
            }
        }

        private static void SourceMouseDown(object sender, MouseButtonEventArgs e)
        {
            var itemsControl = sender as ItemsControl;
            var container = ContainerAt(itemsControl, e.OriginalSource as DependencyObject);
            _dragInfo = container == null ? null : new DragInfo
            {
                SourceCollection = itemsControl.ItemsSource ?? itemsControl.Items,
                SourceItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container),
                SourceIndex = itemsControl.ItemContainerGenerator.IndexFromContainer(container)
            };
            if (_dragInfo != null)
                _dragInfo.Data = _dragInfo.SourceItem;
        }

        private static void SourceMouseMove(object sender, MouseEventArgs e)
        {
            // Starts the drag on the first move with the button down, while the library waits
            // until the mouse has moved past the system's minimum drag distance.
            if (_dragInfo == null || _dragging || e.LeftButton != MouseButtonState.Pressed)
                return;
            _dragging = true;
            try
            {
                System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, new DataObject(Format, _dragInfo), DragDropEffects.Move);
            }
            finally
            {
                _dragging = false;
                _dragInfo = null;
            }
        }

        private static DropInfo CreateDropInfo(object sender, DragEventArgs e)
        {
            var itemsControl = sender as ItemsControl;
            var dragInfo = e.Data.GetData(Format) as DragInfo;
            var dropInfo = new DropInfo
            {
                DragInfo = dragInfo,
                Data = dragInfo?.Data,
                TargetCollection = itemsControl?.ItemsSource ?? itemsControl?.Items,
                Effects = DragDropEffects.None
            };
            var container = itemsControl == null ? null : ContainerAt(itemsControl, e.OriginalSource as DependencyObject);
            if (container != null)
            {
                dropInfo.TargetItem = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
                var after = e.GetPosition(container).Y > container.RenderSize.Height / 2;
                dropInfo.InsertPosition = after ? RelativeInsertPosition.AfterTargetItem : RelativeInsertPosition.BeforeTargetItem;
            }
            return dropInfo;
        }

        private static void TargetDragOver(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            var dropInfo = CreateDropInfo(sender, e);
            // With no DropHandler set, nothing happens here, whereas the library falls back to its
            // default drop handler.
            if (handler == null || dropInfo.DragInfo == null)
                return;
            handler.DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void TargetDrop(object sender, DragEventArgs e)
        {
            var handler = GetDropHandler((UIElement)sender);
            var dropInfo = CreateDropInfo(sender, e);
            if (handler == null || dropInfo.DragInfo == null)
                return;
            handler.DragOver(dropInfo);
            if (dropInfo.Effects != DragDropEffects.None)
                handler.Drop(dropInfo);
            e.Handled = true;
        }

        /// <summary>The item container of the ItemsControl that holds the element, or null.</summary>
        private static FrameworkElement ContainerAt(ItemsControl itemsControl, DependencyObject element)
        {
            while (element != null && element != itemsControl)
            {
                if (element is FrameworkElement fe && itemsControl.ItemContainerGenerator.IndexFromContainer(fe) >= 0)
                    return fe;
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }
    }
}
