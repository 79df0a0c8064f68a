namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
	/// <summary>
	/// Results of the function.
	/// </summary>
	public class VTSLinkExecuteFunctionResponse: VTSLinkResponse
	{
		/// <summary>
		/// Construct empty response message
		/// </summary>
		public VTSLinkExecuteFunctionResponse()
		{
		}

		/// <summary>
		/// Construct result message.
		/// </summary>
		/// <param name="requestID">RequestID of the mathcing request</param>
		/// <param name="results">Result values</param>
		public VTSLinkExecuteFunctionResponse(string requestID, System.Collections.Specialized.NameValueCollection results)
		{
			RequestID = requestID;
			results_ = results;
		}
		/// <summary>
		/// Construct result message from xml source
		/// </summary>
		/// <param name="node">Xml node to parse</param>
		public override void FromXml(System.Xml.XmlNode node)
		{
			try
			{
                // Expects the first child to hold one element per result, each with a "name"
                // attribute; results are appended to the existing collection, so parsing twice
                // keeps earlier entries.
                foreach (System.Xml.XmlNode n in node.FirstChild.ChildNodes)
				{
					string key = n.Attributes["name"].Value;
					results_.Add(key, n.InnerText);
				}
			}
			catch
			{
				// Any failure (no first child, missing name attribute, or Results set to null) is
				// reported as the same format error; the original exception is dropped.
				throw new InvalidVTSLinkMessageException("cannot read xml - format exception.");
			}

			// The base part is parsed only after the results succeed, so a malformed result list
			// never reaches the base parser.
			base.FromXml (node);
		}

		/// <summary>
		/// Serialise this object as xml
		/// </summary>
		/// <returns>A xml string representing this object.</returns>
		public override string ToXml()
		{
			string xml = "<execute-function>";

			if(results_ != null)
			{
				// A key added several times is written once, with the collection's comma-joined
				// value for that key.
				foreach (string resultKey in results_.Keys)
				{
					// Names and values both go through NormaliseXML before being placed inside
					// single-quoted attributes and element text.
					xml +=  @"<result name='" + VTSLinkMessage.NormaliseXML(resultKey) + @"'>" + 
						    VTSLinkMessage.NormaliseXML(results_[resultKey])+@"</result>";
				}
			}

			xml = xml + @"</execute-function>";

			return GenerateResponseWrapper(xml);
		}

		/// <summary>
		/// Function results
		/// </summary>
		public System.Collections.Specialized.NameValueCollection Results
		{
			get
			{
				return results_;
			}
			set
			{
				results_ = value;
			}
		}

		private System.Collections.Specialized.NameValueCollection results_ = new System.Collections.Specialized.NameValueCollection();
	}

	/// <summary>
	/// Response to an end-session request; it carries no data beyond the wrapper.
	/// </summary>
	public class VTSLinkEndSessionResponse: VTSLinkResponse
	{
		/// <summary>
		/// Construct empty response
		/// </summary>
		public VTSLinkEndSessionResponse()
		{
		}

		/// <summary>
		/// Construct response
		/// </summary>
		/// <param name="requestID">RequestID of event to return</param>
		public VTSLinkEndSessionResponse(string requestID)
		{
			RequestID = requestID;
		}

		/// <summary>
		/// Construct response from xml source
		/// </summary>
		/// <param name="node">Xml node to parse</param>
		public override void FromXml(System.Xml.XmlNode node)
		{
			// Rejects any node that lacks an end-session child before the base parser runs.
			if(node["end-session"] == null)
			{
				throw new InvalidVTSLinkMessageException("cannot read xml - format error.");
			}
			base.FromXml (node);
		}

		/// <summary>
		/// Serialise this object as xml
		/// </summary>
		/// <returns>A xml string representing this object.</returns>
		public override string ToXml()
		{
			return GenerateResponseWrapper(@"<end-session/>");
		}
	}
}
