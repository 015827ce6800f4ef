/*
 * Searches the WPF tree in both directions. A depth-first search goes down for the first
 * descendant of a type, and a walk goes up for the nearest ancestor of a type, falling back to the
 * logical parent when no visual parent exists.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace RennoLix.KINGSTAR.AppCore
{
	public static class VisualTreeHelperExt
	{
		public static T GetFirstChildByType<T>(DependencyObject obj) where T : DependencyObject
		{
			// Depth-first: a child's whole subtree is searched before its next sibling; the result
			// is null if nothing matches.
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(obj, i);
				if (child != null)
				{
					if (child is T target)
					{
						return target;
					}
					else
					{
						var descendant = GetFirstChildByType<T>(child);
						if (descendant != null)
							return descendant;
					}
				}
			}
			return null;
		}

		public static T GetParentOfType<T>(
			this DependencyObject element) where T : DependencyObject
		{
			Type type = typeof(T);

			if (element is null) return null;
			DependencyObject parent = VisualTreeHelper.GetParent(element);
			// When there is no visual parent, the logical Parent is tried; the cast throws
			// InvalidCastException if element is not a FrameworkElement.
			if (parent == null && ((FrameworkElement)element).Parent != null) parent = ((FrameworkElement)element).Parent;

			if (parent is null) return null;
			// Matches T itself or any subclass; otherwise it recurses upward until a match is
			// found or the parent is null.
			if (parent.GetType() == type || parent.GetType().IsSubclassOf(type))
			{
				return parent as T;
			}
			else
			{
				return parent.GetParentOfType<T>();
			}
		}
	}

}
