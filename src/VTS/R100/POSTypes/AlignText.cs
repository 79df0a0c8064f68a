/*
 * Maps the align words left, right and center to TextAlignment values and back.
 */
using System;

namespace Galsabex.Payments.VTS.R100.POSTypes
{
	/// <summary>
	/// Converts between TextAlignment and the words of the VTS-Link align element.
	/// </summary>
	public class AlignText
	{
		public static TextAlignment GetAlignmentEnum(string text)
		{
			// Trimming and lowering first make " Left " read as AlignLeft, and a null text throws
			// here, before the switch.
			switch (text.Trim().ToLower())
			{
				case "left":
					return TextAlignment.AlignLeft;
				case "right":
					return TextAlignment.AlignRight;
				case "center":
					return TextAlignment.AlignCenter;
				default:
					throw new ArgumentException("Unknown alignment: "+text);
			}
		}

		public static string GetAlignmentText(TextAlignment alignment)
		{
			switch (alignment)
			{
				case TextAlignment.AlignLeft:
					return "left";
				case TextAlignment.AlignRight:
					return "right";
				// AlignCenter and any other value give "center", so GetAlignmentText never returns
				// a word GetAlignmentEnum rejects.
				default:
					return "center";
			}
		}
	}
}
