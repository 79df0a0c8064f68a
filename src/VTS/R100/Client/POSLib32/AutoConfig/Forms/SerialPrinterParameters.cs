/*
 * Collects serial receipt printer settings in a dialog and writes them into a ServerAgentConfig as
 * a new SerialPrinterConfig. The constructor first fills a model list with built-in hex command
 * sets, then loads an existing serial config into the controls. Picking a built-in model
 * overwrites and locks the four command boxes, while the first entry, Custom, leaves them
 * editable. Each command box is checked as its text changes and again when Continue is pressed,
 * which sets OK only if every check passes. SetValues reads the controls back, repeating the hex
 * checks but throwing ApplicationException instead of showing warnings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Galsabex.Payments.Core;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{
	/// <summary>
	/// Dialog for entering the serial printer parameters.
	/// </summary>
	internal class SerialPrinterParameters : BaseForm
	{		
		#region Serial port parameters controls
		private System.Windows.Forms.Label	comPortLabel;
		private System.Windows.Forms.Label	baudRateLabel;
		private System.Windows.Forms.Label	parityLabel;
		private System.Windows.Forms.Label	stopBitsLabel;
		private System.Windows.Forms.Label	dataBitsLabel;
		private System.Windows.Forms.Label	cutCommandLabel;
		private System.Windows.Forms.TextBox comPort;
		private System.Windows.Forms.ComboBox parity;
		private System.Windows.Forms.ComboBox stopBits;
		private System.Windows.Forms.ComboBox dataBits;
		private System.Windows.Forms.TextBox cutCommand;

		private System.Windows.Forms.Button	continueBtn;
		private System.Windows.Forms.Button	reselectBtn;
		private System.Windows.Forms.Button parityPrevious;
		private System.Windows.Forms.Button parityNext;
		private System.Windows.Forms.Button stopBitsPrevious;
		private System.Windows.Forms.Button stopBitsNext;
		private System.Windows.Forms.Button dataBitsPrevious;
		private System.Windows.Forms.Button dataBitsNext;
		private System.Windows.Forms.ComboBox baudRate;
		private System.Windows.Forms.Button baudRatePrevious;
		private System.Windows.Forms.Button baudRateNext;
		/// <summary>
		/// Warning icons beside the four command boxes start hidden, and the validation methods
		/// show them when their box holds bad hex text.
		/// </summary>
		private System.Windows.Forms.PictureBox cutCommandWarning;
		private System.Windows.Forms.PictureBox statusCommandWarning;
		private System.Windows.Forms.TextBox statusCommand;
		private System.Windows.Forms.Label statsuCommandLabel;
		private System.Windows.Forms.PictureBox statusCommandMasksWarning;
		private System.Windows.Forms.TextBox statusCommandMasks;
		private System.Windows.Forms.Label statusCommandMasksLable;
		private System.Windows.Forms.PictureBox statusCommandValuesWarning;
		private System.Windows.Forms.Label statusCommandValuesLable;
		private System.Windows.Forms.TextBox statusCommandValues;

		#endregion
		#region Supported printers
		/// <summary>
		/// One entry of the model combo box: a display name plus the hex command strings that are
		/// copied into the command boxes when it is selected. ToString returns the name, so the
		/// combo box lists entries by name.
		/// </summary>
		private class PrinterModel
		{
			public readonly string ModelName;
			public readonly string CutCommand;
			public readonly string StatusCommand;
			public readonly string StatusCommandResponseMasks;
			public readonly string StatusCommandResponseValues;
			
			public PrinterModel(string modelName, string cutCommand, string statusCommand, string statusCommandResponseMasks, string statusCommandResponseValues)
			{
				this.ModelName = modelName;
				this.CutCommand = cutCommand;
				this.StatusCommand = statusCommand;
				this.StatusCommandResponseMasks = statusCommandResponseMasks;
				this.StatusCommandResponseValues = statusCommandResponseValues;
			}

			public override string ToString()
			{
				return this.ModelName;
			}
		}
		#endregion
		#region Constructor and Paint methods

		#region constructors
		/// <summary>
		/// Loads the model list and selects Custom, but leaves the baud rate, parity, stop bits and
		/// data bits combos with no selection.
		/// </summary>
		public SerialPrinterParameters()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.LoadPrinterModels();
		}
		public SerialPrinterParameters(ServerAgentConfig config)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Models must be loaded before any config value is applied, because selecting a model
			// overwrites the command boxes.
			this.LoadPrinterModels();
			// Replaces the designer's warning icons with the shared image when one is available.
			if(ImageCollection.ValidationWarning != null)
			{
				this.cutCommandWarning.Image = ImageCollection.ValidationWarning;			
				this.statusCommandWarning.Image = ImageCollection.ValidationWarning;
				this.statusCommandMasksWarning.Image = ImageCollection.ValidationWarning;
				this.statusCommandValuesWarning.Image = ImageCollection.ValidationWarning;
			}

			// Only a SerialPrinterConfig is loaded into the controls. Any other or null printer
			// config gets the defaults below.
			SerialPrinterConfig serialPrinterConfig = config.PrinterConfig as SerialPrinterConfig;
			if (serialPrinterConfig != null)
			{
				this.comPort.Text = serialPrinterConfig.ComPort;
				this.baudRate.Text = Convert.ToString(serialPrinterConfig.BaudRate);
				this.ControlAssign(this.baudRate,Convert.ToString(serialPrinterConfig.BaudRate));
				this.ControlAssign(this.parity, SerialPrinterConfig.GetParity(serialPrinterConfig.Parity));
				this.ControlAssign(this.stopBits, SerialPrinterConfig.GetStopBits(serialPrinterConfig.StopBits));
				this.ControlAssign(this.dataBits, SerialPrinterConfig.GetByteSize(serialPrinterConfig.ByteSize));
				this.hardwareFlowControl.Checked = serialPrinterConfig.HardwareFlowControl;
				
				// Index 0 is Custom and LoadPrinterModels already selected it, so this fires no
				// change event. The stored command strings written next stay in place and stay
				// editable.
				this.printerModel.SelectedIndex = 0;

				this.cutCommand.Text = serialPrinterConfig.CutCommand;
				this.statusCommand.Text = serialPrinterConfig.StatusCommand;
				this.statusCommandMasks.Text = serialPrinterConfig.StatusCommandResponseMasks;
				this.statusCommandValues.Text = serialPrinterConfig.StatusCommandResponseValues;

				// A named model that matches a list entry changes the selection, which fires
				// printerModel_SelectedIndexChanged. That handler replaces the command text just
				// loaded with the model's built-in strings and disables the boxes. A model name
				// with no match keeps Custom and the stored strings. Example: a stored Model of
				// "Epson TM-T60/TM-T80" selects index 2, and the status command box shows "1B76".
				if (serialPrinterConfig.Model != "Custom")
				{
					for (int i = 0; i < this.printerModel.Items.Count; i++)
					{
						PrinterModel printerModel = this.printerModel.Items[i] as PrinterModel;
						if (printerModel != null)
						{
							// Equals is an exact, case-sensitive match on the name.
							if (printerModel.ModelName.Equals(serialPrinterConfig.Model))
							{
								this.printerModel.SelectedIndex = i;
								break;
							}
						}
					}
				}
			}
			else
			{
				// These are defaults for a new configuration. Index 0 is "No" parity, 1 stop bit
				// and 8 data bits; the baud rate is the config's own default.
				this.ControlAssign(this.baudRate, Convert.ToString(new SerialPrinterConfig().BaudRate));
				this.parity.SelectedIndex = 0;
				this.stopBits.SelectedIndex = 0;
				this.dataBits.SelectedIndex = 0;
				this.printerModel.SelectedIndex = 0;
			}

		}
		#endregion
        /// <summary>
        /// The printer model combo holds PrinterModel objects, and its index 0 must stay the Custom
        /// entry, because the selection handler treats only that index as editable.
        /// </summary>
        private System.Windows.Forms.CheckBox hardwareFlowControl;
        private System.Windows.Forms.Label printerModelLable;
        private System.Windows.Forms.ComboBox printerModel;
        private System.Windows.Forms.Button printerModelPrevious;
        private System.Windows.Forms.Button printerModelNext;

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

		#endregion		
		#region Designer generated methods
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components;
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SerialPrinterParameters));
			this.comPortLabel = new System.Windows.Forms.Label();
			this.baudRateLabel = new System.Windows.Forms.Label();
			this.parityLabel = new System.Windows.Forms.Label();
			this.stopBitsLabel = new System.Windows.Forms.Label();
			this.dataBitsLabel = new System.Windows.Forms.Label();
			this.cutCommandLabel = new System.Windows.Forms.Label();
			this.comPort = new System.Windows.Forms.TextBox();
			this.parity = new System.Windows.Forms.ComboBox();
			this.stopBits = new System.Windows.Forms.ComboBox();
			this.dataBits = new System.Windows.Forms.ComboBox();
			this.cutCommand = new System.Windows.Forms.TextBox();
			this.continueBtn = new System.Windows.Forms.Button();
			this.reselectBtn = new System.Windows.Forms.Button();
			this.parityPrevious = new System.Windows.Forms.Button();
			this.parityNext = new System.Windows.Forms.Button();
			this.stopBitsPrevious = new System.Windows.Forms.Button();
			this.stopBitsNext = new System.Windows.Forms.Button();
			this.dataBitsPrevious = new System.Windows.Forms.Button();
			this.dataBitsNext = new System.Windows.Forms.Button();
			this.baudRate = new System.Windows.Forms.ComboBox();
			this.baudRatePrevious = new System.Windows.Forms.Button();
			this.baudRateNext = new System.Windows.Forms.Button();
			this.cutCommandWarning = new System.Windows.Forms.PictureBox();
			this.statusCommandWarning = new System.Windows.Forms.PictureBox();
			this.statusCommand = new System.Windows.Forms.TextBox();
			this.statsuCommandLabel = new System.Windows.Forms.Label();
			this.statusCommandMasksWarning = new System.Windows.Forms.PictureBox();
			this.statusCommandMasks = new System.Windows.Forms.TextBox();
			this.statusCommandMasksLable = new System.Windows.Forms.Label();
			this.statusCommandValuesWarning = new System.Windows.Forms.PictureBox();
			this.statusCommandValues = new System.Windows.Forms.TextBox();
			this.statusCommandValuesLable = new System.Windows.Forms.Label();
			this.hardwareFlowControl = new System.Windows.Forms.CheckBox();
			this.printerModelLable = new System.Windows.Forms.Label();
			this.printerModel = new System.Windows.Forms.ComboBox();
			this.printerModelPrevious = new System.Windows.Forms.Button();
			this.printerModelNext = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.cutCommandWarning)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusCommandWarning)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusCommandMasksWarning)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusCommandValuesWarning)).BeginInit();
			this.SuspendLayout();
			// 
			// comPortLabel
			// 
			this.comPortLabel.Location = new System.Drawing.Point(8, 8);
			this.comPortLabel.Name = "comPortLabel";
			this.comPortLabel.Size = new System.Drawing.Size(100, 23);
			this.comPortLabel.TabIndex = 0;
			this.comPortLabel.Text = "COM port:";
			// 
			// baudRateLabel
			// 
			this.baudRateLabel.Location = new System.Drawing.Point(8, 34);
			this.baudRateLabel.Name = "baudRateLabel";
			this.baudRateLabel.Size = new System.Drawing.Size(100, 23);
			this.baudRateLabel.TabIndex = 2;
			this.baudRateLabel.Text = "Baud rate:";
			// 
			// parityLabel
			// 
			this.parityLabel.Location = new System.Drawing.Point(8, 58);
			this.parityLabel.Name = "parityLabel";
			this.parityLabel.Size = new System.Drawing.Size(100, 23);
			this.parityLabel.TabIndex = 6;
			this.parityLabel.Text = "Parity:";
			// 
			// stopBitsLabel
			// 
			this.stopBitsLabel.Location = new System.Drawing.Point(8, 82);
			this.stopBitsLabel.Name = "stopBitsLabel";
			this.stopBitsLabel.Size = new System.Drawing.Size(100, 23);
			this.stopBitsLabel.TabIndex = 10;
			this.stopBitsLabel.Text = "Stop bits:";
			// 
			// dataBitsLabel
			// 
			this.dataBitsLabel.Location = new System.Drawing.Point(8, 106);
			this.dataBitsLabel.Name = "dataBitsLabel";
			this.dataBitsLabel.Size = new System.Drawing.Size(100, 23);
			this.dataBitsLabel.TabIndex = 14;
			this.dataBitsLabel.Text = "Data bits:";
			// 
			// cutCommandLabel
			// 
			this.cutCommandLabel.Location = new System.Drawing.Point(8, 216);
			this.cutCommandLabel.Name = "cutCommandLabel";
			this.cutCommandLabel.Size = new System.Drawing.Size(100, 23);
			this.cutCommandLabel.TabIndex = 23;
			this.cutCommandLabel.Text = "Cut command:";
			// 
			// comPort
			// 
			this.comPort.Location = new System.Drawing.Point(173, 5);
			this.comPort.Name = "comPort";
			this.comPort.Size = new System.Drawing.Size(80, 20);
			this.comPort.TabIndex = 1;
			this.comPort.Text = "COM1";
			this.comPort.TextChanged += new System.EventHandler(this.comPort_TextChanged);
			// 
			// parity
			// 
			this.parity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.parity.Items.AddRange(new object[] {
            "No",
            "Even",
            "Odd",
            "Mark",
            "Space"});
			this.parity.Location = new System.Drawing.Point(173, 55);
			this.parity.Name = "parity";
			this.parity.Size = new System.Drawing.Size(80, 21);
			this.parity.TabIndex = 7;
			// 
			// stopBits
			// 
			this.stopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.stopBits.Items.AddRange(new object[] {
            "1",
            "1.5",
            "2"});
			this.stopBits.Location = new System.Drawing.Point(173, 79);
			this.stopBits.Name = "stopBits";
			this.stopBits.Size = new System.Drawing.Size(80, 21);
			this.stopBits.TabIndex = 11;
			// 
			// dataBits
			// 
			this.dataBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.dataBits.Items.AddRange(new object[] {
            "8",
            "7",
            "6",
            "5"});
			this.dataBits.Location = new System.Drawing.Point(173, 103);
			this.dataBits.Name = "dataBits";
			this.dataBits.Size = new System.Drawing.Size(80, 21);
			this.dataBits.TabIndex = 15;
			// 
			// cutCommand
			// 
			this.cutCommand.Location = new System.Drawing.Point(173, 213);
			this.cutCommand.Name = "cutCommand";
			this.cutCommand.Size = new System.Drawing.Size(152, 20);
			this.cutCommand.TabIndex = 24;
			this.cutCommand.TextChanged += new System.EventHandler(this.cutCommand_TextChanged);
			// 
			// continueBtn
			// 
			this.continueBtn.Location = new System.Drawing.Point(127, 326);
			this.continueBtn.Name = "continueBtn";
			this.continueBtn.Size = new System.Drawing.Size(75, 23);
			this.continueBtn.TabIndex = 31;
			this.continueBtn.Text = "Continue";
			this.continueBtn.Click += new System.EventHandler(this.continueBtn_Click);
			// 
			// reselectBtn
			// 
			this.reselectBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.reselectBtn.Location = new System.Drawing.Point(223, 326);
			this.reselectBtn.Name = "reselectBtn";
			this.reselectBtn.Size = new System.Drawing.Size(75, 23);
			this.reselectBtn.TabIndex = 32;
			this.reselectBtn.Text = "Reselect";
			this.reselectBtn.Click += new System.EventHandler(this.reselectBtn_Click);
			// 
			// parityPrevious
			// 
			this.parityPrevious.Location = new System.Drawing.Point(331, 53);
			this.parityPrevious.Name = "parityPrevious";
			this.parityPrevious.Size = new System.Drawing.Size(64, 23);
			this.parityPrevious.TabIndex = 9;
			this.parityPrevious.Text = "Previous";
			this.parityPrevious.Click += new System.EventHandler(this.parityPrevious_Click);
			// 
			// parityNext
			// 
			this.parityNext.Location = new System.Drawing.Point(259, 53);
			this.parityNext.Name = "parityNext";
			this.parityNext.Size = new System.Drawing.Size(64, 23);
			this.parityNext.TabIndex = 8;
			this.parityNext.Text = "Next";
			this.parityNext.Click += new System.EventHandler(this.parityNext_Click);
			// 
			// stopBitsPrevious
			// 
			this.stopBitsPrevious.Location = new System.Drawing.Point(331, 77);
			this.stopBitsPrevious.Name = "stopBitsPrevious";
			this.stopBitsPrevious.Size = new System.Drawing.Size(64, 23);
			this.stopBitsPrevious.TabIndex = 13;
			this.stopBitsPrevious.Text = "Previous";
			this.stopBitsPrevious.Click += new System.EventHandler(this.stopBitsPrevious_Click);
			// 
			// stopBitsNext
			// 
			this.stopBitsNext.Location = new System.Drawing.Point(259, 77);
			this.stopBitsNext.Name = "stopBitsNext";
			this.stopBitsNext.Size = new System.Drawing.Size(64, 23);
			this.stopBitsNext.TabIndex = 12;
			this.stopBitsNext.Text = "Next";
			this.stopBitsNext.Click += new System.EventHandler(this.stopBitsNext_Click);
			// 
			// dataBitsPrevious
			// 
			this.dataBitsPrevious.Location = new System.Drawing.Point(331, 101);
			this.dataBitsPrevious.Name = "dataBitsPrevious";
			this.dataBitsPrevious.Size = new System.Drawing.Size(64, 23);
			this.dataBitsPrevious.TabIndex = 17;
			this.dataBitsPrevious.Text = "Previous";
			this.dataBitsPrevious.Click += new System.EventHandler(this.dataBitsPrevious_Click);
			// 
			// dataBitsNext
			// 
			this.dataBitsNext.Location = new System.Drawing.Point(259, 101);
			this.dataBitsNext.Name = "dataBitsNext";
			this.dataBitsNext.Size = new System.Drawing.Size(64, 23);
			this.dataBitsNext.TabIndex = 16;
			this.dataBitsNext.Text = "Next";
			this.dataBitsNext.Click += new System.EventHandler(this.dataBitsNext_Click);
			// 
			// baudRate
			// 
			this.baudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.baudRate.Items.AddRange(new object[] {
            "75",
            "110",
            "134",
            "150",
            "300",
            "600",
            "1200",
            "1800",
            "2400",
            "4800",
            "7200",
            "9600",
            "14400",
            "19200",
            "38400",
            "57600",
            "115200",
            "128000"});
			this.baudRate.Location = new System.Drawing.Point(173, 31);
			this.baudRate.Name = "baudRate";
			this.baudRate.Size = new System.Drawing.Size(80, 21);
			this.baudRate.TabIndex = 3;
			// 
			// baudRatePrevious
			// 
			this.baudRatePrevious.Location = new System.Drawing.Point(331, 29);
			this.baudRatePrevious.Name = "baudRatePrevious";
			this.baudRatePrevious.Size = new System.Drawing.Size(64, 23);
			this.baudRatePrevious.TabIndex = 5;
			this.baudRatePrevious.Text = "Previous";
			this.baudRatePrevious.Click += new System.EventHandler(this.baudRatePrevious_Click);
			// 
			// baudRateNext
			// 
			this.baudRateNext.Location = new System.Drawing.Point(259, 29);
			this.baudRateNext.Name = "baudRateNext";
			this.baudRateNext.Size = new System.Drawing.Size(64, 23);
			this.baudRateNext.TabIndex = 4;
			this.baudRateNext.Text = "Next";
			this.baudRateNext.Click += new System.EventHandler(this.baudRateNext_Click);
			// 
			// cutCommandWarning
			// 
			this.cutCommandWarning.Image = ((System.Drawing.Image)(resources.GetObject("cutCommandWarning.Image")));
			this.cutCommandWarning.Location = new System.Drawing.Point(333, 213);
			this.cutCommandWarning.Name = "cutCommandWarning";
			this.cutCommandWarning.Size = new System.Drawing.Size(56, 20);
			this.cutCommandWarning.TabIndex = 18;
			this.cutCommandWarning.TabStop = false;
			this.cutCommandWarning.Visible = false;
			// 
			// statusCommandWarning
			// 
			this.statusCommandWarning.Image = ((System.Drawing.Image)(resources.GetObject("statusCommandWarning.Image")));
			this.statusCommandWarning.Location = new System.Drawing.Point(333, 236);
			this.statusCommandWarning.Name = "statusCommandWarning";
			this.statusCommandWarning.Size = new System.Drawing.Size(56, 20);
			this.statusCommandWarning.TabIndex = 21;
			this.statusCommandWarning.TabStop = false;
			this.statusCommandWarning.Visible = false;
			// 
			// statusCommand
			// 
			this.statusCommand.Location = new System.Drawing.Point(173, 236);
			this.statusCommand.Name = "statusCommand";
			this.statusCommand.Size = new System.Drawing.Size(152, 20);
			this.statusCommand.TabIndex = 26;
			this.statusCommand.TextChanged += new System.EventHandler(this.statusCommand_TextChanged);
			// 
			// statsuCommandLabel
			// 
			this.statsuCommandLabel.Location = new System.Drawing.Point(8, 239);
			this.statsuCommandLabel.Name = "statsuCommandLabel";
			this.statsuCommandLabel.Size = new System.Drawing.Size(126, 23);
			this.statsuCommandLabel.TabIndex = 25;
			this.statsuCommandLabel.Text = "Status command:";
			// 
			// statusCommandMasksWarning
			// 
			this.statusCommandMasksWarning.Image = ((System.Drawing.Image)(resources.GetObject("statusCommandMasksWarning.Image")));
			this.statusCommandMasksWarning.Location = new System.Drawing.Point(333, 259);
			this.statusCommandMasksWarning.Name = "statusCommandMasksWarning";
			this.statusCommandMasksWarning.Size = new System.Drawing.Size(56, 20);
			this.statusCommandMasksWarning.TabIndex = 24;
			this.statusCommandMasksWarning.TabStop = false;
			this.statusCommandMasksWarning.Visible = false;
			// 
			// statusCommandMasks
			// 
			this.statusCommandMasks.Location = new System.Drawing.Point(173, 259);
			this.statusCommandMasks.Name = "statusCommandMasks";
			this.statusCommandMasks.Size = new System.Drawing.Size(152, 20);
			this.statusCommandMasks.TabIndex = 28;
			this.statusCommandMasks.TextChanged += new System.EventHandler(this.statusCommandMasks_TextChanged);
			// 
			// statusCommandMasksLable
			// 
			this.statusCommandMasksLable.Location = new System.Drawing.Point(8, 262);
			this.statusCommandMasksLable.Name = "statusCommandMasksLable";
			this.statusCommandMasksLable.Size = new System.Drawing.Size(159, 23);
			this.statusCommandMasksLable.TabIndex = 27;
			this.statusCommandMasksLable.Text = "Status command masks:";
			// 
			// statusCommandValuesWarning
			// 
			this.statusCommandValuesWarning.Image = ((System.Drawing.Image)(resources.GetObject("statusCommandValuesWarning.Image")));
			this.statusCommandValuesWarning.Location = new System.Drawing.Point(333, 282);
			this.statusCommandValuesWarning.Name = "statusCommandValuesWarning";
			this.statusCommandValuesWarning.Size = new System.Drawing.Size(56, 20);
			this.statusCommandValuesWarning.TabIndex = 27;
			this.statusCommandValuesWarning.TabStop = false;
			this.statusCommandValuesWarning.Visible = false;
			// 
			// statusCommandValues
			// 
			this.statusCommandValues.Location = new System.Drawing.Point(173, 282);
			this.statusCommandValues.Name = "statusCommandValues";
			this.statusCommandValues.Size = new System.Drawing.Size(152, 20);
			this.statusCommandValues.TabIndex = 30;
			this.statusCommandValues.TextChanged += new System.EventHandler(this.statusCommandValues_TextChanged);
			// 
			// statusCommandValuesLable
			// 
			this.statusCommandValuesLable.Location = new System.Drawing.Point(8, 285);
			this.statusCommandValuesLable.Name = "statusCommandValuesLable";
			this.statusCommandValuesLable.Size = new System.Drawing.Size(159, 23);
			this.statusCommandValuesLable.TabIndex = 29;
			this.statusCommandValuesLable.Text = "Status command values:";
			// 
			// hardwareFlowControl
			// 
			this.hardwareFlowControl.Location = new System.Drawing.Point(11, 128);
			this.hardwareFlowControl.Name = "hardwareFlowControl";
			this.hardwareFlowControl.Size = new System.Drawing.Size(200, 24);
			this.hardwareFlowControl.TabIndex = 18;
			this.hardwareFlowControl.Text = "Use hardware flow control";
			// 
			// printerModelLable
			// 
			this.printerModelLable.Location = new System.Drawing.Point(8, 155);
			this.printerModelLable.Name = "printerModelLable";
			this.printerModelLable.Size = new System.Drawing.Size(159, 23);
			this.printerModelLable.TabIndex = 19;
			this.printerModelLable.Text = "Printer model:";
			// 
			// printerModel
			// 
			this.printerModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.printerModel.Location = new System.Drawing.Point(173, 152);
			this.printerModel.Name = "printerModel";
			this.printerModel.Size = new System.Drawing.Size(224, 21);
			this.printerModel.TabIndex = 20;
			this.printerModel.SelectedIndexChanged += new System.EventHandler(this.printerModel_SelectedIndexChanged);
			// 
			// printerModelPrevious
			// 
			this.printerModelPrevious.Location = new System.Drawing.Point(245, 179);
			this.printerModelPrevious.Name = "printerModelPrevious";
			this.printerModelPrevious.Size = new System.Drawing.Size(64, 23);
			this.printerModelPrevious.TabIndex = 22;
			this.printerModelPrevious.Text = "Previous";
			this.printerModelPrevious.Click += new System.EventHandler(this.printerModelPrevious_Click);
			// 
			// printerModelNext
			// 
			this.printerModelNext.Location = new System.Drawing.Point(173, 179);
			this.printerModelNext.Name = "printerModelNext";
			this.printerModelNext.Size = new System.Drawing.Size(64, 23);
			this.printerModelNext.TabIndex = 21;
			this.printerModelNext.Text = "Next";
			this.printerModelNext.Click += new System.EventHandler(this.printerModelNext_Click);
			// 
			// SerialPrinterParameters
			// 
			this.AcceptButton = this.continueBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.reselectBtn;
			this.ClientSize = new System.Drawing.Size(408, 361);
			this.Controls.Add(this.printerModelPrevious);
			this.Controls.Add(this.printerModelNext);
			this.Controls.Add(this.printerModel);
			this.Controls.Add(this.printerModelLable);
			this.Controls.Add(this.hardwareFlowControl);
			this.Controls.Add(this.statusCommandValuesWarning);
			this.Controls.Add(this.statusCommandValues);
			this.Controls.Add(this.statusCommandValuesLable);
			this.Controls.Add(this.statusCommandMasksWarning);
			this.Controls.Add(this.statusCommandMasks);
			this.Controls.Add(this.statusCommandMasksLable);
			this.Controls.Add(this.statusCommandWarning);
			this.Controls.Add(this.statusCommand);
			this.Controls.Add(this.statsuCommandLabel);
			this.Controls.Add(this.cutCommandWarning);
			this.Controls.Add(this.baudRatePrevious);
			this.Controls.Add(this.baudRateNext);
			this.Controls.Add(this.baudRate);
			this.Controls.Add(this.dataBitsPrevious);
			this.Controls.Add(this.dataBitsNext);
			this.Controls.Add(this.stopBitsPrevious);
			this.Controls.Add(this.stopBitsNext);
			this.Controls.Add(this.parityPrevious);
			this.Controls.Add(this.parityNext);
			this.Controls.Add(this.reselectBtn);
			this.Controls.Add(this.continueBtn);
			this.Controls.Add(this.cutCommand);
			this.Controls.Add(this.comPort);
			this.Controls.Add(this.dataBits);
			this.Controls.Add(this.stopBits);
			this.Controls.Add(this.parity);
			this.Controls.Add(this.cutCommandLabel);
			this.Controls.Add(this.dataBitsLabel);
			this.Controls.Add(this.stopBitsLabel);
			this.Controls.Add(this.parityLabel);
			this.Controls.Add(this.baudRateLabel);
			this.Controls.Add(this.comPortLabel);
			this.Name = "SerialPrinterParameters";
			((System.ComponentModel.ISupportInitialize)(this.cutCommandWarning)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusCommandWarning)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusCommandMasksWarning)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusCommandValuesWarning)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// This event fires when the continue button is clicked
		/// It checks the parameters on the form.
		/// </summary>
		/// <param name="sender">The control that fired the event</param>
		/// <param name="e">Event arguments</param>
		#region Event trigger methods
		private void continueBtn_Click(object sender, System.EventArgs e)
		{
			// If all the parameters are valid
			if (CutCommandValidation())
				if (StatusCommandValidation())
					if (StatusCommandMasksValidation())
						if (StatusCommandValuesValidation())
							if (StatusCommandParametersValidation())							
				this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Sets Cancel. The designer also gives this button that DialogResult and makes it the
		/// form's CancelButton, so Escape takes the same path.
		/// </summary>
		private void reselectBtn_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// The Next and Previous buttons step each combo through the base form's ControlPlus and
		/// ControlMinus helpers.
		/// </summary>
		private void parityNext_Click(object sender, System.EventArgs e)
		{
			this.ControlPlus(this.parity);
		}

		private void parityPrevious_Click(object sender, System.EventArgs e)
		{
			this.ControlMinus(this.parity);
		}

		private void stopBitsNext_Click(object sender, System.EventArgs e)
		{
			this.ControlPlus(this.stopBits);
		}

		private void stopBitsPrevious_Click(object sender, System.EventArgs e)
		{
			this.ControlMinus(this.stopBits);
		}

		private void dataBitsNext_Click(object sender, System.EventArgs e)
		{
			this.ControlPlus(this.dataBits);
		}

		private void dataBitsPrevious_Click(object sender, System.EventArgs e)
		{
			this.ControlMinus(this.dataBits);
		}

		private void baudRateNext_Click(object sender, System.EventArgs e)
		{
			this.ControlPlus(this.baudRate);
		}

		private void baudRatePrevious_Click(object sender, System.EventArgs e)
		{
			this.ControlMinus(this.baudRate);
		}

		private void printerModelNext_Click(object sender, System.EventArgs e)
		{
			this.ControlPlus(this.printerModel);
		}

		private void printerModelPrevious_Click(object sender, System.EventArgs e)
		{
			this.ControlMinus(this.printerModel);
		}

		/// <summary>
		/// Each edit rechecks the box, so its warning icon follows the current text.
		/// </summary>
		private void cutCommand_TextChanged(object sender, System.EventArgs e)
		{
			CutCommandValidation();
		}

		/// <summary>
		/// Returns false and shows the warning when the trimmed text has an odd number of
		/// characters, or when ByteArray.Parse throws on it. The parse result is discarded, so the
		/// call serves only as a check. Example: "0A1" has three characters and fails without being
		/// parsed. Unlike the status boxes there is no blank case here, so blank text goes straight
		/// to the parse.
		/// </summary>
		private bool CutCommandValidation()
		{
			bool bRes = true;

			try
			{
				if (this.cutCommand.Text.Trim().Length % 2 != 0)
				{
					this.cutCommandWarning.Visible = true;
					bRes = false;
				}
				else
				{
					// The warning is hidden before parsing, so a throw from Parse shows it again
					// in the catch.
					this.cutCommandWarning.Visible = false;
					ByteArray.Parse(this.cutCommand.Text.Trim());
				}
			}
			catch
			{
				this.cutCommandWarning.Visible = true;
				bRes = false;
			}

			return bRes;
		}

		private void statusCommand_TextChanged(object sender, System.EventArgs e)
		{
			StatusCommandValidation();
		}

		/// <summary>
		/// Same checks as the cut command, except that blank text is accepted as valid and hides
		/// the warning.
		/// </summary>
		private bool StatusCommandValidation()
		{
			bool bRes = true;
			try
			{
				this.statusCommandWarning.Visible = false;
				if (this.statusCommand.Text.Trim().Length > 0)
				{
					if (this.statusCommand.Text.Trim().Length % 2 != 0)
					{
						this.statusCommandWarning.Visible = true;
						bRes = false;
					}
					else
					{
						this.statusCommandWarning.Visible = false;
						ByteArray.Parse(this.statusCommand.Text.Trim());
					}
				}
			}
			catch
			{
				this.statusCommandWarning.Visible = true;
				bRes = false;
			}
			
			return bRes;
		}

		private void statusCommandMasks_TextChanged(object sender, System.EventArgs e)
		{
			StatusCommandMasksValidation();
		}

		/// <summary>
		/// Same rules as StatusCommandValidation, applied to the masks box.
		/// </summary>
		private bool StatusCommandMasksValidation()
		{
			bool bRes = true;

			try
			{
				this.statusCommandMasksWarning.Visible = false;
				if (this.statusCommandMasks.Text.Trim().Length > 0)
				{
					if (this.statusCommandMasks.Text.Trim().Length % 2 != 0)
					{
						this.statusCommandMasksWarning.Visible = true;
						bRes = false;
					}
					else
					{
						this.statusCommandMasksWarning.Visible = false;
						ByteArray.Parse(this.statusCommandMasks.Text.Trim());
					}
				}
			}
			catch
			{
				this.statusCommandMasksWarning.Visible = true;
				bRes = false;
			}
			
			return bRes;
		}

		private void statusCommandValues_TextChanged(object sender, System.EventArgs e)
		{
			StatusCommandValuesValidation();
		}

		/// <summary>
		/// Same rules again, applied to the values box.
		/// </summary>
		private bool StatusCommandValuesValidation()
		{
			bool bRes = true;

			try
			{
				this.statusCommandValuesWarning.Visible = false;
				if (this.statusCommandValues.Text.Trim().Length > 0)
				{
					if (this.statusCommandValues.Text.Trim().Length % 2 != 0)
					{
						this.statusCommandValuesWarning.Visible = true;
						bRes = false;
					}
					else
					{
						this.statusCommandValuesWarning.Visible = false;
                        ByteArray.Parse(this.statusCommandValues.Text.Trim());
					}
				}
			}
			catch
			{
				this.statusCommandValuesWarning.Visible = true;
				bRes = false;
			}
		
			return bRes;
		}

		/// <summary>
		/// Cross-checks the three status boxes. All three blank passes; otherwise all three must be
		/// filled, and masks and values must have equal character lengths. The first failing branch
		/// wins and flags the other two boxes. Example: command "100401" with masks "08" and blank
		/// values flags masks and values. Masks "0804" with values "00" reaches the last branch,
		/// since 4 is not 2. The command's length is not compared with the others.
		/// </summary>
		private bool StatusCommandParametersValidation()
		{
			bool bRes = true;

			// Clears the warnings left by the per-box checks. Continue calls this only after those
			// checks passed, so nothing they flagged is hidden.
			this.statusCommandWarning.Visible = false;
			this.statusCommandMasksWarning.Visible = false;
			this.statusCommandValuesWarning.Visible = false;

			if ((this.statusCommand.Text.Trim().Length > 0) ||
				(this.statusCommandMasks.Text.Trim().Length > 0) ||
				(this.statusCommandValues.Text.Trim().Length > 0))
			{
				if ((this.statusCommand.Text.Trim().Length > 0) && 
					(this.statusCommandMasks.Text.Trim().Length == 0 || 
					 this.statusCommandValues.Text.Trim().Length == 0))
				{
					this.statusCommandMasksWarning.Visible = true;
					this.statusCommandValuesWarning.Visible = true;
					bRes = false;
				}
				else if ((this.statusCommandMasks.Text.Trim().Length > 0) && 
					(this.statusCommand.Text.Trim().Length == 0 || 
					 this.statusCommandValues.Text.Trim().Length == 0))
				{
					this.statusCommandWarning.Visible = true;
					this.statusCommandValuesWarning.Visible = true;
					bRes = false;
				}
				else if ((this.statusCommandValues.Text.Trim().Length > 0) && 
					(this.statusCommand.Text.Trim().Length == 0 || 
					 this.statusCommandMasks.Text.Trim().Length == 0))
				{
					this.statusCommandWarning.Visible = true;
					this.statusCommandMasksWarning.Visible = true;
					bRes = false;
				}
				else if (this.statusCommandMasks.Text.Trim().Length != this.statusCommandValues.Text.Trim().Length)
				{
					this.statusCommandMasksWarning.Visible = true;
					this.statusCommandValuesWarning.Visible = true;
					bRes = false;
				}
			}

			return bRes;
		}

		/// <summary>
		/// Continue is disabled while the COM port is blank or whitespace. It starts enabled,
		/// because the designer sets the default text before attaching this handler.
		/// </summary>
		private void comPort_TextChanged(object sender, System.EventArgs e)
		{
			this.continueBtn.Enabled = this.comPort.Text != null && this.comPort.Text.Trim().Length > 0;
		}

		/// <summary>
		/// Index 0 must be Custom: the selection handler unlocks the command boxes only at index 0,
		/// and the constructor skips the name search for "Custom". Custom's null status strings
		/// leave those boxes empty when it is selected.
		/// </summary>
		private void LoadPrinterModels()
		{
			PrinterModel printerModel;

			printerModel = new PrinterModel("Custom", "0A0A0A0A0A1B6D", null, null, null);
			this.printerModel.Items.Add(printerModel);

			printerModel = new PrinterModel("Epson TM-T88 (I, II, III)", "0A0A0A0A0A1B6D", "100401", "08", "00");
			this.printerModel.Items.Add(printerModel);

            printerModel = new PrinterModel("Epson TM-T60/TM-T80", "0A0A0A0A0A1B6D", "1B76", "04", "00");
            this.printerModel.Items.Add(printerModel);
			
			printerModel = new PrinterModel("Samsung SRP-350G (TM-T88 emulation)", "0A0A0A0A0A1B6D", "100401", "08", "00");
			this.printerModel.Items.Add(printerModel);

			// Selecting index 0 here already fires the selection handler, which fills the boxes;
			// the call below repeats that.
			this.printerModel.SelectedIndex = 0;
			this.PopulatePrinterCommandValues();
		}

		/// <summary>
		/// Overwrites all four command boxes from the selected model, and each assignment fires
		/// that box's TextChanged check. Does nothing when no PrinterModel is selected.
		/// </summary>
		private void PopulatePrinterCommandValues()
		{
			PrinterModel printerModel = this.printerModel.SelectedItem as PrinterModel;
			if (printerModel != null)
			{
				this.cutCommand.Text = printerModel.CutCommand;
				this.statusCommand.Text = printerModel.StatusCommand;
				this.statusCommandMasks.Text = printerModel.StatusCommandResponseMasks;
				this.statusCommandValues.Text = printerModel.StatusCommandResponseValues;
			}
		}

		/// <summary>
		/// Only Custom at index 0 keeps the boxes editable. Any other model shows its built-in
		/// strings read-only, so SetValues saves exactly those strings.
		/// </summary>
		private void printerModel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.PopulatePrinterCommandValues();
			if (this.printerModel.SelectedIndex == 0)
			{
				this.cutCommand.Enabled = true;
				this.statusCommand.Enabled = true;
				this.statusCommandMasks.Enabled = true;
				this.statusCommandValues.Enabled = true;
			}
			else
			{
				this.cutCommand.Enabled = false;
				this.statusCommand.Enabled = false;
				this.statusCommandMasks.Enabled = false;
				this.statusCommandValues.Enabled = false;
			}
		}
		#endregion

		/// <summary>
		/// This method creates a new SerialPrinterConfig object and sets its values to the values on the form
		/// </summary>
		/// <param name="config">The server agent configuration</param>
		#region Set methods
		public void SetValues(ServerAgentConfig config)
		{
			// Everything is built on a new object and assigned to config only at the end, so a
			// throw anywhere leaves the caller's config unchanged.
			SerialPrinterConfig serialPrinterConfig = new SerialPrinterConfig();

			PrinterModel printerModel = this.printerModel.SelectedItem as PrinterModel;

			if (this.comPort.Text != null)
				serialPrinterConfig.ComPort = this.comPort.Text.Trim();
			try
			{
				// With no baud rate selected the text is empty, so int.Parse throws and the error
				// is reported as an invalid baud rate.
				serialPrinterConfig.BaudRate = int.Parse(this.baudRate.Text);
			}
			catch
			{
				throw new ApplicationException("Invalid baud rate.");			
			}
			serialPrinterConfig.Parity = SerialPrinterConfig.GetParity(this.parity.Text);
			serialPrinterConfig.StopBits = SerialPrinterConfig.GetStopBits(this.stopBits.Text);
			serialPrinterConfig.ByteSize = SerialPrinterConfig.GetByteSize(this.dataBits.Text);
			serialPrinterConfig.HardwareFlowControl = this.hardwareFlowControl.Checked;
			// With no model selected, the name falls back to "Custom".
			serialPrinterConfig.Model = printerModel != null ? printerModel.ModelName : "Custom";

			// Repeats the checks of the validation methods, but throws instead of showing
			// warnings. The all-or-none and equal-length rules of
			// StatusCommandParametersValidation are not checked again here.
			if (this.cutCommand.Text.Trim().Length % 2 != 0)
			{
				throw new ApplicationException("Invalid cut command.");
			}
			try
			{
				ByteArray.Parse(cutCommand.Text.Trim());
			}
			catch
			{
				throw new ApplicationException("Invalid cut command.");		
			}
		
			serialPrinterConfig.CutCommand = this.cutCommand.Text.Trim();
			
			// A blank status field is stored as an empty string, not as null.
			if (this.statusCommand.Text.Trim().Length > 0)
			{
				if (this.statusCommand.Text.Trim().Length % 2 != 0)
				{
					throw new ApplicationException("Invalid status command.");
				}
				try
				{
					ByteArray.Parse(this.statusCommand.Text.Trim());
				}
				catch
				{
					throw new ApplicationException("Invalid status command.");		
				}
			}
			serialPrinterConfig.StatusCommand = this.statusCommand.Text.Trim();
			
			if (this.statusCommandMasks.Text.Trim().Length > 0)
			{
				if (this.statusCommandMasks.Text.Trim().Length % 2 != 0)
				{
					throw new ApplicationException("Invalid status command masks.");
				}
				try
				{
					ByteArray.Parse(this.statusCommandMasks.Text.Trim());
				}
				catch
				{
					throw new ApplicationException("Invalid status command masks.");		
				}
			}
			serialPrinterConfig.StatusCommandResponseMasks = this.statusCommandMasks.Text.Trim();
			
			if (this.statusCommandValues.Text.Trim().Length > 0)
			{
				if (this.statusCommandValues.Text.Trim().Length % 2 != 0)
				{
					throw new ApplicationException("Invalid status command values.");
				}
				try
				{
					ByteArray.Parse(this.statusCommandValues.Text.Trim());
				}
				catch
				{
					throw new ApplicationException("Invalid status command values.");		
				}
			}
			serialPrinterConfig.StatusCommandResponseValues = this.statusCommandValues.Text.Trim();
			
			config.PrinterConfig = serialPrinterConfig;
		}
		#endregion
	}
}
