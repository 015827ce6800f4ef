/*
 * Holds one process-wide WPF Window reference in a public static field.
 */
using System.Windows;

namespace ESIBase43
{
    public static class MainWindowInstance
    {
        public static Window _this;
    }
}
