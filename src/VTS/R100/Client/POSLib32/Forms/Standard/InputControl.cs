/*
 * Builds a vertical form of input controls from a dialog's field list and reports overall validity
 * to a caller-supplied delegate. Each child calls back into SetInputStatus whenever its text
 * changes, which re-validates every child and passes the combined result to the handler.
 * Initialise stacks the children and centres their panel, and GetResultData collects their values
 * in field order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	internal class InputControl : DataControl
	{
		private System.Windows.Forms.Panel panelDetails_;
		private ArrayList fields_ = new ArrayList();

		private ValidationDelegate inputHandler_;
		public InputControl(POSTypes.POSInputDialog dialog, ValidationDelegate handler,  Font dataFont)
		{
			fields_ = dialog.Fields;

			// This must be set before InitialiseComponent, because child constructors invoke
			// SetInputStatus, which calls this delegate, while they are being created.
			this.inputHandler_ = handler;

			InitialiseComponent(dataFont);
			// During construction, each child's callback sees only the children added before it,
			// so this final call reports the status of the complete set.
			this.SetInputStatus();
		}

		public override void Initialise(int width)
		{
			this.Width = width;
			int height = 0;
			panelDetails_.Width = this.GetPreferredWidth();
			int itemHeight;
			// This centres the panel: a width of 400 and a panel width of 150 give 200 - 75 = 125.
			int startX = this.Width / 2 - this.panelDetails_.Width / 2;
			
			foreach(DataControl ctrl in panelDetails_.Controls)
			{
				ctrl.Initialise(ctrl.GetPreferredWidth());
				ctrl.Location = new System.Drawing.Point(0, height);
				itemHeight = ctrl.Height;

				// There is a 5-pixel gap between children, so two children 38 pixels high land at
				// y 0 and 43, and the total height of 86 includes the trailing gap.
				height += itemHeight+5;
			}

			this.Height = height;
			panelDetails_.Height = this.Height;
			panelDetails_.Location = new Point(startX, 0);
		}
		
		public override int GetPreferredWidth()
		{
			int maxWidth = 0;
			foreach(DataControl ctrl in this.panelDetails_.Controls)
			{
				if(ctrl.GetPreferredWidth() > maxWidth)
				{
					maxWidth = ctrl.GetPreferredWidth();
				}
			}
			// As a side effect, the panel is resized to the widest child, and with no children the
			// width is 0.
			this.panelDetails_.Width = maxWidth;
			return (maxWidth);
		}

		public void SetInputStatus()
		{
			this.inputHandler_(this.ValidateControl());
		}

		public override bool ValidateControl()
		{	  
			bool ok = true;
			foreach(DataControl ctrl in this.panelDetails_.Controls)
			{
				// There is no early exit, so every child refreshes its error marker even after one
				// has failed.
				if(!ctrl.ValidateControl())
				{
					ok = false;
				}
			}

			return ok;
		}

		public override ArrayList GetResultData()
		{
			ArrayList results = new ArrayList();
			
			foreach(DataControl ctrl in this.panelDetails_.Controls)
			{
				// Each child value is cast to String, and the values are flattened in control
				// order.
				foreach(String strItem in ctrl.GetResultData())
				{
					results.Add(strItem);
				}
			}

			return results;
		}

		#region private methods

		private void AddFields(Font dataFont)
		{
			DateTimeControl date;
			TextControl text;
			TextControl pass;
			NumericText numText;

			foreach (POSTypes.InputField field in this.fields_)
			{
				// Field types other than these four get no control, so they contribute nothing to
				// the results.
				switch (field.FieldType)
				{
					case POSTypes.InputFieldType.Date:
						date = new DateTimeControl(field, new InputValidationDelegate(this.SetInputStatus), false, dataFont);
						this.panelDetails_.Controls.Add(date);
						break;
					case POSTypes.InputFieldType.Password:
						pass = new TextControl(field, true, new InputValidationDelegate(this.SetInputStatus), dataFont);
						this.panelDetails_.Controls.Add(pass);
						break;
					case POSTypes.InputFieldType.Text:
						text = new TextControl(field, false, new InputValidationDelegate(this.SetInputStatus), dataFont);
						this.panelDetails_.Controls.Add(text);
						break;
					case POSTypes.InputFieldType.Numeric:
						numText = new NumericText(field, new InputValidationDelegate(this.SetInputStatus), dataFont);
						this.panelDetails_.Controls.Add(numText);
						break;
				}
			}

			this.Controls.Add(this.panelDetails_);
		}

		private void InitialiseComponent(Font dataFont)
		{
			this.Font = dataFont;
			this.panelDetails_ = new Panel();
			this.panelDetails_.Font = dataFont;
			this.panelDetails_.TabStop = false;
			// With no fields, the panel is never added to this control.
			if (this.fields_.Count > 0)
			{
				AddFields(dataFont);
			}
			this.TabStop = true;
		}
		#endregion

	
	}
}
