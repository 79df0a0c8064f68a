using System.Drawing;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	/// <summary>
	/// The fonts of the dialog forms and controls. Each read gives a new Font, since a control
	/// may dispose the font it was given.
	/// </summary>
	internal abstract class FontCollection
	{
		/// <summary>
		/// Font of buttons, data fields and the keypad.
		/// </summary>
		public static Font StandardFont
		{
			get { return new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular); }
		}

		/// <summary>
		/// Font of the dialog prompt text.
		/// </summary>
		public static Font PromptFont
		{
			get { return new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold); }
		}
	}
}
