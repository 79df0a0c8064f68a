using System;
using System.IO;
using System.Xml;
using Galsabex.Payments.VTS.R100.Common.Config;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Galsabex.Payments.Core;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32
{
	/// <summary>
	/// Settings for the payment client: terminal server connection, dialog size and placement,
	/// focus and touchscreen options, and the default receipt printer, stored under the "PIP-N"
	/// root element.
	/// </summary>
	public class ServerAgentConfig : ConfigFileBase
	{
		/// <summary>
		/// Configuration name for this configuration type.
		/// </summary>
		public const string ConfigName = "PIP-N";

		public string TerminalServerAddress = "127.0.0.1";

		public int    TerminalServerPort = 21000;

		public int    TaskPoolConcurrency = 5;

		public double DialogScalingFactor = 1.0;

		public bool   DialogUseTouchscreen = false;

		public bool DialogForceFocus = true;

		public HorizontalLocation DialogDefaultXPos = HorizontalLocation.Center;

		public VerticalLocation   DialogDefaultYPos = VerticalLocation.Center;

		/// <summary>
		/// flag to handle default printer: false for regular printer, true for POSControlled printer
		/// </summary>
		public bool PrinterPOSControlled = false;

		/// <summary>
		/// Stores default printer config when the flag PrinterPOSControlled is false
		/// </summary>
		public PrinterConfig PrinterConfig = null;
 

		/// <summary>
		/// XML constructor
		/// </summary>
		/// <param name="applicationName">Application name</param>
		public ServerAgentConfig(string applicationName) : base(ConfigName, new Version("1.0"))
		{
			// Build the path name based on the config. type, clinet name and application name
			string configPathName = GetClientsConfigFilePath(ConfigName, applicationName);
			
			// A missing file is an error here rather than a fall back to defaults; the
			// parameterless constructor is the way to get a config with only the field defaults.
			if (File.Exists(configPathName))
			{
				XmlDocument document = new XmlDocument();
				// With no resolver, external entities and DTDs in the file are not fetched while
				// loading.
				document.XmlResolver = null;
				document.Load(configPathName);
				// FirstChild must be the root element, so a file that starts with an XML
				// declaration or comment would hand the base class the wrong node.
				this.FromXml(document.FirstChild);
			}
			else
			{
				throw new ApplicationException("The configuration does not exist.");
			}
		}

        public ServerAgentConfig() : base(ConfigName, new Version("1.0")){}

		#region ConfigFileBase

		/// <summary>
		/// Writes the private members in XML format
		/// </summary>
		/// <param name="writer">Given write</param>
		protected override void ToXmlInternal(XmlWriter writer)
		{
			//
			// Writer dialog/display settings
			//
			writer.WriteStartElement("dialogs");
			// The scaling is written and read with a dot as decimal separator, whatever the
			// current culture, so the file reads back on any machine.
			writer.WriteElementString("scaling", Convert.ToString(this.DialogScalingFactor, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("touchscreen", Convert.ToString(this.DialogUseTouchscreen));
			writer.WriteElementString("forcefocus", Convert.ToString(this.DialogForceFocus));
			writer.WriteElementString("x-pos", Convert.ToString(this.DialogDefaultXPos));
			writer.WriteElementString("y-pos", Convert.ToString(this.DialogDefaultYPos));
			writer.WriteEndElement();
			
			//
			// Write connection settings
			//
			writer.WriteStartElement("vts");
			writer.WriteElementString("host", this.TerminalServerAddress);
			writer.WriteElementString("port", Convert.ToString(this.TerminalServerPort));
			writer.WriteEndElement();
			
			//
			// Write AutoConfig settings
			//
			writer.WriteStartElement("default-printer");
			
			// POS-controlled wins over any PrinterConfig still held.
			if(PrinterPOSControlled == true)
			{
				writer.WriteAttributeString("type","POSControlled");				
			}
			else if(PrinterConfig is WindowsPrinterConfig)
			{
				writer.WriteAttributeString("type","WindowsPrinter");				
				(PrinterConfig as WindowsPrinterConfig).ToXml(writer);
			}
			else if(PrinterConfig is SerialPrinterConfig)
			{
				writer.WriteAttributeString("type","SerialPrinter");				
				(PrinterConfig as SerialPrinterConfig).ToXml(writer);
			}
			else if(PrinterConfig is FilePrinterConfig)
			{
				writer.WriteAttributeString("type","FilePrinter");				
				(PrinterConfig as FilePrinterConfig).ToXml(writer);
			}
			else
			{
				// Reached when PrinterConfig is null or of a type not listed; the element is still
				// written so the reader finds it, but leaves the printer settings unchanged.
				writer.WriteAttributeString("type","null");
			}	
			
			writer.WriteEndElement();
			
		}

		/// <summary>
		/// Parse the XML node and store it in the member data
		/// </summary>
		/// <param name="node">Given node</param>
		protected override void FromXmlInternal(XmlNode node)
		{
			//
			// Read connection settings
			//
			XmlNode vtsNode = FindNode(node, "vts");
			// Every section and element is optional; anything absent keeps the field default set
			// at declaration.
			if (vtsNode != null)
			{
				XmlNode hostNode = FindNode(vtsNode, "host");
				if (hostNode != null)
				{
					this.TerminalServerAddress = hostNode.InnerText;
				}

				XmlNode portNode = FindNode(vtsNode, "port");
				if (portNode != null)
				{
					// int.Parse throws on an empty or non-numeric port, which aborts loading of
					// the whole file from the constructor.
					this.TerminalServerPort = int.Parse(portNode.InnerText);
				}
			}
			
			//
			// Read dialog/display settings
			//
			XmlNode dialogsNode = FindNode(node, "dialogs");
			if (dialogsNode != null)
			{
				XmlNode scalingNode = FindNode(dialogsNode, "scaling");
				if (scalingNode != null)
				{
					this.DialogScalingFactor = double.Parse(scalingNode.InnerText, System.Globalization.CultureInfo.InvariantCulture);
				}

				XmlNode xPosNode = FindNode(dialogsNode, "x-pos");
				if (xPosNode != null)
				{
					// The enum name written by ToXmlInternal is parsed back here; an unknown name
					// throws rather than falling back to Center.
					this.DialogDefaultXPos = (HorizontalLocation)Core.DeviceIndependent.Enum.Parse(typeof(HorizontalLocation), xPosNode.InnerText);
				}

				XmlNode yPosNode = FindNode(dialogsNode, "y-pos");
				if (yPosNode != null)
				{
					this.DialogDefaultYPos = (VerticalLocation)Core.DeviceIndependent.Enum.Parse(typeof(VerticalLocation), yPosNode.InnerText);
				}

				XmlNode touchscreenNode = FindNode(dialogsNode, "touchscreen");
				if (touchscreenNode != null)
				{
					this.DialogUseTouchscreen = bool.Parse(touchscreenNode.InnerText);
				}
				XmlNode forceFocusNode = FindNode(dialogsNode, "forcefocus");
				if (forceFocusNode != null)
				{
					this.DialogForceFocus = bool.Parse(forceFocusNode.InnerText);
				}
				
			}
			
			// AutoConfig setting - PrinterPOSControlled - boolean
			// AutoConfig setting - PrinterConfig - serialport object
			XmlNode defaultPrinterNode = FindNode(node, "default-printer");
			if (defaultPrinterNode != null)
			{
				XmlAttribute attr = defaultPrinterNode.Attributes["type"];
				if(attr != null)
				{
					// Matching is case-insensitive and ignores surrounding spaces, so
					// "SerialPrinter" and " serialprinter" select the same branch.
					string typeValue = attr.Value.ToLower().Trim();
					
					if(typeValue == "POSControlled".ToLower())
					{
						// PrinterConfig is left as it was, so a previously loaded printer is kept
						// but ignored while this flag is set.
						this.PrinterPOSControlled = true;
													
					}else if (typeValue == "WindowsPrinter".ToLower())
					{
						// Each printer type reads its own settings from the same default-printer
						// element that carries the type attribute.
						this.PrinterPOSControlled = false;						
						this.PrinterConfig = new WindowsPrinterConfig(defaultPrinterNode);
					}
					else if (typeValue == "SerialPrinter".ToLower() )
					{
						this.PrinterPOSControlled = false;						
						this.PrinterConfig = new SerialPrinterConfig(defaultPrinterNode);
					}
					else if(typeValue == "FilePrinter".ToLower())
					{
						this.PrinterPOSControlled = false;						
						this.PrinterConfig = new FilePrinterConfig(defaultPrinterNode);
					}
				}
			}
		}

		#endregion
	}
}
