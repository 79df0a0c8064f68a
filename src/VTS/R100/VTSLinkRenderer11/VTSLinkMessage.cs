/*
 * Base for every VTS-Link message; converts between message objects and XML or ASCII bytes.
 * Outgoing messages render themselves with ToXml, and ToBytes passes that text through
 * VTSLinkHeader.AttachHeader before ASCII-encoding it. Incoming text is parsed: the root name
 * (pipa-request or pipa-response) selects one of two static tables, and the root's first child
 * element name selects the concrete type. That type is built with its public parameterless
 * constructor and filled by its FromXml override. Each concrete message therefore needs a
 * registration in the static constructor.
 */
using System;
using System.Collections;
using System.Xml;
using Galsabex.Payments.Core;

namespace Galsabex.Payments.VTS.R100.VTSLinkRenderer11
{
	public abstract class VTSLinkMessage
	{
		private string requestID_=null;
		/// <summary>
		/// This counter is shared by all messages. It starts at 1, so the first NextRequestID is
		/// "ReqID1".
		/// </summary>
		private static long nextID_=1;

		/// <summary>
		/// A hash of all XML element names to their corresponding
		/// VTS-Link request class.
		/// </summary>
		private static Hashtable requestTypes_=new Hashtable();
		private static Hashtable responseTypes_=new Hashtable();

		protected VTSLinkMessage()
		{
		}

		public abstract string ToXml();

		public ByteArray ToBytes()
		{
			// ASCII encoding turns any non-ASCII character into '?'.
			return new ByteArray(System.Text.Encoding.ASCII.GetBytes(VTSLinkHeader.AttachHeader(ToXml())));
		}

		public static string NormaliseXML(string plainText)
		{
			string norm=plainText;
			if(norm != null)
			{
				// '&' is escaped first so the entities added by the later steps are not escaped
				// again. For example, "a<b" becomes "a&lt;b", not "a&amp;lt;b". Null input is
				// returned as null.
				norm=norm.Replace("&", "&amp;");
				norm=norm.Replace("<", "&lt;");
				norm=norm.Replace(">", "&gt;");
				norm=norm.Replace("'", "&apos;");
				norm=norm.Replace("\"", "&quot;");
			}
			return norm;
		}

		public static VTSLinkMessage FromBytes(ByteArray byteMessage)
		{
			// Only the first Count bytes of the buffer are decoded.
			return CreateMessage(System.Text.Encoding.ASCII.GetString(byteMessage.Bytes, 0, byteMessage.Count));
		}

		public virtual void FromXml(XmlNode node)
		{
			try
			{
				// A missing requestID attribute makes the indexer return null. The resulting
				// exception is reported as invalid XML.
				requestID_ = node.Attributes["requestID"].Value;
			}
			catch(Exception)
			{
				throw new InvalidVTSLinkMessageException("Invalid Xml.");
			}
		}

		public string RequestID
		{
			get { return requestID_; }
			set { requestID_ = value; }
		}

		public bool IsRequest
		{
			// True only for types deriving from VTSLinkRequest.
			get { return GetType().IsSubclassOf(typeof(VTSLinkRequest)); }
		}

		public static string NextRequestID
		{
			// Post-increment returns the current number before advancing, giving "ReqID1", then
			// "ReqID2", and so on.
			get { return "ReqID" + (nextID_++); }
		}

        public override bool Equals(object obj) 
        {
            VTSLinkMessage casted = obj as VTSLinkMessage;
            if(casted != null)
            {
                // Two messages are equal when they render the same XML, which includes the request
                // ID and every body value.
                return ToXml() == casted.ToXml();
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Only the request ID feeds the hash; a null ID hashes to 0.
            return requestID_ == null ? 0 : requestID_.GetHashCode();
        }

        public static VTSLinkMessage CreateMessage(string xml)
		{
			Type requestType=null;
			
			try
			{
				System.IO.TextReader stringReader=new System.IO.StringReader(xml);

				XmlDocument doc=new XmlDocument();
				// With no resolver, loading does not fetch external resources such as DTDs or
				// external entities.
				doc.XmlResolver = null;
				doc.Load(stringReader);
				XmlNode rootNode=doc.DocumentElement;

				if(rootNode.Name == "pipa-request")
				{
					// An unknown root or child name leaves requestType null. CreateDynamicMessage
					// then throws, and the catch below reports it.
					requestType = requestTypes_[rootNode.FirstChild.Name] as Type;
				}
				else if(rootNode.Name == "pipa-response")
				{
					requestType = responseTypes_[rootNode.FirstChild.Name] as Type;
				}

				VTSLinkMessage result=CreateDynamicMessage(requestType, rootNode);
				
				return result;
			}
			catch(Exception)
			{
				// Every failure ends here, including parse, lookup, construction and FromXml
				// errors. An InvalidVTSLinkMessageException thrown by FromXml is replaced, so its
				// own message is lost.
				throw new InvalidVTSLinkMessageException("Invalid Xml");
			}
		}
		
		private static VTSLinkMessage CreateDynamicMessage(Type requestType, XmlNode node)
		{
			Type[] constructorTypes=new Type[0];
			
			System.Reflection.ConstructorInfo emptyConstructor=requestType.GetConstructor(constructorTypes);
			
			VTSLinkMessage request=emptyConstructor.Invoke(null) as VTSLinkMessage;
			
			// FromXml receives the root node, which is why the overrides read their body from
			// node.FirstChild.
			request.FromXml(node);
			
			return request;
		}
		
		/// <summary>
		/// The same element name can map to different classes in the two tables, because the root
		/// element decides which table is searched. "dialog-result" exists only as a response.
		/// </summary>
		static VTSLinkMessage()
		{
			//Create the request types.
			requestTypes_.Add("start-session", typeof(VTSLinkStartSessionRequest));
			requestTypes_.Add("print-receipt", typeof(VTSLinkPrintReceiptRequest));
			requestTypes_.Add("ping", typeof(VTSLinkPingRequest));
			requestTypes_.Add("cancel-dialog", typeof(VTSLinkCancelDialogRequest));
			requestTypes_.Add("show-message-dialog", typeof(VTSLinkShowMessageDialogRequest));
			requestTypes_.Add("card-swipe-dialog", typeof(VTSLinkCardSwipeDialogRequest));
			requestTypes_.Add("input-dialog", typeof(VTSLinkInputDialogRequest));
			requestTypes_.Add("list-dialog", typeof(VTSLinkListDialogRequest));
			requestTypes_.Add("table-dialog", typeof(VTSLinkTableDialogRequest));
			requestTypes_.Add("end-session", typeof(VTSLinkEndSessionRequest));
            requestTypes_.Add("execute-function", typeof(VTSLinkExecuteFunctionRequest));

			//Create the response types.
			responseTypes_.Add("start-session", typeof(VTSLinkStartSessionResponse));
			responseTypes_.Add("print-receipt", typeof(VTSLinkPrintReceiptResponse));
			responseTypes_.Add("ping", typeof(VTSLinkPingResponse));
			responseTypes_.Add("cancel-dialog", typeof(VTSLinkCancelDialogResponse));
			responseTypes_.Add("dialog-result", typeof(VTSLinkDialogResponse));
			responseTypes_.Add("end-session", typeof(VTSLinkEndSessionResponse));
            responseTypes_.Add("execute-function", typeof(VTSLinkExecuteFunctionResponse)); 
        }
	}
}
