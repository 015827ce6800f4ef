/*
 * COM-visible WinForms control that hosts ConnectionSettingsView in a docked panel. Any exception
 * during construction or view creation is shown in a message box, logged and rethrown. Disposal
 * releases the components container before the base.
 */
using System;
using log4net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Controls;

namespace KsTuning.RennoTo
{
    [Guid("6161BF65-439C-42E4-917B-194B7FC9631E")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("RennoTo.ConnectionSettingsCtrl")]
    public class ConnectionSettingsCtrl : LogicLabControlBase, IConnectionSettingsCtrl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ConnectionSettingsCtrl()
        {

            // There is no unit-test guard here, so the panel and the WPF host are set up on every
            // construction.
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

        //用于被重载的虚函数   get New WPF UserControl
        protected override System.Windows.Controls.UserControl GetNewWpfUserControl()
        {
            try
            {
                // A new ConnectionSettingsView is made on each call, and its Loaded handler
                // captures the LogicLab window handle.
                return new ConnectionSettingsView();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                throw;
            }
        }

        public void OnBeforeLoad(string fileName)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates panel1, docked to fill the control, which the constructor hands to
        /// SetWpfElementHost.
        /// </summary>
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
            // ConnectionSettingsCtrl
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
