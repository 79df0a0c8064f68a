using System;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms
{
	/// <summary>
	/// Base of the configuration wizard forms: the Plus and Minus buttons beside each list step
	/// through its items, so a list can be set on a touchscreen without a drop-down.
	/// </summary>
	internal class BaseForm : Form
	{
		/// <summary>
		/// Runs the Validating handlers of the form's enabled controls and returns false when one
		/// of them cancels; the forms call it before they close with OK. (Mono's
		/// ContainerControl.Validate runs no handlers.)
		/// </summary>
		protected new bool Validate()
		{
			return ValidateChildren(ValidationConstraints.Enabled);
		}

		/// <summary>
		/// Selects the next item; the last item stays selected.
		/// </summary>
		protected void ControlPlus(ComboBox control)
		{
			if (control.SelectedIndex < control.Items.Count - 1)
			{
				control.SelectedIndex++;
			}
		}

		/// <summary>
		/// Selects the previous item; the first item stays selected.
		/// </summary>
		protected void ControlMinus(ComboBox control)
		{
			if (control.SelectedIndex > 0)
			{
				control.SelectedIndex--;
			}
		}

		/// <summary>
		/// Selects the item with the given text; an unknown text leaves the selection as it is.
		/// </summary>
		protected void ControlAssign(ComboBox control, string text)
		{
			int index = control.FindStringExact(text);
			if (index >= 0)
			{
				control.SelectedIndex = index;
			}
		}
	}
}
