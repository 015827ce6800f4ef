/*
 * Public static slot holding a WPF Window, readable and replaceable from anywhere in the process.
 */
using System.Windows;

namespace ESIBase
{
	public static class MainWindowInstance
	{
		public static Window _this;
	}
}
