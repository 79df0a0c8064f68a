using System.Drawing;
using System.Windows.Forms;
using Galsabex.Payments.VTS.R100.POSTypes;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	/// <summary>
	/// Summary description for BlankForm.
	/// </summary>
	internal class BlankForm : System.Windows.Forms.Form, IPOSForm
	{
		#region Member Variables

		//References to user interface controls
		PromptControl         prompt_ = null;
		/// <summary>
		/// Null when the dialog has no data area; every use checks for that.
		/// </summary>
		DataControl					  data_   = null;
		ButtonControl           button_ = null;

		//User interface control layout engine
		int                   xOffset_ = 10;
		int                   yOffset_ = 10;
		int                   currentTop_ = 0;
		/// <summary>
		/// Includes both side margins; the controls themselves are laid out at the inner width.
		/// </summary>
		int										clientWidth_ = 0;

		//Data members
		POSDialogResult       dialogResult_ = new POSDialogResult();
		IconType              icon_  = IconType.None;
		#endregion Member Variables

		#region Constructors and Destructors
		/// <summary>
		/// Initialization
		/// </summary>
		public  BlankForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Set font
			this.Font = FontCollection.StandardFont;
		}

		/// <summary>
		/// Release resources
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#endregion Constructors and Destructors

		#region Protected and Private Methods

		/// <summary>
		/// Overrides the key down function
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
		}

		// **********************************************************************
		/// <summary>
		/// Initializes the blank form using the specified dialogue
		/// </summary>
		/// <param name="dialog">dialog</param>
		// **********************************************************************
		public void Initialise(POSDialog dialog)
		{
			TabStop=false;

			this.Text = dialog.Title;

			// Create and add the prompt control
			prompt_ = new PromptControl(dialog, FontCollection.PromptFont);
			prompt_.TabStop=false;
			this.Controls.Add(prompt_);

			// Create the button control
			button_ = new ButtonControl(dialog, this, FontCollection.StandardFont);

			// Validation and button clicks from the data control are passed straight to the button
			// control, so button_ must be created first.
			data_   = ContentControl.CreateDataControl(dialog, new ValidationDelegate(this.button_.SetValidStatus), 
				     																		 new ButtonClickDelegate(this.button_.ClickButton),
                                                     FontCollection.StandardFont);
			
			// Add the create data control
			if (data_ != null)
			{
				this.Controls.Add(data_);
			}

			// Add the button control
			this.Controls.Add(button_);

			// Calculate the required width of the form
			int clientWidth = DialogManager.MinimumWidth;
			if (clientWidth < prompt_.GetPreferredWidth())
			{
				clientWidth = prompt_.GetPreferredWidth();
			}
			if (data_ != null)
			{
				if (clientWidth < data_.GetPreferredWidth())
				{
					clientWidth = data_.GetPreferredWidth();
				}
			}
			if (clientWidth < button_.GetPreferredWidth())
			{
				clientWidth = button_.GetPreferredWidth();
			}

			// Example: a content width of 340 with xOffset_ 10 gives a client width of 360.
			clientWidth_ = clientWidth + 2 * xOffset_;
			
			// Calculate the control locations
			// Position the cursor
			prompt_.Initialise(clientWidth);
			prompt_.Location = new System.Drawing.Point(xOffset_, yOffset_);
 
			// Below the prompt there is one margin, and the margin above it is counted as well.
			currentTop_ = (prompt_.Height + 2 * yOffset_);
			
			if (data_ != null)
			{
				data_.Initialise(clientWidth);
				data_.Location = new System.Drawing.Point(xOffset_, currentTop_);
				currentTop_ = currentTop_ + data_.Height + yOffset_;
			}

			button_.Initialise(clientWidth);
			button_.Location = new System.Drawing.Point(xOffset_, currentTop_);
			currentTop_ = currentTop_ + button_.Height + yOffset_;
			
			// Set the client size of the form
			ClientSize = new System.Drawing.Size(clientWidth_, currentTop_);
		}

		/// <summary>
		/// Remove all controls from the form 
		/// </summary>
		private void  Clear()
		{
			foreach (Control ctrl in Controls)
			{
				// Disposing while enumerating the Controls collection may remove items from it;
				// Controls.Clear then empties whatever remains.
				ctrl.Dispose();
			}

			Controls.Clear();
		}


		void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BlankForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "No Title";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion Protected and Private Methods

		#region Public Properties

		/// <summary>
		/// Returns the dialogue result
		/// </summary>
		public POSDialogResult Result
		{
			get
			{
				// A new result is built on every read, so the result code reflects the current
				// button state.
				dialogResult_ = new POSDialogResult();
				dialogResult_.ResultCode = button_.ResultCode;

				// Data is taken only for "#OK"; every other code returns no data.
				if (dialogResult_.ResultCode == "#OK" && data_ != null)
				{
					dialogResult_.ResultData = data_.GetResultData();
				}

				return  dialogResult_;
			}
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Gets or sets the left x offset of the controls
		/// </summary>
		public int LeftOffset
		{
			get
			{
				return(xOffset_);
			}
			set
			{
				xOffset_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the top y offset of the controls within the form
		/// </summary>
		public int TopOffset
		{
			get
			{
				return(yOffset_);
			}
			set
			{
				yOffset_ = value;
			}
		}

		/// <summary>
		/// Gets or sets the icon type of the form
		/// </summary>
		public IconType IconType
		{
			get
			{
				return(icon_);
			}
			set
			{
				icon_ = value;
			}
		}

		#endregion Public Methods
	}
}
