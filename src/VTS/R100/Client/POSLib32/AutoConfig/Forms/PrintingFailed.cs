/*
 * Modal Yes/No prompt shown after a print failure, asking whether to reconfigure the printer; the
 * answer is reported through DialogResult.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;    

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{
    /// <summary>
    /// Summary description for PrintedOkQuery.
    /// </summary>
    internal class PrintingFailed : BaseForm
    {
        private System.Windows.Forms.Button noBtn;
        private System.Windows.Forms.Button yesBtn;
        private System.Windows.Forms.Label message;
        private System.ComponentModel.Container components = null;

        public PrintingFailed()
        {
            InitializeComponent();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.noBtn = new System.Windows.Forms.Button();
            this.yesBtn = new System.Windows.Forms.Button();
            this.message = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // noBtn
            // 
            this.noBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.noBtn.Location = new System.Drawing.Point(152, 64);
            this.noBtn.Name = "noBtn";
            this.noBtn.Size = new System.Drawing.Size(75, 23);
            this.noBtn.TabIndex = 2;
            this.noBtn.Text = "No";
            this.noBtn.Click += new System.EventHandler(this.noBtn_Click);
            // 
            // yesBtn
            // 
            this.yesBtn.Location = new System.Drawing.Point(56, 64);
            this.yesBtn.Name = "yesBtn";
            this.yesBtn.Size = new System.Drawing.Size(75, 23);
            this.yesBtn.TabIndex = 1;
            this.yesBtn.Text = "Yes";
            this.yesBtn.Click += new System.EventHandler(this.yesBtn_Click);
            // 
            // message
            // 
            this.message.Location = new System.Drawing.Point(8, 8);
            this.message.Name = "message";
            this.message.Size = new System.Drawing.Size(280, 56);
            this.message.TabIndex = 0;
            this.message.Text = "Printing Failed!\r\nReconfigure printer?";
            this.message.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PrintedOkQuery
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.noBtn;
            this.ClientSize = new System.Drawing.Size(290, 96);
            this.Controls.Add(this.noBtn);
            this.Controls.Add(this.yesBtn);
            this.Controls.Add(this.message);
            this.Name = "PrintedOkQuery";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Yes sets DialogResult.Yes, closing the dialog, only when Validate() succeeds; otherwise
        /// the form stays open.
        /// </summary>
        private void yesBtn_Click(object sender, System.EventArgs e)
        {
            if (Validate())
            {
                this.DialogResult = DialogResult.Yes;
            }
        }

        /// <summary>
        /// Escape also reaches this handler because noBtn is the CancelButton. The button first
        /// sets Cancel from its DialogResult property, and this handler then overwrites that with
        /// No.
        /// </summary>
        private void noBtn_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = DialogResult.No;
        }
    }
}
