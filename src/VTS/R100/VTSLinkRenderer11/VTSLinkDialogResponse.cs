/*
 * Response carrying the outcome of a payment dialog: a string result code plus an optional ordered
 * list of field values. It is written and read as a dialog-result body inside the pipa-response
 * wrapper.
 */
using System;
using System.Xml;

using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
	public class VTSLinkDialogResponse : VTSLinkResponse
	{
		private POSDialogResult dialogResult_=new POSDialogResult(); //the result of the VTS payment dialog

		/// <summary>
		/// Empty constructor for polymorphic creation.
		/// </summary>
		public VTSLinkDialogResponse()
		{
		}

		public VTSLinkDialogResponse(string requestID, POSDialogResult dialogResult)
		{
			RequestID = requestID;
			dialogResult_ = dialogResult;
		}

		public POSDialogResult Result
		{
			get{ return dialogResult_; }
			set{ dialogResult_ = value; }
		}

		public override void FromXml(XmlNode node)
		{
			try
			{
				XmlNode result = node.FirstChild["result"];

				//get the result code
				dialogResult_.ResultCode = result.InnerText;

				//get the result data
				if(node.FirstChild["fields"] != null)
				{
					XmlNode fields = node.FirstChild["fields"];

					// Field texts are appended to the existing ResultData in document order. When
					// the fields element is absent, ResultData is left as it was.
					foreach(XmlNode field in fields.ChildNodes)
					{
						dialogResult_.ResultData.Add(field.InnerText);
					}
				}
			}
			catch(Exception)
			{
				throw new InvalidVTSLinkMessageException("cannot read xml - foramt error.");
			}
			base.FromXml(node);
		}

		public override string ToXml()
		{
			string xml = "<dialog-result>";
			// The result code is a string here, so it is escaped, unlike the enum codes in the
			// other responses.
			xml += "<result>" + NormaliseXML(dialogResult_.ResultCode) + "</result>";
			// The fields element is written only when there is at least one value, which matches
			// FromXml treating it as optional.
			if(dialogResult_.ResultData != null && dialogResult_.ResultData.Count>0)
			{
				xml += "<fields>";
				foreach(string resultData in dialogResult_.ResultData)
				{
					xml += "<field>" + NormaliseXML(resultData) + "</field>";
				}
				xml += "</fields>";
			}
			xml += "</dialog-result>";
			return GenerateResponseWrapper(xml);
		}
	}
}
