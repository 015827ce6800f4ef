/*
 * COM-visible WinForms control that hosts AfIoView in a docked panel and handles add, delete and
 * rename commands for I/O modules in the host's tree. Adding opens a modal dialog once the module
 * limit allows it. Deleting asks for confirmation, then asks whether the device's I/O variables
 * should go too, and then removes the tree element, optionally the variables, and the module.
 * Renaming finds the module by its tree caption. Failures are shown in a message box, logged and
 * rethrown.
 */
using System;
using System.Linq;
using log4net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Controls;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    [Guid("2CDAAA41-00F7-45F5-BC5C-23AD51AC3C02")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("RennoTo.IoConfigCtrl")]
    public class IoConfigCtrl : LogicLabControlBase, IIoConfigCtrl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IoConfigCtrl()
        {
            // InitializeComponent creates panel1, which must exist before SetWpfElementHost
            // receives it. There is no unit-test guard here.
            try
            {
                InitializeComponent();
                SetWpfElementHost(panel1);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        //用于被重载的虚函数get New WPF UserControl
        protected override System.Windows.Controls.UserControl GetNewWpfUserControl()
        {
            try
            {
                // AfIoView picks its module from the static element path when it is constructed,
                // so the view shows the I/O module selected at that moment.
                return new AfIoView();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        public void AddIo(object commandId)
        {
            // At the limit the user gets a message and no dialog opens.
            if (!(ModulesAdder.CanAddNewIO()))
            {
                KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.UPPER_LIMIT_REACHED);
                return;
            }
            try
            {
                AddIODialogue window = new AddIODialogue();
                // The view model is built from this control's modules, adder, variable-name
                // validator and framework. The window is owned by the main window and shown
                // modally.
                window.DataContext = new AddIoDialogueVM(Modules, ModulesAdder, VariableNameValidator, AlFramework);
                Locator.MainWindow.OwnWindow(window);
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        public void DeleteIo(object commandId)
        {
            string elementPath = AlFramework.HMIGetCurElementPath(ElementDef.tree1);
            if (this.ConfirmDelete(elementPath) == System.Windows.MessageBoxResult.Yes)
            {
                // The second question only sets the variable flag. Answering No still deletes the
                // device, but it skips the variable loops in DeleteIoFromTree.
                var result = KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.DO_YOU_WANT_TO_DELETE_THE_IO_VARIABLES_OF_THIS_DEVICE, System.Windows.MessageBoxButton.YesNo);
                DeleteIoFromTree(elementPath, AlFramework, Modules, ModulesRemover, result == System.Windows.MessageBoxResult.Yes);
            }
        }

        private System.Windows.MessageBoxResult ConfirmDelete(string elementPath)
        {
            // The usage text is added after a blank line only when GetAxisSwitchUsage reports this
            // module's configuration as used.
            IoCamp ioCamp = Modules.IoModules[RennoLix.KINGSTAR.TuningCore.ElementPath.GetItemModelIndex(elementPath)];
            AxisSwitchUsage axisSwitchUsage = ModuleUsageChecker.GetAxisSwitchUsage(ioCamp.ModuleConfig);
            string msg = KsLanguage.LAN.ARE_U_SURE_TO_DELETE_IO + (axisSwitchUsage.IsUsed ? Environment.NewLine + Environment.NewLine + axisSwitchUsage.GetUsageMessage() : "");
            return KMessageBox.Show(Locator.MainWindow, msg, System.Windows.MessageBoxButton.YesNo);
        }

        public void RenameIO(object commandId)
        {
            // Single needs exactly one I/O module whose CustomName equals the caption. With none
            // or with several, it throws, so duplicate names make the rename fail.
            string caption = AlFramework.HMIGetCaption(ElementDef.tree1, AlFramework.HMIGetCurElementPath(ElementDef.tree1));
            //Rename only is available when called from the TreeView. So it has to be from the Tree. So we use the litle trick below to find the corresponding Io object:
            ((ModuleVM)Locator.Modules.IoModules.Single(a => ((ModuleVM)a.IoVM).CustomName == caption).IoVM).RenameCommand.Execute(null);
        }

        /// <summary>
        /// Static, so it can run with its dependencies passed in. The flag defaults to false, which
        /// leaves the variables alone. The tree element is removed first, so a later failure leaves
        /// the tree without it.
        /// </summary>
        public static void DeleteIoFromTree(string elementPath, AlFramework alFramework, IModules modules, IModulesRemover modulesRemover, bool deleteRelatedIoVariables = false)
        {
            try
            {
                alFramework.HMIRemoveElement(ElementDef.tree1, elementPath);
                IoCamp io = modules.IoModules[RennoLix.KINGSTAR.TuningCore.ElementPath.GetItemModelIndex(elementPath)];
                if (deleteRelatedIoVariables)
                {
                    // ToList copies each collection first, so the loop stays valid if DeleteIoVar
                    // removes entries from the collection being walked. Inputs are deleted with
                    // IoType.Input and outputs with IoType.Output.
                    foreach (var diVar in io.IoVarManager.DiVariables.ToList())
                    {
                        io.IoVarManager.DeleteIoVar(diVar, IoType.Input, false);
                    }
                    foreach (var doVar in io.IoVarManager.DoVariables.ToList())
                    {
                        io.IoVarManager.DeleteIoVar(doVar, IoType.Output, false);
                    }
                    // Global variables are refreshed once, after both loops. All variables are
                    // removed before the module itself is deleted.
                    alFramework.RefreshGlobalVariables();
                }
                modulesRemover.DeleteIO(io);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(344, 274);
            this.panel1.TabIndex = 0;
            // 
            // IoConfigCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "ECATActiveXCtrl";
            this.Size = new System.Drawing.Size(344, 274);
            this.ResumeLayout(false);
        }
    }
}
