using System;

namespace Galsabex.Payments.VTS.R100.POSTypes
{
	/// <summary>
	/// A button of a POS message dialog: its label and the result code it returns.
	/// </summary>
	public class ButtonInfo
	{
		public ButtonInfo(string label, string code)
		{
			label_=label;
			code_=code;
		}

		public override string ToString()
		{
			return string.Format("[Label='{0}', Code='{1}']", label_, code_);
		}

		public string Label
		{
			get { return label_; }
			set { label_=value; }
		}

		public string Code
		{
			get { return code_; }
			set { code_=value; }
		}

		private string label_;
		private string code_;
	}
}
