/*
 * Drives a printer on a serial port, taking line settings, a cut command and an optional status
 * query from a SerialPrinterConfig or from child elements of an XML node. Acquire must succeed
 * before Print or CutPaper do anything; both check serialPort_ and isConnected_, and Release,
 * Dispose and failures while printing or cutting reset both, so later calls need another Acquire.
 * Print checks readiness with the status query before and after sending the text as ASCII, and the
 * query is skipped unless all three of its settings are present.
 */
using System;
using System.Xml;
using System.Text;

using Galsabex.Payments.VTS.R100.Common.Logging;

using Galsabex.Payments.Core;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.Core.Serial;
using Galsabex.Payments.Core.DeviceIndependent;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon
{
	public class SerialPrinter : IPrinter, IDisposable
	{
		private static readonly SimpleLogger logger_ = new SimpleLogger("SerialPrinter");

		private SerialPort serialPort_ = null;
		private bool isConnected_ = false;

		private int baudRate_;
		private ByteSize dataBits_;
		private Parity parity_;
		private StopBits stop_;
		private string port_;
		private bool hardwareFlowControl_;
		private string cutText_;
		private string statusCommand_;
		private string statusCommandResponseMasks_;
		private string statusCommandResponseValues_;

		public SerialPrinter(SerialPrinterConfig config)
		{
			if(config == null)
			{
				// This path copies values without the per-setting checks the XML path applies;
				// only the status query settings are validated.
				throw new ArgumentException("Serial printer configuration parameters were not supplied.", "config");
			}

			port_ = config.ComPort;
			baudRate_ = config.BaudRate;
			parity_ = config.Parity;
			stop_ = config.StopBits;
			dataBits_ = config.ByteSize;

			hardwareFlowControl_=config.HardwareFlowControl;
			cutText_ = config.CutCommand;
			statusCommand_ = config.StatusCommand;
			statusCommandResponseMasks_ = config.StatusCommandResponseMasks;
			statusCommandResponseValues_ = config.StatusCommandResponseValues;

			ValidatePrinterStatusCommandParameters();
		}

		public SerialPrinter(XmlNode rootNode) 
		{
			if (rootNode != null)
			{
				// A parse failure is logged here in general terms and rethrown unchanged, so the
				// caller sees the specific exception from the failing Parse method and later
				// settings are not read.
				try
				{
					ParseBaudRate(rootNode);
					ParseDataBits(rootNode);
					ParseParity(rootNode);
					ParseStopBits(rootNode);
					ParseCutCmd(rootNode);
					ParsePort(rootNode);
					ParseHardwareFlowControl(rootNode);
					ParseStatusCmd(rootNode);
					ParseStatusResponseMasks(rootNode);
					ParseStatusResponseValues(rootNode);
					ValidatePrinterStatusCommandParameters();
				}
				catch
				{
					logger_.LogError("Error reading serial printer configuration.");
					throw;
				}
			}
			else
			{
				throw new ArgumentNullException("rootNode");
			}
		}

		private bool IsPrinterReady()
		{
			bool printerIsReady = false;

			// With no status query configured the printer counts as ready, so Print then depends
			// only on the write succeeding.
			if (PrinterStatusCommandDisabled)
			{
				printerIsReady = true;
			}
			else
			{
				if(isConnected_)
				{
					try
					{
						ByteArray statusCommand = ByteArray.Parse(statusCommand_);
						ByteArray responseMasks = ByteArray.Parse(statusCommandResponseMasks_);
						ByteArray responseValues = ByteArray.Parse(statusCommandResponseValues_);

						// This reduces to hardwareFlowControl_ || DSR: without hardware flow
						// control a low DSR line is treated as the printer being offline.
						if (hardwareFlowControl_ || (!hardwareFlowControl_ && serialPort_.DSR))
						{
							int bytesToSend = statusCommand.Count;
							int bytesSent = serialPort_.Write(statusCommand);

							if (bytesSent == bytesToSend)
							{
								// The reply must be exactly as long as the mask sequence; a short
								// or missing reply within ReadTimeout leaves the result false.
								ByteArray responseFromPrinter = serialPort_.Read(responseMasks.Count);

								if (responseFromPrinter != null && responseFromPrinter.Count == responseMasks.Count)
								{
									int byteIndex;
									printerIsReady = true;

									for (byteIndex = 0; byteIndex < responseFromPrinter.Count; byteIndex++)
									{
										byte responseByte = responseFromPrinter.Bytes[byteIndex];
										byte responseMask = responseMasks.Bytes[byteIndex];
										byte expectedResponseValue = responseValues.Bytes[byteIndex];

										// Each reply byte is masked and compared with its expected
										// value, and every byte must match; for example a reply of
										// 0x12 with mask 0x0F gives 0x02, which passes only if the
										// expected value is 0x02.
										printerIsReady = printerIsReady && ((responseByte & responseMask) == expectedResponseValue);
									}
								}
								else
								{
									logger_.LogError("Cannot determine printer device status - status command response not received.");
								}
							}
							else
							{
								logger_.LogError("Cannot determine printer device status - status command cannot be sent.");
							}
						}
						else
						{
							logger_.LogError("Printer device is offline - DSR is LOW.");
						}
					}
					catch(Exception e)
					{
						// Errors parsing the stored strings and port errors both end here,
						// reporting not ready without releasing the port.
						printerIsReady = false;
						logger_.LogError("Cannot determine printer device status - {0}", LogMsg.Create(e));
					}
				}
				else
				{
					logger_.LogError("Cannot determine printer device status - serial port not connected.");
				}
			}

			return printerIsReady;
		}

		#region Printer Configuration Parsing Methods
		private void ParseBaudRate(XmlNode node)
		{
			// The 9600 value never survives a failure: a missing baud element throws
			// ApplicationException, and text that is not a positive integer throws
			// ArgumentException.
			baudRate_ = 9600; // Default

			if(node["baud"] != null)
			{
				try
				{
					baudRate_ = int.Parse(node["baud"].InnerText);

					if(baudRate_ <= 0)
					{
						string error = string.Format("Serial printer setting '{0}' is not valid", "baud"); 
						logger_.LogError(error);
						throw new ArgumentException(error);
					}
				}
				catch
				{
					string error = string.Format("Serial printer setting '{0}' is not valid", "baud"); 
					logger_.LogError(error);
					throw new ArgumentException(error);
				}
			}
			else
			{
				string error = string.Format("Serial printer setting '{0}' is missing", "baud"); 
				logger_.LogWarning(error);
				throw new ApplicationException(error);
			}
		}

		private void ParseDataBits(XmlNode node)
		{
			dataBits_ = ByteSize.EightBit;

			if(node["databits"] != null)
			{
				try
				{
					// The text is first matched case-sensitively against ByteSize member names
					// and, failing that, read as a bit count from 5 to 8, so "7" gives SevenBit;
					// anything else, including an absent element, throws ArgumentException.
					dataBits_ = (ByteSize) Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof (ByteSize), node["databits"].InnerText);
				}
				catch
				{
					try
					{
						switch(int.Parse(node["databits"].InnerText))
						{
							case 5:
								dataBits_ = ByteSize.FiveBit;
								break;
							case 6:
								dataBits_ = ByteSize.SixBit;
								break;
							case 7:
								dataBits_ = ByteSize.SevenBit;
								break;
							case 8:
								dataBits_ = ByteSize.EightBit;
								break;
							default:
								throw new ArgumentException(string.Format("Serial printer setting '{0}' is invalid", "databits"));
						}
					}
					catch
					{
						throw new ArgumentException(string.Format("Serial printer setting '{0}' is invalid", "databits"));
					}
				}
			}
			else
			{
				throw new ArgumentException(string.Format("Serial printer setting '{0}' is missing using default of {1}", "databits", dataBits_));
			}
		}
	
		private void ParseParity(XmlNode node)
		{
			parity_ = Parity.No;

			if(node["parity"] != null)
			{
				try
				{
					parity_ = (Parity) Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof (Parity), node["parity"].InnerText);
				}
				catch
				{
					// Single-letter codes are accepted in either case as a fallback to member
					// names, so "E" gives Even.
					switch(node["parity"].InnerText.ToLower())
					{
						case "n":
							parity_ = Parity.No;
							break;
						case "o":
							parity_ = Parity.Odd;
							break;
						case "e":
							parity_ = Parity.Even;
							break;
						case "m":
							parity_ = Parity.Mark;
							break;
						case "s":
							parity_ = Parity.Space;
							break;
						default:
							throw new ArgumentException(string.Format("Serial printer setting '{0}' is invalid", "parity"));
					}
				}
			}
			else
			{
				throw new ArgumentException(string.Format("Serial printer setting '{0}' is missing using default of {1}", "parity", parity_));
			}
		}

		private void ParseStopBits(XmlNode node)
		{
			stop_ = StopBits.One; 

			if(node["stopbit"] != null)
			{
				try
				{
					stop_ = (StopBits) Galsabex.Payments.Core.DeviceIndependent.Enum.Parse(typeof (StopBits), node["stopbit"].InnerText);	
				}
				catch
				{
					// The fallback matches only the exact strings "1", "1.5" and "2", so "2.0" or
					// " 2" with a space is rejected.
					switch(node["stopbit"].InnerText)
					{
						case "1":
							stop_ = StopBits.One;
							break;
						case "1.5":
							stop_ = StopBits.OnePointFive;
							break;
						case "2":
							stop_ = StopBits.Two;
							break;
						default:
							throw new ArgumentException(string.Format("Serial printer setting '{0}' is invalid", "stopbit"));
					}
				}
			}
			else
			{
				throw new ArgumentException(string.Format("Serial printer setting '{0}' is missing using default of {1}", "stopbit", stop_));
			}
		}

		private void ParseHardwareFlowControl(System.Xml.XmlNode node)
		{
			if (node["hardwareflowcontrol"] != null)
			{
                        bool hfc;
// The element is optional; bool.TryParse accepts "true" or "false" in any case, and any other text
// quietly means no hardware flow control.
hardwareFlowControl_ = (bool.TryParse(node["hardwareflowcontrol"].InnerText, out hfc)) ? hfc : false;
			}
			else
			{
				hardwareFlowControl_ = false;
			}
		}

		private void ParseCutCmd(XmlNode node)
		{
			if(node["pc"] != null)
			{
				cutText_ = node["pc"].InnerText;
			}
			else
			{
				throw new ArgumentException(string.Format("Serial printer setting '{0}' (printer cut command) is missing", "pc"));
			}
		}

		private void ParsePort(XmlNode node)
		{
			if(node["port"] != null)
			{
				port_ = node["port"].InnerText.Trim();

				if(port_.Length == 0)
				{
					throw new ArgumentException(string.Format("Serial printer setting '{0}' is invalid", "port"));
				}
			}
			else
			{
				throw new ArgumentException(string.Format("Serial printer setting '{0}' is missing", "port"));
			}
		}

		private void ParseStatusCmd(XmlNode node)
		{
			if(node["psc"] != null)
			{
				// The three status query elements are optional and stay unset when absent, which
				// ValidatePrinterStatusCommandParameters treats as turning the query off.
				statusCommand_ = node["psc"].InnerText;
			}
		}

		private void ParseStatusResponseMasks(XmlNode node)
		{
			if(node["pscm"] != null)
			{
				statusCommandResponseMasks_ = node["pscm"].InnerText;
			}
		}

		private void ParseStatusResponseValues(XmlNode node)
		{
			if(node["pscv"] != null)
			{
				statusCommandResponseValues_ = node["pscv"].InnerText;
			}
		}

		private void ValidatePrinterStatusCommandParameters()
		{
			// If any one of the three strings is null or empty all three are cleared, so the query
			// is either fully configured or fully off.
			if (PrinterStatusCommandDisabled)
			{
				logger_.LogWarning("One or more printer status command parameters are missing - disabling printer status command.");
				statusCommand_ = null;
				statusCommandResponseMasks_ = null;
				statusCommandResponseValues_ = null;
			}
			else
			{
				// Masks and values are compared as text, so this keeps their string lengths equal;
				// IsPrinterReady indexes both by reply position.
				if (statusCommandResponseMasks_.Length != statusCommandResponseValues_.Length)
				{
					throw new ArgumentException("Status command response values must match status command response masks");
				}
			}
		}

		private bool PrinterStatusCommandDisabled
		{
			get
			{
				return string.IsNullOrEmpty(statusCommand_) ||
					string.IsNullOrEmpty(statusCommandResponseMasks_) ||
					string.IsNullOrEmpty(statusCommandResponseValues_);
			}
		}
		#endregion Printer Configuration Parsing Methods

		public bool Acquire()
		{
			try
			{
				if(!isConnected_)
				{
					// A new port is opened only when not already connected, so a repeated Acquire
					// returns true without touching the open port.
					serialPort_ = new SerialPort(port_, baudRate_, dataBits_, parity_, stop_);
					if(serialPort_.Connected)
					{
						// The short read timeout bounds how long the flushing read below can wait.
						serialPort_.ReadTimeout = TimeSpan.FromMilliseconds(20);
						// We might not have a DSR line so don't wait for it on 
						// write and don't fail if can't write.
						serialPort_.WriteTimeout = TimeSpan.Zero; 
						// Set the DTR when we connect
						if(!hardwareFlowControl_)
						{
							// If we are using hardware flow control, do not touch the DTR - set to ON if we get here
							serialPort_.DTR = true;
						}

						isConnected_ = true;

						// Flush the input buffer
						serialPort_.Read(1000);
					}
					else
					{
						Release();
					}
				}				
			}
			catch(Exception e)
			{
				logger_.LogError("Failed to acquire printer device - {0}", LogMsg.Create(e));
				Release();
			}

			return isConnected_;
		}

		public void Release()
		{
			if(serialPort_ != null)
			{
				serialPort_.Dispose();
				serialPort_ = null;
				isConnected_ = false;
			}
		}

		public bool Print(string text)
		{
			bool success = false;

			try
			{
				if(serialPort_ != null && isConnected_)
				{
					serialPort_.ReadTimeout = TimeSpan.FromSeconds(10); // This is a reasonable wait to accomodate one-time printer warmup

					if (IsPrinterReady())
					{
						// The per-print read timeout grows with the line count, 5 s plus 0.25 s
						// per line, so text that splits into 20 lines gets 10 s.
						int numlines = text.Split('\n').Length;
						serialPort_.ReadTimeout = TimeSpan.FromSeconds(5 + numlines * 0.25); // This is a more reasonable wait for each write 
						// Encoding.ASCII replaces characters outside ASCII with '?' before
						// sending.
						ByteArray printData = new ByteArray(Encoding.ASCII.GetBytes(text));
						int bytesToSend = printData.Count;
						int bytesSent = serialPort_.Write(printData);

						if(bytesSent == bytesToSend)
						{
							// Success also needs the printer to report ready after the data is
							// written, not just every byte being sent.
							success = IsPrinterReady();
						}
						else
						{
							logger_.LogError("Could not send print data to printer device.");
						}
					}
				}
			}
			catch 
			{
				// Any exception drops the connection, so Acquire must be called again before the
				// next print.
				Release();
				success = false;
			}

			return success;
		}

		public void CutPaper()
		{
			if(serialPort_ != null && isConnected_)
			{
				try
				{
					// The count of bytes written is not checked; only an exception from parsing or
					// writing is logged and releases the port.
					serialPort_.Write(ByteArray.Parse(cutText_));
				}
				catch(Exception e)
				{
					logger_.LogError("Could not cut the paper on printer device - {0}", LogMsg.Create(e));
					Release();
				}
			}
		}

		public void Dispose()
		{
			// Does the same as Release, so disposing an already released printer does nothing.
			if(serialPort_ != null)
			{
				serialPort_.Dispose();
				serialPort_ = null;
				isConnected_ = false;
			}
		}
	}
}
