/*
 * Shows a form for editing the dialog settings held in a ServerAgentConfig: scaling factor,
 * default X and Y placement, touchscreen use and forced input focus. The constructor that takes a
 * config fills the controls from it, and SetValues later writes the control state back into a
 * config. Two pairs of private mapping methods convert between the placement enums and combo box
 * indexes. The scaling, position and combo box handlers set DialogResult to Retry. Continue sets
 * OK only after validation passes, and Cancel sets Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{    
	internal class DialogParameters : BaseForm
	{
        private Label scalingLabel;
        private Label defaultXPosLabel;
        private Label defaultYPosLabel;
        private ComboBox defaultXPos;
        private ComboBox defaultYPos;
        private CheckBox touchscreen;
        private Button continueBtn;
        private Button cancelBtn;
        /// <summary>
        /// Read-only, so only the plus and minus buttons change it. It holds the factor as text in
        /// the current culture, and SetValues and both click handlers turn it back into a number
        /// with double.Parse.
        /// </summary>
        private TextBox scalingFactor;
        private Button scalingFactorPlus;
        private Button scalingFactorMinus;
	    private Button defaultYPosMinus;
        private Button defaultXPosPlus;
        private Button defaultXPosMinus;
        private Button defaultYPosPlus;
        private CheckBox forcefocus;
        /// <summary>
        /// The form creates no components itself, so this stays null unless set elsewhere, and
        /// Dispose checks for that.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public DialogParameters()
        {
            InitializeComponent();
        }

        public DialogParameters(ServerAgentConfig config)
        {
            InitializeComponent();
            
            // Convert.ToString and the later double.Parse calls both use the current culture, so
            // the text parses back to the same value.
            this.scalingFactor.Text = Convert.ToString(config.DialogScalingFactor);
            // The combo box list order (Center, Left, Right, Default / Center, Top, Bottom, Default)
            // must match the index mapping below.
            this.defaultXPos.SelectedIndex = this.ToHorizontalLocation(config.DialogDefaultXPos);
            // Setting SelectedIndex here fires the SelectedIndexChanged handlers, which were
            // attached in InitializeComponent.
            this.defaultYPos.SelectedIndex = this.ToVerticalLocation(config.DialogDefaultYPos);
            this.touchscreen.Checked = config.DialogUseTouchscreen;
            // The designer checks this box by default; the config value replaces that default.
            this.forcefocus.Checked = config.DialogForceFocus;
        }
     
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
			this.scalingLabel = new System.Windows.Forms.Label();
			this.defaultXPosLabel = new System.Windows.Forms.Label();
			this.defaultYPosLabel = new System.Windows.Forms.Label();
			this.defaultXPos = new System.Windows.Forms.ComboBox();
			this.defaultYPos = new System.Windows.Forms.ComboBox();
			this.touchscreen = new System.Windows.Forms.CheckBox();
			this.continueBtn = new System.Windows.Forms.Button();
			this.cancelBtn = new System.Windows.Forms.Button();
			this.scalingFactor = new System.Windows.Forms.TextBox();
			this.scalingFactorPlus = new System.Windows.Forms.Button();
			this.scalingFactorMinus = new System.Windows.Forms.Button();
			this.defaultYPosMinus = new System.Windows.Forms.Button();
			this.defaultXPosPlus = new System.Windows.Forms.Button();
			this.defaultXPosMinus = new System.Windows.Forms.Button();
			this.defaultYPosPlus = new System.Windows.Forms.Button();
			this.forcefocus = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// scalingLabel
			// 
			this.scalingLabel.Location = new System.Drawing.Point(8, 8);
			this.scalingLabel.Name = "scalingLabel";
			this.scalingLabel.Size = new System.Drawing.Size(168, 23);
			this.scalingLabel.TabIndex = 0;
			this.scalingLabel.Text = "Select dialog scaling:";
			// 
			// defaultXPosLabel
			// 
			this.defaultXPosLabel.Location = new System.Drawing.Point(8, 32);
			this.defaultXPosLabel.Name = "defaultXPosLabel";
			this.defaultXPosLabel.Size = new System.Drawing.Size(168, 23);
			this.defaultXPosLabel.TabIndex = 4;
			this.defaultXPosLabel.Text = "Select dialog default X position:";
			// 
			// defaultYPosLabel
			// 
			this.defaultYPosLabel.Location = new System.Drawing.Point(8, 56);
			this.defaultYPosLabel.Name = "defaultYPosLabel";
			this.defaultYPosLabel.Size = new System.Drawing.Size(168, 23);
			this.defaultYPosLabel.TabIndex = 5;
			this.defaultYPosLabel.Text = "Select dialog default Y position:";
			// 
			// defaultXPos
			// 
			this.defaultXPos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.defaultXPos.Items.AddRange(new object[] {
															 "Center",
															 "Left",
															 "Right",
															 "Default"});
			this.defaultXPos.Location = new System.Drawing.Point(176, 32);
			this.defaultXPos.Name = "defaultXPos";
			this.defaultXPos.Size = new System.Drawing.Size(80, 21);
			this.defaultXPos.TabIndex = 3;
			this.defaultXPos.Validating += new System.ComponentModel.CancelEventHandler(this.defaultXPos_Validating);
			this.defaultXPos.SelectedIndexChanged += new System.EventHandler(this.defaultXPos_SelectedIndexChanged);
			// 
			// defaultYPos
			// 
			this.defaultYPos.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.defaultYPos.Items.AddRange(new object[] {
															 "Center",
															 "Top",
															 "Bottom",
															 "Default"});
			this.defaultYPos.Location = new System.Drawing.Point(176, 56);
			this.defaultYPos.Name = "defaultYPos";
			this.defaultYPos.Size = new System.Drawing.Size(80, 21);
			this.defaultYPos.TabIndex = 6;
			this.defaultYPos.Validating += new System.ComponentModel.CancelEventHandler(this.defaultYPos_Validating);
			this.defaultYPos.SelectedIndexChanged += new System.EventHandler(this.defaultYPos_SelectedIndexChanged);
			// 
			// touchscreen
			// 
			this.touchscreen.Location = new System.Drawing.Point(8, 80);
			this.touchscreen.Name = "touchscreen";
			this.touchscreen.Size = new System.Drawing.Size(162, 24);
			this.touchscreen.TabIndex = 9;
			this.touchscreen.Text = "Enable touchscreen";
			// 
			// continueBtn
			// 
			this.continueBtn.Location = new System.Drawing.Point(120, 112);
			this.continueBtn.Name = "continueBtn";
			this.continueBtn.Size = new System.Drawing.Size(75, 23);
			this.continueBtn.TabIndex = 10;
			this.continueBtn.Text = "Continue";
			this.continueBtn.Click += new System.EventHandler(this.continueBtn_Click);
			// 
			// cancelBtn
			// 
			this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelBtn.Location = new System.Drawing.Point(216, 112);
			this.cancelBtn.Name = "cancelBtn";
			this.cancelBtn.Size = new System.Drawing.Size(75, 23);
			this.cancelBtn.TabIndex = 11;
			this.cancelBtn.Text = "Cancel";
			this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
			// 
			// scalingFactor
			// 
			this.scalingFactor.Location = new System.Drawing.Point(176, 8);
			this.scalingFactor.Name = "scalingFactor";
			this.scalingFactor.ReadOnly = true;
			this.scalingFactor.Size = new System.Drawing.Size(80, 20);
			this.scalingFactor.TabIndex = 0;
			// 
			// scalingFactorPlus
			// 
			this.scalingFactorPlus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.scalingFactorPlus.Location = new System.Drawing.Point(264, 6);
			this.scalingFactorPlus.Name = "scalingFactorPlus";
			this.scalingFactorPlus.Size = new System.Drawing.Size(64, 23);
			this.scalingFactorPlus.TabIndex = 1;
			this.scalingFactorPlus.Text = "+";
			this.scalingFactorPlus.Click += new System.EventHandler(this.scalingFactorPlus_Click);
			// 
			// scalingFactorMinus
			// 
			this.scalingFactorMinus.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.scalingFactorMinus.Location = new System.Drawing.Point(336, 6);
			this.scalingFactorMinus.Name = "scalingFactorMinus";
			this.scalingFactorMinus.Size = new System.Drawing.Size(64, 23);
			this.scalingFactorMinus.TabIndex = 2;
			this.scalingFactorMinus.Text = "-";
			this.scalingFactorMinus.Click += new System.EventHandler(this.scalingFactorMinus_Click);
			// 
			// defaultYPosMinus
			// 
			this.defaultYPosMinus.Location = new System.Drawing.Point(336, 56);
			this.defaultYPosMinus.Name = "defaultYPosMinus";
			this.defaultYPosMinus.Size = new System.Drawing.Size(64, 23);
			this.defaultYPosMinus.TabIndex = 8;
			this.defaultYPosMinus.Text = "Previous";
			this.defaultYPosMinus.Click += new System.EventHandler(this.defaultYPosMinus_Click);
			// 
			// defaultXPosPlus
			// 
			this.defaultXPosPlus.Location = new System.Drawing.Point(264, 31);
			this.defaultXPosPlus.Name = "defaultXPosPlus";
			this.defaultXPosPlus.Size = new System.Drawing.Size(64, 23);
			this.defaultXPosPlus.TabIndex = 4;
			this.defaultXPosPlus.Text = "Next";
			this.defaultXPosPlus.Click += new System.EventHandler(this.defaultXPosPlus_Click);
			// 
			// defaultXPosMinus
			// 
			this.defaultXPosMinus.Location = new System.Drawing.Point(336, 31);
			this.defaultXPosMinus.Name = "defaultXPosMinus";
			this.defaultXPosMinus.Size = new System.Drawing.Size(64, 23);
			this.defaultXPosMinus.TabIndex = 5;
			this.defaultXPosMinus.Text = "Previous";
			this.defaultXPosMinus.Click += new System.EventHandler(this.defaultXPosMinus_Click);
			// 
			// defaultYPosPlus
			// 
			this.defaultYPosPlus.Location = new System.Drawing.Point(264, 56);
			this.defaultYPosPlus.Name = "defaultYPosPlus";
			this.defaultYPosPlus.Size = new System.Drawing.Size(64, 23);
			this.defaultYPosPlus.TabIndex = 7;
			this.defaultYPosPlus.Text = "Next";
			this.defaultYPosPlus.Click += new System.EventHandler(this.defaultYPosPlus_Click);
			// 
			// forcefocus
			// 
			this.forcefocus.AutoSize = true;
			this.forcefocus.Checked = true;
			this.forcefocus.CheckState = System.Windows.Forms.CheckState.Checked;
			this.forcefocus.Location = new System.Drawing.Point(176, 84);
			this.forcefocus.Name = "forcefocus";
			this.forcefocus.Size = new System.Drawing.Size(159, 17);
			this.forcefocus.TabIndex = 12;
			this.forcefocus.Text = "Force dialog box input focus";
			this.forcefocus.UseVisualStyleBackColor = true;
			// 
			// DialogParameters
			// 
			this.AcceptButton = this.continueBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancelBtn;
			this.ClientSize = new System.Drawing.Size(410, 144);
			this.Controls.Add(this.forcefocus);
			this.Controls.Add(this.defaultYPosPlus);
			this.Controls.Add(this.defaultXPosMinus);
			this.Controls.Add(this.defaultYPosMinus);
			this.Controls.Add(this.defaultXPosPlus);
			this.Controls.Add(this.scalingFactorMinus);
			this.Controls.Add(this.scalingFactorPlus);
			this.Controls.Add(this.scalingFactor);
			this.Controls.Add(this.cancelBtn);
			this.Controls.Add(this.continueBtn);
			this.Controls.Add(this.touchscreen);
			this.Controls.Add(this.defaultYPos);
			this.Controls.Add(this.defaultXPos);
			this.Controls.Add(this.defaultYPosLabel);
			this.Controls.Add(this.defaultXPosLabel);
			this.Controls.Add(this.scalingLabel);
			this.Name = "DialogParameters";
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        /// <summary>
        /// Copies the current control state into the given config. A combo box with no selection
        /// has index -1, which maps back to Center.
        /// </summary>
        public void SetValues(ServerAgentConfig config)
        {
            config.DialogScalingFactor = double.Parse(this.scalingFactor.Text);
            config.DialogDefaultXPos = this.ToHorizontalLocation(this.defaultXPos.SelectedIndex);
            config.DialogDefaultYPos = this.ToVerticalLocation(this.defaultYPos.SelectedIndex);
            config.DialogUseTouchscreen = this.touchscreen.Checked;
            config.DialogForceFocus = this.forcefocus.Checked;
        }

        /// <summary>
        /// Enum-to-index mapping. Any value outside the four listed cases leaves index 0, which is
        /// the Center entry.
        /// </summary>
        private int ToHorizontalLocation(HorizontalLocation location)
        {
            int index = 0;

            switch(location)
            {
                case HorizontalLocation.Center:
                    index = 0;
                    break;
                case HorizontalLocation.Left:                                
                    index = 1;
                    break;
                case HorizontalLocation.Right:                                
                    index = 2;
                    break;
                case HorizontalLocation.Default:
                    index = 3;
                    break;            
            }


            return index;
        }

        /// <summary>
        /// Inverse of the mapping above. Any index outside 0 to 3, such as -1, gives Center.
        /// </summary>
        private HorizontalLocation ToHorizontalLocation(int index)
        {
            HorizontalLocation location = HorizontalLocation.Center;

            switch(index)
            {
                case 0:
                    location = HorizontalLocation.Center;
                    break;
                case 1:                                
                    location = HorizontalLocation.Left;
                    break;
                case 2:                                
                    location = HorizontalLocation.Right;
                    break;
                case 3:
                    location = HorizontalLocation.Default;
                    break;            
            }


            return location;
        }
        
        /// <summary>
        /// Same scheme as the horizontal mapping, with Top and Bottom at indexes 1 and 2. Unlisted
        /// values give 0.
        /// </summary>
        private int ToVerticalLocation(VerticalLocation location)
        {
            int index = 0;

            switch(location)
            {
                case VerticalLocation.Center:
                    index = 0;
                    break;
                case VerticalLocation.Top:                                
                    index = 1;
                    break;
                case VerticalLocation.Bottom:                                
                    index = 2;
                    break;
                case VerticalLocation.Default:
                    index = 3;
                    break;            
            }


            return index;
        }

        /// <summary>
        /// Any index outside 0 to 3 gives Center.
        /// </summary>
        private VerticalLocation ToVerticalLocation(int index)
        {
            VerticalLocation location = VerticalLocation.Center;

            switch(index)
            {
                case 0:
                    location = VerticalLocation.Center;
                    break;
                case 1:                                
                    location = VerticalLocation.Top;
                    break;
                case 2:                                
                    location = VerticalLocation.Bottom;
                    break;
                case 3:
                    location = VerticalLocation.Default;
                    break;            
            }


            return location;
        }

		/// <summary>
		/// Steps the factor up by 0.25 and caps it at 4. For example, 1.0 becomes 1.25, while 3.9
		/// would give 4.15 and is written as "4".
		/// </summary>
		private void scalingFactorPlus_Click(object sender, EventArgs e)
		{
            double value = double.Parse(this.scalingFactor.Text);

            value += 0.25;

            if(value <= 4.0)
            {
                this.scalingFactor.Text = Convert.ToString(value);
            }
            else
            {
                this.scalingFactor.Text = "4";
            }
            // On a form shown with ShowDialog, setting DialogResult closes it. Each step therefore
            // ends the dialog with Retry, and the new value is left in the text box.
            DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// Steps the factor down by 0.25 with a floor of 0.5. For example, 1.0 becomes 0.75, while
		/// 0.6 would give 0.35 and is written as "0.5".
		/// </summary>
		private void scalingFactorMinus_Click(object sender, EventArgs e)
		{
            double value = double.Parse(this.scalingFactor.Text);

            value -= 0.25;

            if(value >= 0.5)
            {
                this.scalingFactor.Text = Convert.ToString(value);
            }
            else
            {
                this.scalingFactor.Text = "0.5";
            }
            DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// The step is done by the base form's helper, and the result is then marked Retry like the
		/// scaling buttons.
		/// </summary>
		private void defaultXPosPlus_Click(object sender, EventArgs e)
		{
            this.ControlPlus(this.defaultXPos);
            DialogResult = DialogResult.Retry;
		}

		private void defaultXPosMinus_Click(object sender, EventArgs e)
		{            
            this.ControlMinus(this.defaultXPos);
            DialogResult = DialogResult.Retry;
		}

		private void defaultYPosPlus_Click(object sender, EventArgs e)
		{
            this.ControlPlus(this.defaultYPos);
            DialogResult = DialogResult.Retry;
		}

		private void defaultYPosMinus_Click(object sender, EventArgs e)
		{
            this.ControlMinus(this.defaultYPos);
            DialogResult = DialogResult.Retry;
		}

		/// <summary>
		/// Fires for user picks, for the helper steps and for the constructor's initial
		/// SelectedIndex assignment.
		/// </summary>
		private void defaultXPos_SelectedIndexChanged(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Retry;
		}

		private void defaultYPos_SelectedIndexChanged(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Retry;
		}

        /// <summary>
        /// An index below 0 means nothing is selected. Cancelling keeps focus on the combo box
        /// until an entry is chosen.
        /// </summary>
        private void defaultXPos_Validating(object sender, CancelEventArgs e)
        {
            if(this.defaultXPos.SelectedIndex < 0)
            {
                e.Cancel = true;
                this.defaultXPos.Focus();
            }
        }

        private void defaultYPos_Validating(object sender, CancelEventArgs e)
        {
            if(this.defaultYPos.SelectedIndex < 0)
            {
                e.Cancel = true;
                this.defaultYPos.Focus();
            }
        }

        /// <summary>
        /// Validate returns false when a Validating handler cancels. In that case the dialog result
        /// is left as it was and the form stays open.
        /// </summary>
        private void continueBtn_Click(object sender, System.EventArgs e)
        {
            if (this.Validate()) 
            {
	            DialogResult = DialogResult.OK;               
            }
        }

        private void cancelBtn_Click(object sender, System.EventArgs e)
        {
            // The button's DialogResult property is also set to Cancel in InitializeComponent, so
            // this assigns the same value.
            DialogResult = DialogResult.Cancel;
        }
	}
}
