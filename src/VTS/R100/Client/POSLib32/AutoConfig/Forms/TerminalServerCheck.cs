using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{
    /// <summary>
    /// Summary description for TerminalServerCheck.
    /// </summary>
    internal class TerminalServerCheck : BaseForm
    {
        private System.Windows.Forms.Label message;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public TerminalServerCheck()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.message = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // message
            // 
            this.message.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.message.Location = new System.Drawing.Point(8, 8);
            this.message.Name = "message";
            this.message.Size = new System.Drawing.Size(280, 88);
            this.message.TabIndex = 0;
            this.message.Text = "Connecting to the Terminal Server. Please wait...";
            this.message.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TerminalServerCheck
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(298, 104);
            this.Controls.Add(this.message);
            this.Name = "TerminalServerCheck";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
