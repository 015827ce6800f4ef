using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace RTX64TaskManager
{
    using System.Windows.Media;

    /// <summary>
    /// Visual-tree helpers for UI code. The lookup methods return null instead of throwing when
    /// nothing is found.
    /// </summary>
    public static class UiHelpers
    {
        /// <summary>
        /// Returns the nearest ancestor of type T, starting from the parent, so child itself is
        /// never returned even when it is a T. Returns null once the root is passed.
        /// </summary>
        public static T TryFindParent<T>(DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = GetParentObject(child);

            //we've reached the end of the tree
            if (parentObject == null)
                return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
            {
                return parent;
            }

            //use recursion to proceed with next level
            return TryFindParent<T>(parentObject);
        }

        /// <summary>
        /// This method is an alternative to WPF's
        /// <see cref="VisualTreeHelper.GetParent"/> method, which also
        /// supports content elements. Do note, that for content elements,
        /// this method falls back to the logical tree of the element!
        /// </summary>
        /// <param name="child">The item to be processed.</param>
        /// <returns>The submitted item's parent, if available. Otherwise null.</returns>
        public static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child == null) return null;
            ContentElement contentElement = child as ContentElement;

            if (contentElement != null)
            {
                // Content elements such as text runs have no visual parent, so their content
                // parent is tried first, then their logical parent.
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null) return parent;

                FrameworkContentElement fce = contentElement as FrameworkContentElement;
                return fce?.Parent;
            }

            //if not content element, use Visual Tree
            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Pushes the current target value of each listed property into its binding source, on obj
        /// and then on every visual descendant, depth first. Properties without a binding on an
        /// element are skipped.
        /// </summary>
        public static void UpdateBindingSources(DependencyObject obj, params DependencyProperty[] properties)
        {
            foreach (DependencyProperty prop in properties)
            {
                var binding = BindingOperations
                    .GetBindingExpression(obj, prop);
                binding?.UpdateSource();
            }

            //Recursion through object's children.
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < count; i++)
            {
                UpdateBindingSources(VisualTreeHelper
                    .GetChild(obj, i), properties);
            }
        }

        /// <summary>
        /// Method to grab an object from static point. 
        /// </summary>
        /// <typeparam name="T">The type of return result.</typeparam>
        /// <param name="refer">The base class to process.</param>
        /// <param name="point">Point on screen.</param>
        /// <returns>A result instance of provided type.</returns>
        public static T TryFindFromPoint<T>(this object refer, Point point) where T : DependencyObject
        {
            //from given point find the element from UI using InputHitTest of UIElement
            if (refer is UIElement reference && reference.InputHitTest(point) is DependencyObject element)
            {
                // once we have the element use TryFindParent to search for item we want
                return TryFindParent<T>(element);
            }

            // Reached when refer is not a UIElement or nothing is hit at point, which is taken in
            // refer's own coordinates.
            return null;
        }
    }
}
