using System;
using System.Xml;
using Galsabex.Payments.VTS.R100.Common.Config;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32
{
	/// <summary>
	/// Settings for receipts printed through the Windows print system: the printer name (null for
	/// the default printer), the top and left margins in millimetres, the line height in hundredths
	/// of an inch (0 for the font's own) and the print timeout in seconds.
	/// </summary>
	public class WindowsPrinterConfig : PrinterConfig
	{
		public WindowsPrinterConfig()
		{
		}

		public WindowsPrinterConfig(XmlNode configNode)
		{
			FromXml(configNode);
		}

		public string PrinterName
		{
			get { return this.printerName_; }
			set { this.printerName_ = value; }
		}

		public float MarginTop
		{
			get { return this.marginTop_; }
			set { this.marginTop_ = value; }
		}

		public float MarginLeft
		{
			get { return this.marginLeft_; }
			set { this.marginLeft_ = value; }
		}

		public float LineHeight
		{
			get { return this.lineHeight_; }
			set { this.lineHeight_ = value; }
		}

		public int PrintTimeout
		{
			get { return this.printTimeout_; }
			set { this.printTimeout_ = value; }
		}

		/// <summary>
		/// The printer name is written only when one is set, so a missing element reads back as
		/// the default printer.
		/// </summary>
		public void ToXml(XmlWriter writer)
		{
			if (this.printerName_ != null)
			{
				writer.WriteElementString("printername", this.printerName_);
			}
			writer.WriteElementString("margintop", Convert.ToString(this.marginTop_, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("marginleft", Convert.ToString(this.marginLeft_, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("lineheight", Convert.ToString(this.lineHeight_, System.Globalization.CultureInfo.InvariantCulture));
			writer.WriteElementString("printtimeout", Convert.ToString(this.printTimeout_));
		}

		/// <summary>
		/// Settings whose element is missing keep their current value; a value that does not parse
		/// throws.
		/// </summary>
		public void FromXml(XmlNode node)
		{
			XmlNode tmp = ConfigFileBase.FindNode(node, "printername");
			if (tmp != null)
			{
				this.printerName_ = tmp.InnerText.Trim().Length == 0 ? null : tmp.InnerText;
			}
			tmp = ConfigFileBase.FindNode(node, "margintop");
			if (tmp != null)
			{
				this.marginTop_ = float.Parse(tmp.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			}
			tmp = ConfigFileBase.FindNode(node, "marginleft");
			if (tmp != null)
			{
				this.marginLeft_ = float.Parse(tmp.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			}
			tmp = ConfigFileBase.FindNode(node, "lineheight");
			if (tmp != null)
			{
				this.lineHeight_ = float.Parse(tmp.InnerText, System.Globalization.CultureInfo.InvariantCulture);
			}
			tmp = ConfigFileBase.FindNode(node, "printtimeout");
			if (tmp != null)
			{
				this.printTimeout_ = int.Parse(tmp.InnerText);
			}
		}

		#region private members

		private string printerName_ = null;
		private float marginTop_ = 25.0F;
		private float marginLeft_ = 25.0F;
		private float lineHeight_ = 0.0F;
		private int printTimeout_ = 20;

		#endregion
	}
}
