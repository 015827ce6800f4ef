/*
 * A WPF user control that exposes two bindable dependency properties, a list of PdoAdvEditVM items
 * and a boolean flag, for its XAML to use, and forwards text box focus loss and data-context
 * changes to static MainSkin helpers.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ESIImport
{
    /// <summary>
    /// Interaction logic for PdoAdvacnedProperteisTable.xaml
    /// </summary>
    public partial class PdoAdvacnedProperteisTable : UserControl
    {
        /// <summary>
        /// Defaults to null, so PDOs returns null until a list is bound or assigned.
        /// </summary>
        public static readonly DependencyProperty PDOsProperty = DependencyProperty.Register("PDOs", typeof(List<PdoAdvEditVM>), typeof(PdoAdvacnedProperteisTable), new PropertyMetadata(null));
        public List<PdoAdvEditVM> PDOs
        {
            get { return (List<PdoAdvEditVM>)GetValue(PDOsProperty); }
            set { SetValue(PDOsProperty, value); }
        }

        /// <summary>
        /// Reads false until something sets or binds it.
        /// </summary>
        public static readonly DependencyProperty IsApiOrManualTypeProperty = DependencyProperty.Register("IsApiOrManualType", typeof(bool), typeof(PdoAdvacnedProperteisTable), new PropertyMetadata(false));
        public bool IsApiOrManualType
        {
            get { return (bool)GetValue(IsApiOrManualTypeProperty); }
            set { SetValue(IsApiOrManualTypeProperty, value); }
        }

        public PdoAdvacnedProperteisTable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender is the text box that lost focus, passed on unchanged.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            MainSkin.RevertTextInput(sender);
        }

        /// <summary>
        /// Passes the newly attached data context rather than the text box; e.NewValue is null when
        /// the context is cleared.
        /// </summary>
        private void TextBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MainSkin.RevertTextInputInVM(e.NewValue);
        }
    }
}
