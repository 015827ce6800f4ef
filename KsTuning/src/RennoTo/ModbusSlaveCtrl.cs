/*
 * Shows the Modbus slave WPF view inside a Windows Forms control that a COM host creates. The
 * constructor builds a panel that fills the control and passes it to SetWpfElementHost. The view
 * itself comes from the GetNewWpfUserControl override. A failure in either place is shown in a
 * message box, logged and rethrown.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using RennoLix.KINGSTAR.AppCore;

namespace KsTuning.RennoTo
{
    /// <summary>
    /// The Modbus slave page of the project tree. The host creates this control through COM by this
    /// Guid and ProgId, so changing either breaks existing registrations.
    /// </summary>
    [Guid("B18B6E14-AE05-4616-98D5-7AADC5249A82")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("RennoTo.ModbusSlaveCtrl")]
    public class ModbusSlaveCtrl : LogicLabControlBase, IModbusSlaveCtrl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;

        private static readonly log4net.ILog _logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ModbusSlaveCtrl()
        {
            // Under unit tests the constructor returns before building the panel, so the control
            // has no children.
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
                System.Windows.Forms.MessageBox.Show(ex.ToString());
                _logger.Error(ex.ToString());
                // Rethrowing after the message box and the log lets the code creating the control
                // see the failure too.
                throw;
            }
        }

        /// <summary>
        /// The project's Modbus slave variables.
        /// </summary>
        protected override System.Windows.Controls.UserControl GetNewWpfUserControl()
        {
            try
            {
                // Each call creates a new view instance.
                return new ModbusSlaveView();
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

        /// <summary>
        /// The panel is docked to fill, so it resizes with the control rather than keeping its 344
        /// by 274 design size.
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
            // ModbusSlaveCtrl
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
