/*
 * Window that shows the localized version label followed by the running assembly's version number.
 */
using System.Reflection;
using System.Windows;
using KsLanguage;

namespace RennoLix.KINGSTAR.Scope
{
    /// <summary>
    /// The program's name and version.
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            // Must run first: it creates the named version element that the next line writes to.
            InitializeComponent();
            version.Text = $"{LAN.VERSION} {Assembly.GetExecutingAssembly().GetName().Version}";
        }
    }
}
