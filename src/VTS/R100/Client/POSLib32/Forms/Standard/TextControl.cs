/*
 * A labelled text box, optionally masked as a password, that is valid when its length lies within
 * the field's limits and shows a warning icon otherwise. Each text change invokes the owner's
 * delegate so the surrounding form can re-validate, and GetResultData returns the text as a single
 * item.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	internal class TextControl : DataControl
	{
		private InputValidationDelegate textValidationHandler_;

		private System.Windows.Forms.Panel panelControl_;
		private System.Windows.Forms.Label labelControl_;
		private System.Windows.Forms.TextBox txtControl_;

		private InputField field_ = new InputField();

		private ImageButton error_ = new ImageButton(17,17);

		public TextControl(InputField field, bool passChar, InputValidationDelegate handler, Font dataFont)
		{
			InitialiseComponent(dataFont);
			this.field_ = field;
			// This is assigned before Text is set below, because setting Text raises TextChanged,
			// which calls this handler.
			this.textValidationHandler_ = handler;
			this.labelControl_.Text = field.Label;
			this.txtControl_.Text = field.DefaultValue;
			this.txtControl_.MaxLength = field.MaxFieldLength;
			if (passChar)
			{
				// Only the display is masked, so GetResultData still returns the plain text.
				this.txtControl_.PasswordChar = '*';
			}

			// This explicit call reports the initial state even if setting Text raised no
			// TextChanged event.
			this.textValidationHandler_();
		}

		public override void Initialise(int width)
		{
			this.Width = width;
			this.Height = this.panelControl_.Height;
		}

		public override int GetPreferredWidth()
		{
			return (this.panelControl_.Width);
		}

		public override bool ValidateControl()
		{
			bool valid = false;

			// The bounds are inclusive: with a minimum of 2 and a maximum of 10, "ab" passes and
			// "a" fails, and the characters entered are not checked.
			if(this.txtControl_.TextLength >= this.field_.MinFieldLength && this.txtControl_.TextLength <= this.field_.MaxFieldLength)
			{
				valid = true;
				this.error_.Visible = false;
			}
			else
			{
				this.error_.Visible = true;
			}

			return valid;
		}

		public override ArrayList GetResultData()
		{
			ArrayList results = new ArrayList();
			
			results.Add(this.txtControl_.Text);

			return results;
		}

		protected override void Dispose( bool disposing )
		{

			base.Dispose( disposing );
		}

		#region private methods
		private void InitialiseComponent(Font dataFont)
		{
			this.panelControl_ = new Panel();
			this.panelControl_.Font = dataFont;
			this.labelControl_ = new Label();
			this.labelControl_.Font = dataFont;
			this.labelControl_.UseCompatibleTextRendering = true;
			this.txtControl_ = new TextBox();
			this.txtControl_.Font = dataFont;
			error_.Image = ImageCollection.ValidationWarning;
			error_.Font = dataFont;
			// The icon sits just right of the 125-pixel text box, on the same row.
			error_.Location = new System.Drawing.Point(128,16);
			error_.TabStop = false;

			this.panelControl_.Controls.Add(this.txtControl_);
			this.panelControl_.Controls.Add(error_);
			this.panelControl_.Controls.Add(this.labelControl_);
			
			this.panelControl_.Location = new System.Drawing.Point(0, 0);
			this.panelControl_.Size = new System.Drawing.Size(150, 38);
			this.panelControl_.TabStop = false;

			this.labelControl_.Location = new System.Drawing.Point(0, 0);
			this.labelControl_.Size = new System.Drawing.Size(125, 16);
			this.labelControl_.Text = "Value";
			this.labelControl_.TabStop = false;

			this.txtControl_.Location = new System.Drawing.Point(0, 16);
			this.txtControl_.Size = new System.Drawing.Size(125, 16);
			this.txtControl_.TextChanged+= new System.EventHandler(this.txtControl_TextChanged);
			 
			this.Controls.Add(this.panelControl_);
			// This matches the 38-pixel height given to the panel.
			this.Height = 38;
			this.Font = dataFont;
		}


		#endregion

		#region eventhandlers
		private void txtControl_TextChanged(object sender, System.EventArgs e)
		{
			this.textValidationHandler_();
		}
		#endregion
	}
}
