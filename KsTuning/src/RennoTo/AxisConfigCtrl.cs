/*
 * COM-visible WinForms control, registered under a fixed GUID and ProgId, that hosts the axis
 * configuration WPF view in a docked panel and handles add, delete and rename commands for axes in
 * the host's tree. Adding checks the axis limit and then adds an offline motion axis. Deleting
 * reads the selected tree path, asks for confirmation, and removes the tree element and then the
 * axis module. Renaming finds the axis by its tree caption and runs its view model's rename
 * command. Each failure is shown in a message box, logged and rethrown to the caller.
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
    [Guid("4C4A1B58-61E4-42D1-BA5B-7852CD2E668D")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("RennoTo.AxisConfigCtrl")]
    public class AxisConfigCtrl : LogicLabControlBase, IAxisConfigCtrl
    {
        #region Constructor

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public AxisConfigCtrl()
        {
            // Under unit tests the constructor returns before InitializeComponent, so panel1 stays
            // null and no WPF view is hosted.
            if (KDebugger.IsUnitTesting)
            {
                return;
            }
            try
            {
                // InitializeComponent must run first because it creates panel1, the panel handed
                // to SetWpfElementHost.
                InitializeComponent();
                SetWpfElementHost(panel1);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                // The rethrow passes the failure on to the creator after it has been shown and
                // logged.
                throw;
            }
        }

        #endregion Constructor

        //用于被重载的虚函数get New WPF UserControl
        protected override System.Windows.Controls.UserControl GetNewWpfUserControl()
        {
            try
            {
                // A new AxisConfigView is created on each call, and it binds to the axis named by
                // the static element path at that moment.
                return new AxisConfigView();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        public void AddAxis(object commandId)
        {
            // When the adder reports no room for another axis, the user sees the limit message and
            // nothing is added.
            if (!(ModulesAdder.CanAddNewAxis()))
            {
                KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.UPPER_LIMIT_REACHED);
                return;
            }
            try
            {
                // A new axis is always added as a simulated motion axis, with the four numeric
                // arguments 0 and the default device name.
                ModulesAdder.AddOfflineAxis(AxisMode.Motion, 0, 0, 0, 0, HardwareListVM.DEFAULT_AXIS_DEVICE_NAME, true);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Remove the Axis from the Tree object, Remove the Axis module from the matrix.
        /// </summary>
        /// <param name="commandId"></param>
        public void DeleteAxis(object commandId)
        {
            // The current selection in tree1 is the axis to delete, and nothing is removed unless
            // the user answers Yes.
            string elementPath = AlFramework.HMIGetCurElementPath(ElementDef.tree1);
            if (this.ConfirmDelete(elementPath) == System.Windows.MessageBoxResult.Yes)
            {
                DeleteAxisFromTree(elementPath, AlFramework, Modules, ModulesRemover);
            }
        }

        /// <summary>
        /// The question gets the usage text after a blank line only when GetAxisSwitchUsage reports
        /// the axis configuration as used. The Yes or No result goes back to DeleteAxis.
        /// </summary>
        private System.Windows.MessageBoxResult ConfirmDelete(string elementPath)
        {
            AxisCamp axisCamp = Modules.Axes[RennoLix.KINGSTAR.TuningCore.ElementPath.GetItemModelIndex(elementPath)];
            AxisSwitchUsage axisSwitchUsage = ModuleUsageChecker.GetAxisSwitchUsage(axisCamp.ModuleConfig);
            string msg = KsLanguage.LAN.ARE_U_SURE_TO_DELETE_AXIS + (axisSwitchUsage.IsUsed ? Environment.NewLine + Environment.NewLine + axisSwitchUsage.GetUsageMessage() : "");
            return KMessageBox.Show(Locator.MainWindow, msg, System.Windows.MessageBoxButton.YesNo);
        }

        public void RenameAxis(object commandId)
        {
            // Single needs exactly one axis whose CustomName equals the caption. With none or with
            // several, it throws, so two axes with the same name stop the rename.
            string caption = AlFramework.HMIGetCaption(ElementDef.tree1, AlFramework.HMIGetCurElementPath(ElementDef.tree1));
            //Rename only is available when called from the TreeView. So it has to be from the Tree. So we use the litle trick below to find the corresponding Axis object:
            ((IModuleVM)Locator.Modules.Axes.Single(a => ((IModuleVM)a.AxisVM).CustomName == caption).AxisVM).RenameCommand.Execute(null);
        }

        /// <summary>
        /// Static, with its dependencies passed in, so it can run without a control instance. The
        /// tree element is removed before the axis is looked up and deleted, so if either later
        /// step throws, the tree has already lost the element.
        /// </summary>
        public static void DeleteAxisFromTree(string elementPath, AlFramework alFramework, IModules modules, IModulesRemover modulesRemover)
        {
            try
            {
                alFramework.HMIRemoveElement(ElementDef.tree1, elementPath);
                AxisCamp axis = modules.Axes[RennoLix.KINGSTAR.TuningCore.ElementPath.GetItemModelIndex(elementPath)];
                modulesRemover.DeleteAxis(axis);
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
            // The components container is released only on explicit disposal, and the base class
            // then disposes the rest.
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
            // AxisConfigCtrl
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
