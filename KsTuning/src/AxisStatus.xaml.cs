/*
 * WPF code-behind for a KUserControl whose constructor only loads its XAML-defined layout.
 */
using KsTuning.Controls;
using System.Windows;

namespace KsTuning
{
    public partial class AxisStatus : KUserControl
    {
        public AxisStatus()
        {
            InitializeComponent();
        }

    }

}
