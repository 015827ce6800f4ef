using System.Linq;
using System.Windows;

namespace RTX64MonitorUtility.TreeView
{
	/// <summary>
	/// Attached check state of the tree's groups and events. Checking a group checks all its members;
	/// checking a member sets its Parent group to true, false, or null when its members differ.
	/// </summary>
	public static class TreeItemHelper
	{
		public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached("IsChecked", typeof(bool?), typeof(TreeItemHelper), new PropertyMetadata(false, OnIsCheckedChanged));
		public static readonly DependencyProperty ParentProperty = DependencyProperty.RegisterAttached("Parent", typeof(object), typeof(TreeItemHelper));

		// Set while a group hands its state down, so its members do not recompute the group meanwhile.
		private static bool SettingMembers;

		public static bool? GetIsChecked(DependencyObject element)
		{
			return (bool?)element.GetValue(IsCheckedProperty);
		}

		public static void SetIsChecked(DependencyObject element, bool? value)
		{
			element.SetValue(IsCheckedProperty, value);
		}

		public static void SetParent(DependencyObject element, object value)
		{
			element.SetValue(ParentProperty, value);
		}

		private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			TreeGroup group = d as TreeGroup;
			if (group != null)
			{
				bool? value = (bool?)e.NewValue;
				if (value.HasValue && group.Members != null)
				{
					SettingMembers = true;
					try
					{
						foreach (TreeMonitoringEvent member in group.Members)
						{
							SetIsChecked(member, value);
						}
					}
					finally
					{
						SettingMembers = false;
					}
				}
				return;
			}

			TreeGroup parent = d.GetValue(ParentProperty) as TreeGroup;
			if (SettingMembers || parent == null) return;

			bool anyChecked = parent.Members.Any(x => GetIsChecked(x) == true);
			bool anyUnchecked = parent.Members.Any(x => GetIsChecked(x) != true);
			SetIsChecked(parent, anyChecked && anyUnchecked ? (bool?)null : anyChecked);
		}
	}
}
