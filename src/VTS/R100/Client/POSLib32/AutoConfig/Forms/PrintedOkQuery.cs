/*
 * Modal yes/no prompt that asks whether the test page printed correctly; the caller reads
 * DialogResult. Unlike the print prompt, this form sets no AcceptButton, and Escape goes through
 * the No button as the cancel button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{
	/// <summary>
	/// Summary description for PrintedOkQuery.
	/// </summary>
	internal class PrintedOkQuery : BaseForm
	{
		private System.Windows.Forms.Button noBtn;
		private System.Windows.Forms.Button yesBtn;
		private System.Windows.Forms.Label message;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PrintedOkQuery()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
			this.noBtn.TabIndex = 2;
			this.noBtn.Text = "No";
			this.noBtn.Click += new System.EventHandler(this.noBtn_Click);
			// 
			// yesBtn
			// 
			this.yesBtn.Location = new System.Drawing.Point(56, 64);
			this.yesBtn.Name = "yesBtn";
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
			this.message.Text = "Did the test page print correctly?";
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
		#endregion

		private void yesBtn_Click(object sender, System.EventArgs e)
		{
			// Yes is set only when Validate succeeds, so a failed validation leaves the dialog
			// open.
			if (this.Validate())
			{
				this.DialogResult = DialogResult.Yes;
			}
		}

		private void noBtn_Click(object sender, System.EventArgs e)
		{
			// Replaces the Cancel result that noBtn carries from the designer, so the caller sees
			// No.
			this.DialogResult = DialogResult.No;
		}
	}
}
