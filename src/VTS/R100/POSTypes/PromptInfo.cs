/*
 * Holds the text, summary, alignment and type of a dialog prompt, with a ToString that puts all
 * four into one bracketed line. The four-argument constructor sets every field from its arguments,
 * replacing the defaults below.
 */
using System;

namespace Galsabex.Payments.VTS.R100.POSTypes
{
	/// <summary>
	/// The prompt shown on a POS dialog.
	/// </summary>
	public class PromptInfo
	{
		public PromptInfo()
		{
		}

		public PromptInfo(string text, string summaryText, TextAlignment alignment, string type)
		{
			promptText_=text;
			summaryText_=summaryText;
			alignment_=alignment;
			type_=type;
		}

		public override string ToString()
		{
			return string.Format("[Text='{0}', Summary='{1}', Align='{2}', Type='{3}']", promptText_, summaryText_, alignment_, type_);
		}

		public string PromptText
		{
			get { return promptText_; }
			set { promptText_=value; }
		}

		public string SummaryText
		{
			get { return summaryText_; }
			set { summaryText_=value; }
		}

		public TextAlignment Alignment
		{
			get { return alignment_; }
			set { alignment_=value; }
		}

		public string Type
		{
			get { return type_; }
			set { type_=value; }
		}

		private string promptText_="";
		/// <summary>
		/// Unlike the other string fields this one has no initialiser, so it stays null until it is
		/// set. string.Format prints a null as empty, so ToString still shows Summary=''.
		/// </summary>
		private string summaryText_;
		private TextAlignment alignment_=TextAlignment.AlignCenter;
		private string type_="";
	}
}
