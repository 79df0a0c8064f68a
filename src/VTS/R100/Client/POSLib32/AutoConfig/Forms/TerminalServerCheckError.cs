/*
 * Error dialog shown when a Terminal Server connection fails, with a fixed message, a second label
 * for the exception text and a single Ok button.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{
   internal class TerminalServerCheckError : BaseForm
   {
      private System.Windows.Forms.Label message;
      private System.Windows.Forms.Label additionalInfo;
      private System.Windows.Forms.Button okBtn;
      private System.ComponentModel.Container components = null;

      public TerminalServerCheckError()
      {
         InitializeComponent ();
      }

      public TerminalServerCheckError ( Exception ex )
      {
         InitializeComponent ();

			// Without an exception the detail label stays empty.
			if ( ex != null )
			{
            additionalInfo.Text = ex.Message;
			}
      }

      protected override void Dispose( bool disposing )
      {
         if ( disposing )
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
            this.message = new System.Windows.Forms.Label();
            this.additionalInfo = new System.Windows.Forms.Label();
            this.okBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // message
            // 
            this.message.Location = new System.Drawing.Point(8, 8);
            this.message.Name = "message";
            this.message.Size = new System.Drawing.Size(264, 32);
            this.message.TabIndex = 0;
            this.message.Text = "The connection to the Terminal Server failed. Additional information:";
            this.message.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // additionalInfo
            // 
            this.additionalInfo.Location = new System.Drawing.Point(8, 48);
            this.additionalInfo.Name = "additionalInfo";
            this.additionalInfo.Size = new System.Drawing.Size(264, 40);
            this.additionalInfo.TabIndex = 1;
            this.additionalInfo.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // okBtn
            // 
            this.okBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.okBtn.Location = new System.Drawing.Point(96, 96);
            this.okBtn.Name = "okBtn";
            this.okBtn.TabIndex = 0;
            this.okBtn.Text = "Ok";
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // TerminalServerCheckError
            // 
            this.AcceptButton = this.okBtn;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.okBtn;
            this.ClientSize = new System.Drawing.Size(274, 128);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.additionalInfo);
            this.Controls.Add(this.message);
            this.Name = "TerminalServerCheckError";
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Clicking applies the button's own DialogResult of Cancel first; this handler then
		/// replaces it with OK when Validate succeeds.
		/// </summary>
		private void okBtn_Click(object sender, System.EventArgs e)
		{
         if ( this.Validate () )
         { 
				DialogResult = DialogResult.OK;
         }
		}
   }
}
