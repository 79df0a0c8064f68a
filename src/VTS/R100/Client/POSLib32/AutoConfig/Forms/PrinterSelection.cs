/*
 * Dialog that asks which kind of receipt printer to use and turns the answer into a new printer
 * config object. Clicking Direct Serial Printer or Windows Printer stores a new
 * SerialPrinterConfig or WindowsPrinterConfig in printerConfig_ and closes the dialog with OK.
 * Cancel closes it without setting printerConfig_. The caller then passes its ServerAgentConfig to
 * SetValues, which copies the choice into it, so that call only reflects a selection made before
 * it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{
	internal class PrinterSelection : BaseForm
	{
		private System.Windows.Forms.Button serialPrinterBtn;
		private System.Windows.Forms.Button windowsPrinterBtn;
		private System.Windows.Forms.Button cancelBtn;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Label message;

		//Newly created printer config selected by the user.
		private PrinterConfig printerConfig_ = null;

		public PrinterSelection()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Initialise();
		}

        public PrinterSelection(ServerAgentConfig config)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Initialise();
		}

		private void Initialise()
		{
            try
            {
                // Windows Printer is offered only when at least one printer is installed. If
                // enumerating printers throws, the button is disabled instead of the exception
                // stopping the form from opening.
                windowsPrinterBtn.Enabled = PrinterSettings.InstalledPrinters.Count > 0;
            }
            catch
            {
                windowsPrinterBtn.Enabled = false;
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.serialPrinterBtn = new System.Windows.Forms.Button();
			this.windowsPrinterBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.message = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// serialPrinterBtn
			// 
			this.serialPrinterBtn.Location = new Point(8, 40);
			this.serialPrinterBtn.Name = "serialPrinterBtn";
			this.serialPrinterBtn.Size = new Size(128, 23);
			this.serialPrinterBtn.TabIndex = 0;
			this.serialPrinterBtn.Text = "Direct Serial Printer";
			this.serialPrinterBtn.Click += new System.EventHandler(this.serialPrinterBtn_Click);
			// 
			// windowsPrinterBtn
			// 
			this.windowsPrinterBtn.Location = new Point(152, 40);
			this.windowsPrinterBtn.Name = "windowsPrinterBtn";
			this.windowsPrinterBtn.Size = new Size(128, 23);
			this.windowsPrinterBtn.TabIndex = 1;
			this.windowsPrinterBtn.Text = "Windows Printer";
			this.windowsPrinterBtn.Click += new System.EventHandler(this.windowsPrinterBtn_Click);
			// 
			// cancelBtn
			//
			this.cancelBtn.DialogResult = DialogResult.Cancel;
			this.cancelBtn.Location = new Point(104, 80);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.TabIndex = 2;
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
			// 
			// message
			//
			this.message.Location = new Point(8, 8);
			this.message.Name = "message";
			this.message.Size = new Size(272, 23);
			this.message.TabIndex = 3;
			this.message.Text = "Select the printer type used for printing receipts:";
			// 
			// PrinterSelection
			//
			this.AutoScaleBaseSize = new Size(5, 13);
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new Size(290, 112);
			this.Controls.Add(this.message);
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.windowsPrinterBtn);
			this.Controls.Add(this.serialPrinterBtn);
			this.Name = "PrinterSelection";
			this.ResumeLayout(false);
		}
		#endregion


		/// <summary>
		/// An existing config of the same type is kept, so its settings survive running the dialog
		/// again. For example, an existing SerialPrinterConfig followed by a new serial choice
		/// leaves the old object in place, while a Windows choice replaces it. If either side is
		/// null, the new value is assigned outright, so with no selection the config's printer
		/// becomes null.
		/// </summary>
		public void SetValues(ServerAgentConfig config)
		{
			if(config.PrinterConfig != null && printerConfig_ != null)
			{
				//the type has not been changed. do not overwrite config.
				if(config.PrinterConfig.GetType() != printerConfig_.GetType())
				{
					config.PrinterConfig = printerConfig_;
				}
			}
			else
			{
				config.PrinterConfig = printerConfig_;
			}
		}

		private void serialPrinterBtn_Click(object sender, System.EventArgs e)
		{
			// The choice is recorded only when validation succeeds. Setting DialogResult on a
			// modal form closes it.
			if(this.Validate())
			{
				printerConfig_ = new SerialPrinterConfig();
				DialogResult = DialogResult.OK;
			}
		}

		private void windowsPrinterBtn_Click(object sender, System.EventArgs e)
		{
			if(this.Validate())
			{
				printerConfig_ = new WindowsPrinterConfig();
				DialogResult = DialogResult.OK;
			}
		}

		private void cancelBtn_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
	}
}
