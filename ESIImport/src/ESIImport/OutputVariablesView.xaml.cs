/*
 * Defines two user controls, one for output variables and one for input variables, each drawing
 * its content inside a border named in its XAML. Each exposes a write-only IsBorderVisible flag.
 * Setting it to false zeroes the border's padding and thickness, while setting it to true changes
 * nothing. A border hidden this way therefore cannot be shown again through this property.
 */
using System.Windows;
using System.Windows.Controls;

namespace ESIImport
{
    #region Interaction logic for OutputVariablesView.xaml
    /// <summary>
    /// Interaction logic for OutputVariablesView.xaml
    /// </summary>
    #endregion
    public partial class OutputVariablesView : UserControl
    {
        #region Intialize Output variables
        /// <summary>
        /// Intialize Output variables.
        /// </summary>
        #endregion
        public OutputVariablesView()
        {
            InitializeComponent();
        }


        #region to set border visibility
        /// <summary>
        /// to set border visibility.
        /// </summary>
        #endregion
        public bool IsBorderVisible
        {
            // There is no getter, so bindings and code can only write this value.
            set
            {
                if (!value)
                {
                    // A default Thickness is zero on all four sides, which removes both the
                    // spacing and the visible outline.
                    border.Padding = new Thickness();
                    border.BorderThickness = new Thickness();
                }
            }
        }
    }

    #region  Class for Intialize Input variables
    /// <summary>
    /// Intialize Input variables.
    /// </summary>
    #endregion
    public partial class InputVariablesView : UserControl
    {
        public InputVariablesView()
        {
            InitializeComponent();
        }


        #region to set border visibility
        /// <summary>
        /// to set border visibility.
        /// </summary>
        #endregion
        public bool IsBorderVisible
        {
            set
            {
                // Matches the output view: only false has an effect.
                if (!value)
                {
                    border.Padding = new Thickness();
                    border.BorderThickness = new Thickness();
                }
            }
        }
    }
}
