using System;
using System.Collections;

namespace Galsabex.Payments.VTS.R100.POSTypes
{
	/// <summary>
	/// The result of a POS dialog: the code of the button that closed it and the data entered.
	/// </summary>
	public class POSDialogResult
	{
		public POSDialogResult()
		{
		}

		public POSDialogResult(string resultCode, ArrayList resultData)
		{
			resultCode_=resultCode;
			resultData_=resultData;
		}

		public override string ToString()
		{
			return string.Format("[Result='{0}', Data='{1}']", resultCode_, resultData_==null ? "" : string.Join(",", (string[])resultData_.ToArray(typeof(string))));
		}

		public string ResultCode
		{
			get { return resultCode_; }
			set { resultCode_=value; }
		}

		public ArrayList ResultData
		{
			get { return resultData_; }
			set { resultData_=value; }
		}

		private string resultCode_="";
		private ArrayList resultData_=new ArrayList();
	}
}
