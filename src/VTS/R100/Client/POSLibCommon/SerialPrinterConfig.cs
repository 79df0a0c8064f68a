/*
 * Holds a serial printer's port settings and its cut and status command strings, and moves them to
 * and from XML. The defaults are COM1 at 9600 baud, 8 data bits, no parity, one stop bit and no
 * hardware flow control. ToXml writes child elements, and FromXml reads the same names back
 * through ConfigFileBase.FindNode. Both use the static Get pairs to turn the data bits, parity and
 * stop bits into text and back. Unrecognised text or enum values fall back to the defaults instead
 * of failing.
 */
using System;
using System.Xml;
using Galsabex.Payments.Core.DeviceIndependent;
using Galsabex.Payments.Core.Serial;

using Galsabex.Payments.VTS.R100.Common.Config;


namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
	public class SerialPrinterConfig: PrinterConfig
	{
		private string comPort_ = "COM1";
		private int comBaudRate_ = 9600;
		private ByteSize comByteSize_ = ByteSize.EightBit;
		private Parity comParity_ = Parity.No;
		private StopBits comStopBits_ = StopBits.One;
		private bool hardwareFlowControl_ = false;
		private string model_ = "Custom";
		/// <summary>
		/// Default cut command text; FromXml replaces it with null when no pc element exists.
		/// </summary>
		private string cutCommand_ = "0A0A0A0A0A1B6D";
		private string statusCommand_ = null;
		/// <summary>
		/// The masks and values travel as a pair: FromXml keeps them only when both are present and
		/// non-empty.
		/// </summary>
		private string statusCommandResponseMasks_ = null;
		private string statusCommandResponseValues_ = null;

		public SerialPrinterConfig()
		{
		}

		public SerialPrinterConfig(XmlNode configNode)
		{
			this.FromXml(configNode);
		}


		public string ComPort
		{
			get
			{
				return this.comPort_;
			}
			set
			{
				this.comPort_ = value;
			}
		}

		public int BaudRate
		{
			get
			{
				return this.comBaudRate_;
			}
			set
			{
				this.comBaudRate_ = value;
			}
		}

		public ByteSize ByteSize
		{
			get
			{
				return this.comByteSize_;
			}
			set
			{
				this.comByteSize_ = value;
			}
		}

		public Parity Parity
		{
			get
			{
				return this.comParity_;
			}
			set
			{
				this.comParity_ = value;
			}
		}

		public StopBits StopBits
		{
			get
			{
				return this.comStopBits_;
			}
			set
			{
				this.comStopBits_ = value;
			}
		}

		public bool HardwareFlowControl
		{
			get
			{
				return hardwareFlowControl_;
			}
			set
			{
				this.hardwareFlowControl_ = value;
			}
		}

		public string Model
		{
			get { return this.model_; }
			set { this.model_ = value; }
		}

		public string CutCommand
		{
			get { return this.cutCommand_; } 
			set { this.cutCommand_ = value; }
		}

		public string StatusCommand
		{
			get
			{
				return this.statusCommand_;
			}
			set
			{
				this.statusCommand_ = value;
			}
		}

		public string StatusCommandResponseMasks
		{
			get
			{
				return this.statusCommandResponseMasks_;
			}
			set
			{
				this.statusCommandResponseMasks_ = value;
			}
		}

		public string StatusCommandResponseValues
		{
			get
			{
				return this.statusCommandResponseValues_;
			}
			set
			{
				this.statusCommandResponseValues_ = value;
			}
		}

		/// <summary>
		/// Converts the enum to config text; any value not listed here is written as 8.
		/// </summary>
		public static string GetByteSize(ByteSize byteSize)
		{
			switch (byteSize)
			{
				case ByteSize.FiveBit:
					return "5";
				case ByteSize.SixBit:
					return "6";
				case ByteSize.SevenBit:
					return "7";
				case ByteSize.EightBit:
					return "8";
				default:
					return "8";
			}
		}

		public static ByteSize GetByteSize(string byteSize)
		{
			// Input is trimmed and lowercased, so " 7 " maps to SevenBit, and unrecognised text
			// such as "9" gives EightBit.
			byteSize = byteSize.Trim().ToLower();
			if (byteSize == null) 
				return ByteSize.EightBit;
			switch (byteSize)
			{
				case "5":
					return ByteSize.FiveBit;
				case "6":
					return ByteSize.SixBit;
				case "7":
					return ByteSize.SevenBit;
				case "8":
					return ByteSize.EightBit;
			}
			return ByteSize.EightBit;
		}
	
		public static string GetParity(Parity parity)
        {
			switch (parity)
			{
				case Parity.No:
					return "No";
				case Parity.Even:
					return "Even";
				case Parity.Odd:
					return "Odd";
				case Parity.Mark:
					return "Mark";
				case Parity.Space:
					return "Space";
				default:
					return "No";
			}
		}

		public static Parity GetParity(string parity)
		{
			// Matching ignores case and surrounding spaces, so " EVEN " gives Even; unrecognised
			// text gives No.
			parity = parity.Trim().ToLower();
			if (parity == null) 
				return Parity.No;
			switch (parity)
			{
				case "no":
					return Parity.No;
				case "even":
					return Parity.Even;
				case "odd":
					return Parity.Odd;
				case "mark":
					return Parity.Mark;
				case "space":
					return Parity.Space;
			}
			return Parity.No;
		}

		/// <summary>
		/// Writes "1.5" for OnePointFive, the same form that GetStopBits(string) reads back.
		/// </summary>
		public static string GetStopBits(StopBits stopBits)
		{
			switch (stopBits)
			{
				case StopBits.One:
					return "1";
				case StopBits.OnePointFive:
					return "1.5";
				case StopBits.Two:
					return "2";
				default:
					return "1";
			}
		}

		/// <summary>
		/// Unrecognised text such as "3" falls back to One.
		/// </summary>
		public static StopBits GetStopBits(string stopBits)
		{
			stopBits = stopBits.Trim().ToLower();
			if (stopBits == null) 
				return StopBits.One;
			switch (stopBits)
			{
				case "1":
					return StopBits.One;
				case "1.5":
					return StopBits.OnePointFive;
				case "2":
					return StopBits.Two;
			}
			return StopBits.One;
		}

		#region Config Load/Save
		/////////////////////////////////////////////////////////////////////
		public void ToXml(XmlWriter writer)
		{
			// Writes elements into whatever element the caller has open; the boolean is written as
			// True or False, which bool.TryParse reads back.
			writer.WriteElementString("port", this.comPort_);
			writer.WriteElementString("baud", Convert.ToString(this.comBaudRate_));
			writer.WriteElementString("databits", GetByteSize(this.comByteSize_));
			writer.WriteElementString("parity", GetParity(this.comParity_));
			writer.WriteElementString("stopbit", GetStopBits(this.comStopBits_));
			writer.WriteElementString("hardwareflowcontrol", this.hardwareFlowControl_.ToString());
			// A null or empty model is written as Custom.
			writer.WriteElementString("model", string.IsNullOrEmpty(this.model_) ? "Custom" : this.model_);

			// Null command strings are left out entirely, and FromXml turns a missing element back
			// into null.
			if (this.cutCommand_ != null)
			{
				writer.WriteElementString("pc", this.cutCommand_);
			}
			if (this.statusCommand_ != null)
			{
				writer.WriteElementString("psc", this.statusCommand_);
			}
			if (this.statusCommandResponseMasks_ != null)
			{
				writer.WriteElementString("pscm", this.statusCommandResponseMasks_);
			}
			if (this.statusCommandResponseValues_ != null)
			{
				writer.WriteElementString("pscv", this.statusCommandResponseValues_);
			}
		}

		public void FromXml(XmlNode node)
		{
			// Missing port, baud, databits, parity or stopbit elements keep the current values,
			// while the later elements reset to defaults or null when absent.
			XmlNode tmp = ConfigFileBase.FindNode(node, "port");
			if (tmp != null)
			{
				this.comPort_ = tmp.InnerText;
			}

			tmp = ConfigFileBase.FindNode(node, "baud");
			if (tmp != null)
			{
				// int.Parse throws on non-numeric baud text, and any fields read before it stay
				// updated.
				this.comBaudRate_ = int.Parse(tmp.InnerText);
			}

			tmp = ConfigFileBase.FindNode(node, "databits");
			if (tmp != null)
			{
				this.comByteSize_ = GetByteSize(tmp.InnerText);
			}

			tmp = ConfigFileBase.FindNode(node, "parity");
			if (tmp != null)
			{
				this.comParity_ = GetParity(tmp.InnerText);
			}

			tmp = ConfigFileBase.FindNode(node, "stopbit");
			if (tmp != null)
			{
				this.comStopBits_ = GetStopBits(tmp.InnerText);
			}

			tmp = ConfigFileBase.FindNode(node, "hardwareflowcontrol");
			if (tmp != null)
			{
				bool tmpBool = false;
				// Any text other than true or false, in any case, counts as false, as does a
				// missing element.
				this.hardwareFlowControl_ = (bool.TryParse(tmp.InnerText, out tmpBool) ? tmpBool : false);
			}
			else
			{
				this.hardwareFlowControl_ = false;
			}

			tmp = ConfigFileBase.FindNode(node, "model");
			if (tmp != null)
			{
				this.model_ = tmp.InnerText;
			}
			else
			{
				this.model_ = "Custom";
			}

			tmp = ConfigFileBase.FindNode(node, "pc");
			if (tmp != null)
			{
				this.cutCommand_ = tmp.InnerText;
			}
			else
			{
				this.cutCommand_ = null;
			}

			tmp = ConfigFileBase.FindNode(node, "psc");
			if (tmp != null)
			{
				this.statusCommand_ = tmp.InnerText;
			}
			else
			{
				this.statusCommand_ = null;
			}

			// Example: pscm "FF" with pscv "01" keeps both; pscm "FF" with a missing or empty pscv
			// clears both, and so does an empty pscm.
			tmp = ConfigFileBase.FindNode(node, "pscm");
			if (tmp != null)
			{
				string tmpStr = tmp.InnerText;
				if (!string.IsNullOrEmpty(tmpStr))
				{
					this.statusCommandResponseMasks_ = tmpStr;

					tmp = ConfigFileBase.FindNode(node, "pscv");
					if (tmp != null)
					{
						tmpStr = tmp.InnerText;
						if (!string.IsNullOrEmpty(tmpStr))
						{
							this.statusCommandResponseValues_ = tmpStr;
						}
						else
						{
							this.statusCommandResponseMasks_ = null;
							this.statusCommandResponseValues_ = null;
						}
					}
					else
					{
						this.statusCommandResponseMasks_ = null;
						this.statusCommandResponseValues_ = null;
					}
				}
				else
				{
					this.statusCommandResponseMasks_ = null;
					this.statusCommandResponseValues_ = null;
				}
			}
			else
			{
				this.statusCommandResponseMasks_ = null;
				this.statusCommandResponseValues_ = null;
			}
			
		}
		#endregion
	}
}
