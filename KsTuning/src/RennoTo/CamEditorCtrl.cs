using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using RennoLix.KINGSTAR.AppCore;
using RennoLix.KINGSTAR.TuningCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// The cam tables of the project tree: their page, the cam editor, and the tree's add, delete and
    /// rename commands. The host creates this control through COM by this Guid and ProgId, so changing
    /// either breaks existing registrations.
    /// </summary>
    [Guid("24449596-6AA1-4882-8A1C-99683B734C61")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("RennoTo.CamEditorCtrl")]
    public class CamEditorCtrl : LogicLabControlBase, ICamEditorCtrl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public CamEditorCtrl()
        {
            // Under unit tests the constructor returns early, so panel1 stays null and no WPF host
            // is set.
            if (KDebugger.IsUnitTesting)
            {
                return;
            }
            try
            {
                InitializeComponent();
                SetWpfElementHost(panel1);
            }
            catch (Exception ex)
            {
                // The error is shown and logged, then rethrown so the host still sees the failure.
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// The editor of the cam table at the tree element the page was opened for, which becomes the
        /// selected cam table.
        /// </summary>
        protected override System.Windows.Controls.UserControl GetNewWpfUserControl()
        {
            try
            {
                var camObject = CamObjectRepository.CamObjects[RennoLix.KINGSTAR.TuningCore.ElementPath.GetItemModelIndex(ElementPath)];
                CamObjectRepository.SelectedCamObject = camObject;
                return new CamEditor { DataContext = camObject.CamEditorVM };
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// A new cam table; the project tree gets its element from the cam table's change handler.
        /// </summary>
        public void AddCamTable(object commandId)
        {
            try
            {
                CamObjectAdder.Add();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Removes the cam table of the current tree element from the tree and from the project, once
        /// the user agrees.
        /// </summary>
        public void DeleteCamTable(object commandId)
        {
            string elementPath = AlFramework.HMIGetCurElementPath(ElementDef.tree1);
            if (KMessageBox.Show(Locator.MainWindow, KsLanguage.LAN.ARE_U_SURE_TO_DELETE_CAM, System.Windows.MessageBoxButton.YesNo) != System.Windows.MessageBoxResult.Yes)
            {
                return;
            }
            try
            {
                // The index comes from the path string, so removing the tree element first does
                // not affect it.
                AlFramework.HMIRemoveElement(ElementDef.tree1, elementPath);
                CamObjectRepository.Delete(CamObjectRepository.CamObjects[RennoLix.KINGSTAR.TuningCore.ElementPath.GetItemModelIndex(elementPath)]);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Renames the cam table whose name is the current tree element's caption.
        /// </summary>
        public void RenameCamTable(object commandId)
        {
            string caption = AlFramework.HMIGetCaption(ElementDef.tree1, AlFramework.HMIGetCurElementPath(ElementDef.tree1));
            CamObjectRepository.CamObjects.Single(a => a.CamProfile.Name == caption).CamProfile.RenameCamCommand.Execute(null);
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
            // CamEditorCtrl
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
