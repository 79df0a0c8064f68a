/*
 * Builds a centred row of push buttons for a POS dialog and records which one ended it. The
 * constructor picks labels and codes from the dialog type, then lays the buttons out in a panel
 * and wires them to the host form. A click, or ClickButton with a known code, stores that code and
 * sets the form's DialogResult to OK, and ResultCode reads it back.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
    internal class ButtonControl : ContentControl
    {
        #region Members
        //The form we're on
        private System.Windows.Forms.Form currentForm_;

        private ArrayList buttons_ = new ArrayList();
        private System.Windows.Forms.Panel panel_ = new System.Windows.Forms.Panel();

        /// <summary>
        /// Sizes are in pixels: each button is 70 wide and 20 high with a 10 gap. Three buttons
        /// start at 0, 80 and 160, which leaves the panel 240 wide, trailing gap included.
        /// </summary>
        private int buttonWidth_ = 70;
        private int controlHeight_ = 20;
        private int buttonSpace_ = 10;

        /// <summary>
        /// ResultCode returns this value for as long as no button has been clicked.
        /// </summary>
        private string result_ = "#TIMEOUT";

        /// <summary>
        /// Maps each created Button to its code so ButtonClick can look up the sender. The keys are
        /// distinct Button objects, but several buttons may share a code.
        /// </summary>
        private Hashtable buttonCodes_ = new Hashtable();
        #endregion //Members

        #region Constructors

        public ButtonControl(POSDialog dialog, System.Windows.Forms.Form form, Font buttonFont)
		{
			currentForm_ = form;

            buttons_.Clear();
            buttonCodes_.Clear();
            DynamicButtons(dialog);

            InitializeComponent(buttonFont);
		}

        #endregion Constructors

        #region Public methods

        public override int GetPreferredWidth()
        {
            return panel_.Width;
        }

        public override void Initialise(int width)
        {
            this.Width = width;
            this.Height = panel_.Height;

            // Centres the panel horizontally: with width 400 and a 240-wide panel, the panel
            // starts at x = 200 - 120 = 80.
            panel_.Location = new Point(this.Width / 2 - panel_.Width / 2, panel_.Location.Y);
        }

        public void SetValidStatus(bool valid)
        {
            int i = Controls.IndexOf(panel_);
            foreach (Control b in Controls[i].Controls)
            {
                // Every button coded "#OK" is toggled, including the "Close" button of a table
                // dialog.
                if ((string)buttonCodes_[b] == "#OK")
                {
                    b.Enabled = valid;
                }
            }
        }

        public void ClickButton(string buttonCode)
        {
            bool validButton = false;
            foreach (ButtonInfo button in buttons_)
            {
                if (button.Code == buttonCode)
                {
                    validButton = true;
                }
            }

            // An unknown code is ignored, and both the result and the form's DialogResult are left
            // unchanged.
            if (validButton)
            {
                result_ = buttonCode;

                currentForm_.DialogResult = DialogResult.OK;
            }
        }

        #endregion Public methods

        private void DynamicButtons(POSDialog dialog)
        {
            switch (dialog.DialogType)
            {
                // A card swipe dialog offers OK only when AllowManualPAN is set, and it always
                // offers Cancel.
                case "POSCardSwipeDialog":
                    POSCardSwipeDialog swipeDialog = dialog as POSCardSwipeDialog;
                    if (swipeDialog.AllowManualPAN)
                    {
                        buttons_.Add(new ButtonInfo("OK", "#OK"));
                    }
                    buttons_.Add(new ButtonInfo("Cancel", "#CANCEL"));
                    break;
                case "POSInputDialog":
                case "POSListDialog":
                    buttons_.Add(new ButtonInfo("OK", "#OK"));
                    buttons_.Add(new ButtonInfo("Cancel", "#CANCEL"));
                    break;
                case "POSTableDialog":
                    buttons_.Add(new ButtonInfo("Close", "#OK"));
                    break;
                case "POSMessageDialog":
                    POSMessageDialog mdialog = dialog as POSMessageDialog;
                    foreach (ButtonInfo button in mdialog.Buttons)
                    {
                        buttons_.Add(button);
                    }
                    break;
                default:
                    //No buttons required
                    break;
            }
        }

        private void InitializeComponent(Font buttonFont)
        {
            // Reinitialize height every time as we reuse this control
            panel_.Height = 0;
            panel_.TabStop = false;
            panel_.Font = buttonFont;
			this.Controls.Add(panel_);

            int idx = Controls.IndexOf(panel_);

			//Add the buttons
			int left = 0;
            int cnt = 0;
            foreach (ButtonInfo button in buttons_)
			{
                panel_.Height = controlHeight_;
                Button b = new Button();
				b.UseCompatibleTextRendering = true;
				b.Height = controlHeight_;
                b.Font = buttonFont;
                b.Width = buttonWidth_;
                b.Text = button.Label;
                b.Location = new Point(left, 0);
                b.Click += new EventHandler(ButtonClick);
                left += buttonWidth_ + buttonSpace_;
                Controls[idx].Controls.Add(b);

                //First button (if any) is always marked as the accept button
                if (cnt == 0)
                {
                    if (buttons_.Count > 0)
                    {
                        currentForm_.AcceptButton = b;
                    }
                }
                //If this is the cancel button, set the dialog cancel button
                if (button.Code == "#CANCEL")
                {
                    currentForm_.CancelButton = b;
                }

                //Record the button code for this created button
                buttonCodes_.Add(b, button.Code);

                cnt++;
            }

            panel_.Width = left;

			this.Width = panel_.Width;
			this.Height = panel_.Height;

			this.TabStop = true;
			this.Font = buttonFont;
		}

		private void ButtonClick(object sender, System.EventArgs e)
		{
			//Get the action from the hashtable we stored
            result_ = (string)buttonCodes_[sender];

            // Every button, Cancel included, sets DialogResult to OK, so callers can tell the
            // choices apart only through ResultCode.
            currentForm_.DialogResult = DialogResult.OK;
		}

        public string ResultCode
        {
            get
            {
                return result_;
            }
        }
    }
}
