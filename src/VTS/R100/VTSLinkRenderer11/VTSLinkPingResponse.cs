/*
 * Response to a ping. Its body is an empty ping element, and FromXml checks only that the body
 * element is named ping before the base reads the request ID.
 */
using System.Xml;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
	public class VTSLinkPingResponse : VTSLinkResponse
	{
		public VTSLinkPingResponse()
		{
		}
		
		public VTSLinkPingResponse(string requestID)
		{
			RequestID=requestID;
		}
	
		public override void FromXml(XmlNode node)
		{
			if(node.FirstChild.Name == "ping")
			{
				base.FromXml(node);
			}
			else
			{
				throw new InvalidVTSLinkMessageException("cannot read xml - format error.");
			}
		}

		public override string ToXml()
		{
			return GenerateResponseWrapper("<ping/>");
		}
	}
}
