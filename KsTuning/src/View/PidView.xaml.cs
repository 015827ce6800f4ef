/*
 * Code-behind for a PID view control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;
using KsLanguage;
using KsTuning.Controls;

namespace KsTuning.View
{
    public partial class PidView : KUserControl
    {
        public PidView()
        {
            InitializeComponent();
        }
    }
}
