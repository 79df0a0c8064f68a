/*
 * Base for responses; wraps each subclass's body in a pipa-response root that carries the
 * requestID attribute.
 */
namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
	public abstract class VTSLinkResponse : VTSLinkMessage
	{
		protected VTSLinkResponse()
		{
		}

		public string GenerateResponseWrapper(string innerText)
		{
			string xml = "<pipa-response requestID='" + RequestID + "'>";
			xml += innerText;
			xml += "</pipa-response>";
			return xml;
		}
	}
}
