/*
 * Code-behind for the process data view: it fills two info panels with fixed help text and puts a
 * Yes/No confirmation in front of the PDO assignment and PDO configuration check boxes. Both click
 * handlers call ConfirmChange first. They flip the matching flag on the bound view model's
 * PdoCommonVM only when the answer is Yes. Both mark the click as handled, so the CheckBox never
 * toggles on its own.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using KsLanguage;

namespace ESIImport
{
    /// <summary>
    ///   Interaction logic for ProcessDataView.xaml
    /// </summary>
    public partial class ProcessDataView : UserControl
    {
        public ProcessDataView()
        {
            // InitializeComponent must run first, because it creates dataConfigInfo and
            // dataCustomizationInfo from the XAML; setting InfoText before it would hit unassigned
            // fields.
            InitializeComponent();

            // The help text is a fixed English string, while the confirmation box takes its
            // strings from KsLanguage.
            dataConfigInfo.InfoText = "The tool allows you to choose from the following data configuration types:\r\n" +
                                      "\r\n" +
                                      "KINGSTAR EtherCAT API:\r\n" +
                                      "Automatically select data items for process data exchange through KINGSTAR EtherCAT API calls.\r\n" +
                                      "\r\n" +
                                      "Access Mode:\r\n" +
                                      "Allow users to select different PDO combinations for different access modes. \r\n" +
                                      "\r\n" +
                                      "Default:\r\n" +
                                      "Use the default PDO combinations specified in the ESI file of the device.\r\n" +
                                      "\r\n" +
                                      "Manual:\r\n" +
                                      "Select the PDOs and data items in the PDOs for data exchange manually. The items that can be selected depend on the attributes of the PDOs, as well as the support status of PDO assignment and PDO configuration of the device.\r\n" +
                                      "\r\n" +
                                      "* Types not supported by the device will be hidden in the drop down list.\r\n";

            dataCustomizationInfo.InfoText = "PDO assignment:\r\n" +
                                             "The device supports users to select PDOs for process data exchange.\r\n" +
                                             "\r\n" +
                                             "PDO configuration:\r\n" +
                                             "The device supports users to configure the data items in PDOs.";
        }

        /// <summary>
        /// The as cast gives null when DataContext is unset or of another type, so both handlers
        /// need a ProcessDataVM bound before the user clicks.
        /// </summary>
        ProcessDataVM VM => DataContext as ProcessDataVM;

        /// <summary>
        /// Runs in preview, before the CheckBox toggles itself. Setting Handled on either answer
        /// stops the click; when the user confirms, the view model flips the flag itself, because
        /// the binding is one-way.
        /// </summary>
        void PdoAssign_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ConfirmChange())
                VM.PdoCommonVM.IsPdoAssignmentSupported = !VM.PdoCommonVM.IsPdoAssignmentSupported;
            e.Handled = true;
        }

        void PdoConfig_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Follows the same steps as the assignment handler: the flag is toggled only on Yes,
            // and the click is always marked handled.
            if (ConfirmChange()) VM.PdoCommonVM.IsPdoConfigurationSupported = !VM.PdoCommonVM.IsPdoConfigurationSupported;
            e.Handled = true;
        }

        /// <summary>
        /// Blocks on a modal Yes/No box. Any answer other than Yes, including closing the box,
        /// keeps the current setting.
        /// </summary>
        static bool ConfirmChange()
        {
            return MessageBox.Show(KsLanguage.LAN.CONFIRM_CHANGE_ESI_SPEC, KsLanguage.LAN.WARNING, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }
    }
}
