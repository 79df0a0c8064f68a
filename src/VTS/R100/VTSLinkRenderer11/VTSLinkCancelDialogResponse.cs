/*
 * Response to a cancel-dialog request, carrying the ResultCode of the cancel as a result element
 * inside the pipa-response wrapper.
 */
using System;
using System.Xml;
using Galsabex.Payments.Core;
using Galsabex.Payments.Core.DeviceIndependent;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
	public class VTSLinkCancelDialogResponse : VTSLinkResponse
	{
		private ResultCode cancelResult_;

		public VTSLinkCancelDialogResponse()
		{
		}

		public VTSLinkCancelDialogResponse(string requestID, ResultCode cancelResult)
		{
			RequestID = requestID;
			cancelResult_ = cancelResult;		
		}

		public ResultCode CancelResult
		{
			get { return cancelResult_; }
			set { cancelResult_ = value; }
		}

		public override void FromXml(XmlNode node)
		{
			try
			{
				// node is the pipa-response root, so the cancel-dialog body is its first child. A
				// missing result element or text that does not parse throws, and any such failure
				// is rethrown as InvalidVTSLinkMessageException.
				XmlNode result = node.FirstChild["result"];

				ResultCode cancelResult=(ResultCode) Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(ResultCode), result.InnerText);
				cancelResult_=cancelResult;
			}
			catch(Exception)
			{
				throw new InvalidVTSLinkMessageException("cannot read xml - format error.");
			}
			// The base reads requestID only after the body has parsed.
			base.FromXml(node);
		}

		public override string ToXml()
		{
			string xml = "<cancel-dialog>";
			xml += "<result>" + cancelResult_.ToString() + "</result>";
			xml += "</cancel-dialog>";
			return GenerateResponseWrapper(xml);
		}
	}
}
