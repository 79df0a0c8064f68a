/*
 * Dialog that collects a terminal server host and port, either blank or prefilled from a
 * ServerAgentConfig, and writes them back through SetValues. Continue is enabled only while the
 * host box holds non-blank text. The port text must parse as an Int32 before Continue sets
 * DialogResult to OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{
	/// <summary>
	/// Summary description for TerminalServerForm.
	/// </summary>
	internal class TerminalServerForm : BaseForm 
	{
		private System.Windows.Forms.Label hostLabel;
		private System.Windows.Forms.TextBox host;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.Button continueBtn;
		private System.Windows.Forms.Button cancelBtn;
		private System.Windows.Forms.TextBox port;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public TerminalServerForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Runs the handler once so that Continue starts disabled while the host box is empty.
			host_TextChanged(this, null);
		}

		public TerminalServerForm(ServerAgentConfig config)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			host.Text = config.TerminalServerAddress;
			port.Text = Convert.ToString(config.TerminalServerPort);
			// Refreshes the Continue button for the prefilled host, since setting Text before this
			// point may leave its state stale.
			host_TextChanged(this, null);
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
			this.host = new System.Windows.Forms.TextBox();
			this.hostLabel = new System.Windows.Forms.Label();
			this.portLabel = new System.Windows.Forms.Label();
			this.continueBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.port = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// host
			// 
			this.host.Location = new System.Drawing.Point(8, 40);
			this.host.Name = "host";
			this.host.Size = new System.Drawing.Size(264, 20);
			this.host.TabIndex = 0;
			this.host.Text = "";
			this.host.TextChanged += new System.EventHandler(this.host_TextChanged);
			// 
			// hostLabel
			// 
			this.hostLabel.Location = new System.Drawing.Point(8, 16);
			this.hostLabel.Name = "hostLabel";
			this.hostLabel.Size = new System.Drawing.Size(264, 23);
			this.hostLabel.TabIndex = 1;
			this.hostLabel.Text = "Enter Terminal Server hostname or IP address:";
			// 
			// portLabel
			// 
			this.portLabel.Location = new System.Drawing.Point(8, 72);
			this.portLabel.Name = "portLabel";
			this.portLabel.Size = new System.Drawing.Size(264, 23);
			this.portLabel.TabIndex = 2;
			this.portLabel.Text = "Enter Terminal Server connection port:";
			// 
			// continueBtn
			// 
			this.continueBtn.Location = new System.Drawing.Point(56, 136);
			this.continueBtn.Name = "continueBtn";
			this.continueBtn.TabIndex = 2;
			this.continueBtn.Text = "Continue";
			this.continueBtn.Click += new System.EventHandler(this.continueBtn_Click);
			// 
			// cancelBtn
			// 
			this.cancelBtn.CausesValidation = false;
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.Location = new System.Drawing.Point(152, 136);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.TabIndex = 3;
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
			// 
			// port
			// 
			this.port.Location = new System.Drawing.Point(8, 96);
			this.port.Name = "port";
			this.port.Size = new System.Drawing.Size(264, 20);
			this.port.TabIndex = 1;
			this.port.Text = "";
			this.port.Validating += new System.ComponentModel.CancelEventHandler(this.port_Validating);
			// 
			// TerminalServerForm
			// 
			this.AcceptButton = this.continueBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new System.Drawing.Size(282, 168);
			this.Controls.Add(this.port);
			this.Controls.Add(this.host);
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.continueBtn);
			this.Controls.Add(this.portLabel);
			this.Controls.Add(this.hostLabel);
			this.Name = "TerminalServerForm";
			this.ResumeLayout(false);

		}
		#endregion

		public void SetValues(ServerAgentConfig config)
		{
			config.TerminalServerAddress = host.Text;
            // A blank or whitespace-only host, such as "  ", falls back to the loopback address.
            if (config.TerminalServerAddress == null || (config.TerminalServerAddress != null && config.TerminalServerAddress.Trim().Length == 0))
                config.TerminalServerAddress = "127.0.0.1";             
			// Int32.Parse throws on non-numeric text, so call this only after the dialog has
			// closed with OK and validation has passed.
			config.TerminalServerPort = Int32.Parse(port.Text);

		}

		private void continueBtn_Click(object sender, System.EventArgs e)
		{
			// If port_Validating cancels, Validate returns false and the dialog stays open.
			if (this.Validate())
			{
				this.DialogResult = DialogResult.OK;
			}
			
		}

		private void cancelBtn_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// A parse failure on text such as "abc" cancels validation and returns focus to the port
		/// box. The Cancel button skips validation, so it still closes the dialog.
		/// </summary>
		private void port_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				int port = Int32.Parse(this.port.Text);
			}
			catch 
			{
				e.Cancel = true;
				this.port.Focus();
			}
		}

		private void host_TextChanged(object sender, System.EventArgs e)
		{
			continueBtn.Enabled = (host.Text != null && host.Text.Trim().Length > 0);
		}
	}
}
