using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard 
{
	/// <summary>
	/// This abstract base class and its two deriviations are used by the DialogForm class to provide the
	/// content specific UI functionality for each type of dialog.  This ContentControl (ContentControl)
	/// provides common functionality required by both types of ContentControl control - DataControl and
	/// ButtonControl.
	/// </summary>
	internal abstract class ContentControl : UserControl
	{
		public abstract int GetPreferredWidth();
		public abstract void Initialise(int width);

		public ContentControl()
		{
			// Each content control takes part in tab order, so it can receive the focus in its
			// dialog form.
			this.TabStop = true;
		}

		private static int ScaleInt(int orig, double factor)
		{
			return (int) Math.Round(orig * factor, 0);
		}

		/// <summary>
		/// Scales position and width by the factor but leaves height unchanged; for example, a
		/// factor of 1.5 makes a left of 10 and width of 100 into 15 and 150.
		/// </summary>
		public static void ScaleControlX(Control target, double factor)
		{
			Rectangle newBounds = new Rectangle(ScaleInt(target.Bounds.Left, factor),
				ScaleInt(target.Bounds.Top, factor),
				ScaleInt(target.Bounds.Width, factor),
				target.Bounds.Height);
					
			target.Bounds = newBounds;
			// The font is rebuilt only when the factor is not 1, so a factor of 1 leaves the font
			// as it was.
			if (factor != 1)
			{
				Font newFont = new Font(target.Font.Name, target.Font.Size * (float) factor, target.Font.Style);
				target.Font = newFont;
			}

			// Child controls are scaled recursively with the same factor, so their offsets inside
			// the parent are scaled as well.
			foreach (Control c in target.Controls)
				ScaleControlX(c, factor);
		}

		/// <summary>
		/// Picks the data control by the dialog's type name, and returns null for a type name not
		/// listed.
		/// </summary>
		public static DataControl CreateDataControl(POSDialog dialog, ValidationDelegate validateHandler, ButtonClickDelegate clickHandler, Font dataFont)
		{
			DataControl result = null;
			switch (dialog.DialogType)
			{
				case "POSCardSwipeDialog" :
					POSCardSwipeDialog swipeCardDialog = (POSCardSwipeDialog) dialog;
					result = new SwipeCardControl(swipeCardDialog, validateHandler, dataFont);
					result.Font = dataFont;
					break;
				case "POSInputDialog" :
					POSInputDialog inputDialog = (POSInputDialog) dialog;
					result = new InputControl(inputDialog, validateHandler, dataFont);
					break;
				case "POSListDialog" :
					POSListDialog listDialog = (POSListDialog) dialog;
					// Lists of more than 14 items use a scrolling list; 14 or fewer use the
					// non-scrolling one.
					if (listDialog.Items.Count > 14)
						result = new ListControl(listDialog, validateHandler, 5, clickHandler, dataFont);
					else
						result = new NonScrollingListControl(listDialog, validateHandler, clickHandler, dataFont);
					break;
				case "POSTableDialog" :
					POSTableDialog tableDialog = (POSTableDialog) dialog;
					result = new TableControl(tableDialog, dataFont);
					break;
				case "POSMessageDialog" :
					POSMessageDialog messageDialog = (POSMessageDialog) dialog;
					result = new MessageControl(messageDialog, dataFont);
					break;
				default :
					result = null;
					break;
			}

			return result;
		}
	}

	/// <summary>
	/// This class is the base class of all derived data control classes.
	/// </summary>
	internal abstract class DataControl : ContentControl
	{
		public abstract bool ValidateControl();
		public abstract ArrayList GetResultData();

		public DataControl()
		{
			
		}
	}
}
