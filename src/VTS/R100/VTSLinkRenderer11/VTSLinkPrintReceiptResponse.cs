/*
 * Response to print-receipt, reporting the print ResultCode by name in a printed-ok element inside
 * the pipa-response wrapper.
 */
using System;
using System.Xml;

using Galsabex.Payments.Core;
using Galsabex.Payments.Core.DeviceIndependent;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
	public class VTSLinkPrintReceiptResponse : VTSLinkResponse
	{
		/// <summary>
		/// Defaults to FAILED, so a response created with the empty constructor reports failure
		/// until FromXml or the setter supplies a value.
		/// </summary>
		private ResultCode printResult_ = ResultCode.FAILED;

		public VTSLinkPrintReceiptResponse()
		{
		}

		public VTSLinkPrintReceiptResponse(string requestID, ResultCode printResult)
		{
			printResult_ = printResult;
			RequestID = requestID;
		}

		public ResultCode PrintResult
		{
			get { return printResult_; }
			set { printResult_ = value; }
		}

		public override void FromXml(XmlNode node)
		{
			try
			{
				// The element holds a ResultCode name, not a boolean. A missing element or a name
				// that does not parse throws, and the failure is rethrown as
				// InvalidVTSLinkMessageException.
				XmlNode printedOk = node.FirstChild["printed-ok"];

				ResultCode printResult=(ResultCode) Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(ResultCode), printedOk.InnerText);
				printResult_=printResult;
			}
			catch(Exception)
			{
				throw new InvalidVTSLinkMessageException("cannot read xml - format error.");
			}
			base.FromXml(node);
		}
		
		public override string ToXml()
		{
			string xml = "<print-receipt>";
			xml += "<printed-ok>" + printResult_.ToString() + "</printed-ok>";
			xml += "</print-receipt>";
			return GenerateResponseWrapper(xml);
		}
	}
}
