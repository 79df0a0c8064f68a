/*
 * Shows a dialog for choosing a Windows printer, top and left margins, line height and print
 * timeout, and writes the choices back into a ServerAgentConfig. The config constructor fills the
 * controls from the config's WindowsPrinterConfig and from the printers installed on the machine.
 * Each text box checks its own input when it loses focus. Continue closes the dialog with OK only
 * when Validate() succeeds, and the caller then calls SetValues. SetValues parses the text boxes
 * without guarding them, so it depends on that validation having passed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{
	/// <summary>
	/// Lets the user choose a Windows printer and its print parameters.
	/// </summary>
	internal class WindowsPrinterParameters : Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms.BaseForm
	{
		#region Form members

		private System.Windows.Forms.RadioButton useDefault;
		private System.Windows.Forms.RadioButton selectPrinter;
		private System.Windows.Forms.ComboBox installedPrinters;
		private System.Windows.Forms.Button installedPrinterMinus;
		private System.Windows.Forms.Button installedPrintersPlus;
		private System.Windows.Forms.Label leftMarginLabel;
		private System.Windows.Forms.Label topMarginLabel;
		private System.Windows.Forms.TextBox topMargin;
		private System.Windows.Forms.TextBox leftMargin;
		private System.Windows.Forms.Button reselectBtn;
		private System.Windows.Forms.Button continueBtn;
		private System.Windows.Forms.CheckBox calculateLineHeight;
		private System.Windows.Forms.TextBox lineHeight;
		private System.Windows.Forms.TextBox printTimeout;
		private System.Windows.Forms.Label printTimeoutLabel;
		private readonly System.ComponentModel.Container components;
		#endregion

		public WindowsPrinterParameters()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// If config.PrinterConfig is not a WindowsPrinterConfig, the cast yields null and only the
		/// margins get non-designer values. InitializeComponent must run first because every step
		/// after it uses the controls.
		/// </summary>
		public WindowsPrinterParameters(ServerAgentConfig config)
		{
			InitializeComponent();

			// Get the windows printer configuration.
			WindowsPrinterConfig currentPrinterConfig = config.PrinterConfig as WindowsPrinterConfig;

			// Null out the printer name if it is an empty string.
			if (currentPrinterConfig != null)
			{
				if (currentPrinterConfig.PrinterName != null)
				{
					if (currentPrinterConfig.PrinterName.Trim().Length == 0)
					{
						// This changes the caller's config object in place, so a blank name is
						// treated as "no printer" here and afterwards.
						currentPrinterConfig.PrinterName = null;
					}
				}
			}
			
			// Fill the control with installed printer names.
			int currentIndex = -1;
			int itemIndex;
			// Add returns the new item's index. Names are compared trimmed and lower-cased, so "
			// HP Laser " matches "hp laser". If two printers match, the later one wins.
			foreach (String printer in PrinterSettings.InstalledPrinters)
			{
				itemIndex = installedPrinters.Items.Add(printer); 
				if (currentPrinterConfig != null && currentPrinterConfig.PrinterName != null)
				{
					if (printer.Trim().ToLower() == currentPrinterConfig.PrinterName.Trim().ToLower())
					{
						currentIndex = itemIndex;
					}
				}
			}
			
			// Enable or diable the select printer options.
			selectPrinter.Enabled = (installedPrinters.Items.Count > 0);
			
			// Position the current printer item or disable the option if there are none installed.
			if (currentIndex >= 0)
			{
				// This branch re-selects the configured printer. Setting the radio Checked values
				// raises CheckedChanged, which also sets the enabled state of the list and
				// buttons.
				installedPrinters.SelectedIndex = currentIndex;
				useDefault.Checked = false;
				selectPrinter.Checked = true;
				installedPrinters.Enabled = true;
				installedPrintersPlus.Enabled = true;
				installedPrinterMinus.Enabled = true;
			}
			else if (installedPrinters.Items.Count > 0)
			{
				// Checking useDefault fires its handler, which unchecks selectPrinter and disables
				// the list. Preselecting item 0 means that switching to selectPrinter later
				// already has a valid selection.
				useDefault.Checked = true;
				installedPrinters.SelectedIndex = 0;
			}
			else
			{
				// With no installed printers, only the default-printer option can be chosen.
				useDefault.Checked = true;
				selectPrinter.Checked = false;
				selectPrinter.Enabled = false;
				installedPrinters.Enabled = false;
				installedPrintersPlus.Enabled = false;
				installedPrinterMinus.Enabled = false;
			}

			// Transfer margin values
			if (currentPrinterConfig != null)
			{
				topMargin.Text = Convert.ToString(currentPrinterConfig.MarginTop);
				leftMargin.Text = Convert.ToString(currentPrinterConfig.MarginLeft);
				// A LineHeight of zero or less means automatic. The box then shows the placeholder
				// 17 and stays disabled.
				calculateLineHeight.Checked = (currentPrinterConfig.LineHeight <= 0.0F);
				lineHeight.Enabled = (currentPrinterConfig.LineHeight > 0.0F);
				if (lineHeight.Enabled)
				{
					lineHeight.Text = Convert.ToString(currentPrinterConfig.LineHeight);
				}
				else
				{
					lineHeight.Text = "17";
				}			
				// The timeout is copied only when a Windows config exists; otherwise the
				// designer's "20" stays.
				printTimeout.Text = (currentPrinterConfig.PrintTimeout).ToString();
			}
			else
			{
				// Without a Windows config, both margins start at 25 mm, and line height and
				// timeout keep their designer values, 17 and 20.
				topMargin.Text = "25";
				leftMargin.Text = "25";
			}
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
			this.useDefault = new System.Windows.Forms.RadioButton();
			this.selectPrinter = new System.Windows.Forms.RadioButton();
			this.installedPrinters = new System.Windows.Forms.ComboBox();
			this.installedPrinterMinus = new System.Windows.Forms.Button();
			this.installedPrintersPlus = new System.Windows.Forms.Button();
			this.leftMarginLabel = new System.Windows.Forms.Label();
			this.topMarginLabel = new System.Windows.Forms.Label();
			this.topMargin = new System.Windows.Forms.TextBox();
			this.leftMargin = new System.Windows.Forms.TextBox();
			this.reselectBtn = new System.Windows.Forms.Button();
			this.continueBtn = new System.Windows.Forms.Button();
			this.calculateLineHeight = new System.Windows.Forms.CheckBox();
			this.lineHeight = new System.Windows.Forms.TextBox();
			this.printTimeout = new System.Windows.Forms.TextBox();
			this.printTimeoutLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// useDefault
			// 
			this.useDefault.Location = new System.Drawing.Point(16, 16);
			this.useDefault.Name = "useDefault";
			this.useDefault.Size = new System.Drawing.Size(240, 24);
			this.useDefault.TabIndex = 0;
			this.useDefault.Text = "Use default Windows printer";
			this.useDefault.CheckedChanged += new System.EventHandler(this.useDefault_CheckedChanged);
			// 
			// selectPrinter
			// 
			this.selectPrinter.Location = new System.Drawing.Point(16, 40);
			this.selectPrinter.Name = "selectPrinter";
			this.selectPrinter.Size = new System.Drawing.Size(240, 24);
			this.selectPrinter.TabIndex = 1;
			this.selectPrinter.Text = "Use the following Windows printer";
			this.selectPrinter.CheckedChanged += new System.EventHandler(this.selectPrinter_CheckedChanged);
			// 
			// installedPrinters
			// 
			this.installedPrinters.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.installedPrinters.Enabled = false;
			this.installedPrinters.Location = new System.Drawing.Point(40, 64);
			this.installedPrinters.Name = "installedPrinters";
			this.installedPrinters.Size = new System.Drawing.Size(312, 21);
			this.installedPrinters.TabIndex = 2;
			this.installedPrinters.Validating += new CancelEventHandler(this.installedPrinters_Validating);
			// 
			// installedPrinterMinus
			// 
			this.installedPrinterMinus.Enabled = false;
			this.installedPrinterMinus.Location = new System.Drawing.Point(112, 88);
			this.installedPrinterMinus.Name = "installedPrinterMinus";
			this.installedPrinterMinus.Size = new System.Drawing.Size(64, 23);
			this.installedPrinterMinus.TabIndex = 4;
			this.installedPrinterMinus.Text = "Next";
			this.installedPrinterMinus.Click += new System.EventHandler(this.installedPrinterMinus_Click);
			// 
			// installedPrintersPlus
			// 
			this.installedPrintersPlus.Enabled = false;
			this.installedPrintersPlus.Location = new System.Drawing.Point(40, 88);
			this.installedPrintersPlus.Name = "installedPrintersPlus";
			this.installedPrintersPlus.Size = new System.Drawing.Size(64, 23);
			this.installedPrintersPlus.TabIndex = 3;
			this.installedPrintersPlus.Text = "Previous";
			this.installedPrintersPlus.Click += new System.EventHandler(this.installedPrintersPlus_Click);
			// 
			// leftMarginLabel
			// 
			this.leftMarginLabel.Location = new System.Drawing.Point(184, 123);
			this.leftMarginLabel.Name = "leftMarginLabel";
			this.leftMarginLabel.Size = new System.Drawing.Size(100, 23);
			this.leftMarginLabel.TabIndex = 7;
			this.leftMarginLabel.Text = "Left margin (mm):";
			// 
			// topMarginLabel
			// 
			this.topMarginLabel.Location = new System.Drawing.Point(13, 123);
			this.topMarginLabel.Name = "topMarginLabel";
			this.topMarginLabel.Size = new System.Drawing.Size(96, 23);
			this.topMarginLabel.TabIndex = 5;
			this.topMarginLabel.Text = "Top margin (mm):";
			// 
			// topMargin
			// 
			this.topMargin.Location = new System.Drawing.Point(128, 120);
			this.topMargin.Name = "topMargin";
			this.topMargin.Size = new System.Drawing.Size(48, 20);
			this.topMargin.TabIndex = 6;
			this.topMargin.Validating += new CancelEventHandler(this.topMargin_Validating);
			// 
			// leftMargin
			// 
			this.leftMargin.Location = new System.Drawing.Point(296, 120);
			this.leftMargin.Name = "leftMargin";
			this.leftMargin.Size = new System.Drawing.Size(48, 20);
			this.leftMargin.TabIndex = 8;
			this.leftMargin.Validating += new CancelEventHandler(this.leftMargin_Validating);
			// 
			// reselectBtn
			// 
			this.reselectBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.reselectBtn.Location = new System.Drawing.Point(187, 210);
			this.reselectBtn.Name = "reselectBtn";
			this.reselectBtn.Size = new System.Drawing.Size(75, 23);
			this.reselectBtn.TabIndex = 14;
			this.reselectBtn.Text = "Reselect";
			this.reselectBtn.Click += new System.EventHandler(this.reselectBtn_Click);
			// 
			// continueBtn
			// 
			this.continueBtn.Location = new System.Drawing.Point(91, 210);
			this.continueBtn.Name = "continueBtn";
			this.continueBtn.Size = new System.Drawing.Size(75, 23);
			this.continueBtn.TabIndex = 13;
			this.continueBtn.Text = "Continue";
			this.continueBtn.Click += new System.EventHandler(this.continueBtn_Click);
			// 
			// calculateLineHeight
			// 
			this.calculateLineHeight.Checked = true;
			this.calculateLineHeight.CheckState = System.Windows.Forms.CheckState.Checked;
			this.calculateLineHeight.Location = new System.Drawing.Point(16, 142);
			this.calculateLineHeight.Name = "calculateLineHeight";
			this.calculateLineHeight.Size = new System.Drawing.Size(200, 24);
			this.calculateLineHeight.TabIndex = 9;
			this.calculateLineHeight.Text = "Automatically calculate line height";
			this.calculateLineHeight.CheckedChanged += new System.EventHandler(this.calculateLineHeight_CheckedChanged);
			// 
			// lineHeight
			// 
			this.lineHeight.Enabled = false;
			this.lineHeight.Location = new System.Drawing.Point(216, 144);
			this.lineHeight.Name = "lineHeight";
			this.lineHeight.Size = new System.Drawing.Size(48, 20);
			this.lineHeight.TabIndex = 10;
			this.lineHeight.Text = "17";
			this.lineHeight.Validating += new CancelEventHandler(this.lineHeight_Validating);
			// 
			// printTimeout
			// 
			this.printTimeout.Location = new System.Drawing.Point(216, 168);
			this.printTimeout.Name = "printTimeout";
			this.printTimeout.Size = new System.Drawing.Size(48, 20);
			this.printTimeout.TabIndex = 12;
			this.printTimeout.Text = "20";
			this.printTimeout.Validating += new CancelEventHandler(this.printTimeout_Validating);
			// 
			// printTimeoutLabel
			// 
			this.printTimeoutLabel.Location = new System.Drawing.Point(13, 171);
			this.printTimeoutLabel.Name = "printTimeoutLabel";
			this.printTimeoutLabel.Size = new System.Drawing.Size(149, 23);
			this.printTimeoutLabel.TabIndex = 11;
			this.printTimeoutLabel.Text = "Print timeout (seconds):";
			// 
			// WindowsPrinterParameters
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(362, 243);
			this.Controls.Add(this.printTimeout);
			this.Controls.Add(this.printTimeoutLabel);
			this.Controls.Add(this.lineHeight);
			this.Controls.Add(this.leftMargin);
			this.Controls.Add(this.topMargin);
			this.Controls.Add(this.calculateLineHeight);
			this.Controls.Add(this.reselectBtn);
			this.Controls.Add(this.continueBtn);
			this.Controls.Add(this.topMarginLabel);
			this.Controls.Add(this.leftMarginLabel);
			this.Controls.Add(this.installedPrinterMinus);
			this.Controls.Add(this.installedPrintersPlus);
			this.Controls.Add(this.installedPrinters);
			this.Controls.Add(this.selectPrinter);
			this.Controls.Add(this.useDefault);
			this.Name = "WindowsPrinterParameters";
			this.Validating += new CancelEventHandler(this.WindowsPrinterParameters_Validating);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region Public Methods	
		/// <summary>
		/// Set the values expected in this panel.
		/// </summary>
		public void SetValues(ServerAgentConfig config)
		{
			// Builds a new object instead of editing the old one. float.Parse and Int32.Parse
			// throw on invalid text, so call this only after validation.
			WindowsPrinterConfig currentPrinterConfig = new WindowsPrinterConfig();
			currentPrinterConfig.MarginTop = float.Parse(topMargin.Text);
			currentPrinterConfig.MarginLeft = float.Parse(leftMargin.Text);
			if (this.useDefault.Checked)
			{
				currentPrinterConfig.PrinterName = null;
			}
			else
			{
				// Reads the selected item. This assumes a selection exists, which the form-level
				// Validating handler requires when selectPrinter is checked.
				currentPrinterConfig.PrinterName = this.installedPrinters.Items[this.installedPrinters.SelectedIndex] as String;
			}	

			// Line height.
			if (!calculateLineHeight.Checked)
			{
				currentPrinterConfig.LineHeight = float.Parse(lineHeight.Text);
			}
			else
			{
				// Stores zero as the automatic-height marker, which the constructor reads back
				// through its <= 0 test.
				currentPrinterConfig.LineHeight = 0.0F;
			}

			// Print Timeout.
			currentPrinterConfig.PrintTimeout = Int32.Parse(printTimeout.Text);
		
			// Store these values back into the configuration structure.
			config.PrinterConfig = currentPrinterConfig;
		}
		#endregion

		#region Control Event Handlers
		/// <summary>
		/// The "Previous" button delegates to the base form's ControlPlus on the printer list.
		/// </summary>
		private void installedPrintersPlus_Click(object sender, System.EventArgs e)
		{
			this.ControlPlus(this.installedPrinters);
		}

		/// <summary>
		/// The "Next" button delegates to the base form's ControlMinus on the printer list.
		/// </summary>
		private void installedPrinterMinus_Click(object sender, System.EventArgs e)
		{
			this.ControlMinus(this.installedPrinters);
		}

		/// <summary>
		/// Parses only to test the text and discards the result. A failed parse cancels validation
		/// and keeps focus in the box.
		/// </summary>
		private void topMargin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				float currentValue = float.Parse(topMargin.Text);
			}
			catch
			{
				e.Cancel = true;
				this.topMargin.Focus();
			}
		}

		private void leftMargin_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				float currentValue = float.Parse(leftMargin.Text);
			}
			catch
			{
				e.Cancel = true;
				this.leftMargin.Focus();
			}		
		}

		/// <summary>
		/// Rejects leaving the combo box while nothing is selected.
		/// </summary>
		private void installedPrinters_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.installedPrinters.SelectedIndex < 0)
			{
				e.Cancel = true;
				this.installedPrinters.Focus();
			}
		}

		private void lineHeight_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				float currentValue = float.Parse(lineHeight.Text);
			}
			catch
			{
				e.Cancel = true;
				this.lineHeight.Focus();
			}		
		}

		/// <summary>
		/// The timeout must be an integer of at least 5 seconds. For example, "5" passes, while "4"
		/// and "abc" both cancel.
		/// </summary>
		private void printTimeout_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				int currentValue = Int32.Parse(printTimeout.Text);
				if (currentValue < 5)
				{
					e.Cancel = true;
					this.printTimeout.Focus();
				}
			}
			catch
			{
				e.Cancel = true;
				this.printTimeout.Focus();
			}		
		}

		/// <summary>
		/// This handler and the next keep the two radios exclusive. Each sets the other's Checked,
		/// which fires the other handler once. The chain stops because assigning an unchanged
		/// Checked value raises no event.
		/// </summary>
		private void useDefault_CheckedChanged(object sender, System.EventArgs e)
		{
			selectPrinter.Checked = !useDefault.Checked;
			installedPrinters.Enabled = selectPrinter.Checked;
			installedPrintersPlus.Enabled = selectPrinter.Checked;
			installedPrinterMinus.Enabled = selectPrinter.Checked;
		}

		private void selectPrinter_CheckedChanged(object sender, System.EventArgs e)
		{
			useDefault.Checked = !selectPrinter.Checked;
			installedPrinters.Enabled = selectPrinter.Checked;
			installedPrintersPlus.Enabled = selectPrinter.Checked;
			installedPrinterMinus.Enabled = selectPrinter.Checked;
		}

		private void continueBtn_Click(object sender, System.EventArgs e)
		{
			// If any validation is cancelled, Validate returns false, DialogResult stays unset and
			// the dialog stays open.
			if (this.Validate())
			{
				this.DialogResult = System.Windows.Forms.DialogResult.OK;
			}
		}

		private void reselectBtn_Click(object sender, System.EventArgs e)
		{
			// The designer already sets this button's DialogResult to Cancel, so this assignment
			// gives the same result.
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		private void calculateLineHeight_CheckedChanged(object sender, System.EventArgs e)
		{
			// Typing a line height is allowed only when automatic calculation is off.
			lineHeight.Enabled = !this.calculateLineHeight.Checked;
		}

		/// <summary>
		/// Requires a printer selection only when the specific-printer option is chosen.
		/// </summary>
		private void WindowsPrinterParameters_Validating(object sender, CancelEventArgs e)
		{
			if (this.selectPrinter.Checked)
			{
				if (this.installedPrinters.SelectedIndex < 0)
				{
					e.Cancel = true;
					this.installedPrinters.Focus();
				}
			}
		}
		#endregion
	}
}
