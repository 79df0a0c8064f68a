using System;

namespace Galsabex.Payments.VTS.R100.POSTypes
{
	/// <summary>
	/// A column header of a POS table dialog.
	/// </summary>
	public class TableHeaderInfo
	{
		public override string ToString()
		{
			return string.Format("[Text='{0}', Align='{1}']", text_, alignment_);
		}

		public string Text
		{
			get { return text_; }
			set { text_=value; }
		}

		public TextAlignment Alignment
		{
			get { return alignment_; }
			set { alignment_=value; }
		}

		private string text_="";
		private TextAlignment alignment_=TextAlignment.AlignCenter;
	}

	/// <summary>
	/// A cell of a POS table dialog; cells fill the rows column by column.
	/// </summary>
	public class TableCellInfo
	{
		public override string ToString()
		{
			return string.Format("[Text='{0}', Align='{1}', Style='{2}']", text_, alignment_, style_);
		}

		public string Text
		{
			get { return text_; }
			set { text_=value; }
		}

		public TextAlignment Alignment
		{
			get { return alignment_; }
			set { alignment_=value; }
		}

		public TableCellStyle Style
		{
			get { return style_; }
			set { style_=value; }
		}

		private string text_="";
		private TextAlignment alignment_=TextAlignment.AlignCenter;
		private TableCellStyle style_=TableCellStyle.Normal;
	}
}
