/*
 * Response to start-session carrying a ResultCode and optional explanatory text, written as
 * result-code and result-text elements inside the pipa-response wrapper.
 */
using System;
using System.Xml;

using Galsabex.Payments.Core;
using Galsabex.Payments.Core.DeviceIndependent;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
	public class VTSLinkStartSessionResponse : VTSLinkResponse
	{
		/// <summary>
		/// Defaults are empty text and FAILED, so a response built with the empty constructor
		/// reports failure.
		/// </summary>
		private string resultText_="";
		private ResultCode resultCode_ = ResultCode.FAILED;

		public VTSLinkStartSessionResponse()
		{
		}

		public VTSLinkStartSessionResponse(string requestID, ResultCode resultCode)
		{
			RequestID = requestID;
			resultCode_ = resultCode;
		}

		public VTSLinkStartSessionResponse(string requestID, ResultCode resultCode, string resultText)
		{
			RequestID=requestID;
			resultCode_ = resultCode;
			resultText_ = resultText;
		}

		public ResultCode Result
		{
			get{ return resultCode_; }
			set{resultCode_ = value; }
		}

		public string ResultText
		{
			get{ return resultText_; }
			set{ resultText_ = value; }
		}

		public override void FromXml(XmlNode node)
		{
			try
			{
				XmlNode result = node.FirstChild["result-code"];
				// result-text is optional: when it is absent, resultText_ keeps its current value.
				// A missing result-code or an unparsable code is rethrown as
				// InvalidVTSLinkMessageException.
				XmlNode resultText = node.FirstChild["result-text"];

				ResultCode resultCode=(ResultCode) Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof(ResultCode), result.InnerText);
				resultCode_=resultCode;
				if(resultText != null)
				{
					resultText_=resultText.InnerText;
				}
			}
			catch(Exception)
			{
				throw new InvalidVTSLinkMessageException("cannot read xml - format error.");
			}
			base.FromXml(node);
		}
		
		public override string ToXml()
		{
			string xml = "<start-session>";
			// Concatenating the enum writes its name, which is the form FromXml parses back.
			xml += "<result-code>" + resultCode_ + "</result-code>";
			// Text is sent only for non-OK results. For example, an OK response with text "ready"
			// renders only result-code, and a FAILED one with the same text also renders the
			// escaped result-text.
			if(resultText_ != null && resultCode_ != ResultCode.OK)
			{
				xml += "<result-text>" + NormaliseXML(resultText_) + "</result-text>";
			}
			xml += "</start-session>";
			return GenerateResponseWrapper(xml);
		}
	}
}
