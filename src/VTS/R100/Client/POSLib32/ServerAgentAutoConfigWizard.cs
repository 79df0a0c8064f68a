/*
 * Runs a configuration wizard that fills a ServerAgentConfig through a series of forms: dialog
 * settings, the terminal server address with a live TCP connection test, then printer choice,
 * printer parameters and an optional test print. Execute drives a ConfigurationStep state machine
 * in which each case shows a form, copies its values into the shared config object and picks the
 * next step from the user's answer. NextStep skips any section whose ConfigurationDefaults flag is
 * set. All forms go through the static DialogManager, which Execute initialises first and
 * finalises in a finally block.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using Galsabex.Payments.Core.Net.TCP;
using Galsabex.Payments.VTS.R100.Client.POSLib32.AutoConfig.Forms;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Galsabex.Payments.Core.DeviceIndependent;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32
{
	internal abstract class ServerAgentAutoConfigWizard
	{
		#region Helper Functions
		/// <summary>
		/// Resolves the host through Environment.GetIPV4Address and pairs the result with the port.
		/// ConnectionCheck calls this inside its try, so resolution errors are reported the same
		/// way as connection errors.
		/// </summary>
		public static IPEndPoint GetIPEndPoint(string host, int port)
		{
			IPAddress ipAddress = Galsabex.Payments.Core.DeviceIndependent.Environment.GetIPV4Address(host);
			IPEndPoint ipEndpoint = new IPEndPoint(ipAddress, port);
			return ipEndpoint;
		}
		#endregion

		#region Wizard Public Interface

		/// <summary>
		/// Returns the configured object on CompletedOk, and null on Failure or on an unmatched
		/// step. When every default is requested, it returns a new ServerAgentConfig without
		/// showing any form.
		/// </summary>
		public static ServerAgentConfig Execute(ServerAgentConfig currentConfig, ConfigurationDefaults defaults)
		{
			ServerAgentConfig returnValue = null;

			if (defaults == ConfigurationDefaults.All)
			{
				returnValue = new ServerAgentConfig();
			}

			else
			{
				// A null current config is replaced by a new ServerAgentConfig, so the forms
				// always have an object to read from and write to.
				if (currentConfig == null)
				{
					currentConfig = new ServerAgentConfig();
				}

				// The later re-initialisation passes touchscreen use and force-focus in these two
				// positions. So the wizard opens with touchscreen off, focus forced and dialogs
				// centred until the user's own dialog settings are applied.
				DialogManager.Initialise(
					currentConfig.DialogScalingFactor,
					false,
					true,
					Forms.Management.HorizontalLocation.Center,
					Forms.Management.VerticalLocation.Center);

				DialogManager.Enabled = true;

				try
				{
					TerminalServerCheckError terminalServerCheckError = new TerminalServerCheckError();
					DialogResult formResult;
					// Starts at the dialog form only when the Dialog flag is clear; otherwise
					// NextStep picks the first required later section. For example, with defaults
					// of Dialog and Printer, the wizard starts at TerminalServerForm and, after a
					// good connection check, ends at CompletedOk.
					ConfigurationStep nextConfigurationStep = (DialogConfigRequired(defaults)) ?
						ConfigurationStep.DialogParameters : NextStep(ConfigurationStep.DialogParameters, defaults);

					bool continueProcessing = true;
					while (continueProcessing)
					{
						switch (nextConfigurationStep)
						{

							case ConfigurationStep.DialogParameters:
								bool next = false;

								// The dialog form repeats while the step stays DialogParameters:
								// Retry keeps it there, OK advances, and any other result sets
								// Failure.
								while (nextConfigurationStep == ConfigurationStep.DialogParameters)
								{
									DialogParameters dialogParameters = new DialogParameters(currentConfig);
									formResult = ExecuteForm(dialogParameters);
									// Retry applies the entered settings without leaving the step,
									// so the form reopens under the new scaling and position.
									if (formResult == DialogResult.Retry)
									{
										next = true;
									}
									else if (formResult == DialogResult.OK)
									{
										next = true;
										nextConfigurationStep = NextStep(ConfigurationStep.DialogParameters, defaults);
									}
									else
									{
										nextConfigurationStep = ConfigurationStep.Failure;
									}
									if (next)
									{
										dialogParameters.SetValues(currentConfig);
										DialogManager.Finalise();
										// DialogManager is rebuilt with the entered values. While
										// the dialog form is still shown, touchscreen stays off
										// and focus is forced; once the wizard moves on, both
										// follow the config.
										DialogManager.Initialise(currentConfig.DialogScalingFactor,
											nextConfigurationStep != (ConfigurationStep.DialogParameters) && currentConfig.DialogUseTouchscreen,
											nextConfigurationStep == (ConfigurationStep.DialogParameters) || currentConfig.DialogForceFocus, //Calculated
											currentConfig.DialogDefaultXPos,
											currentConfig.DialogDefaultYPos);
									}
								}

								break;

							case ConfigurationStep.TerminalServerForm:
								// Reached from the dialog step when the TerminalServer flag is
								// clear, and again after every failed connection check, so the
								// user can correct the address or cancel.
								TerminalServerForm terminalServerForm = new TerminalServerForm(currentConfig);
								formResult = ExecuteForm(terminalServerForm);
								if (formResult == DialogResult.OK)
								{
									terminalServerForm.SetValues(currentConfig);
									nextConfigurationStep = ConfigurationStep.TerminalServerCheck;
								}
								else
								{
									nextConfigurationStep = ConfigurationStep.Failure;
								}
								break;


							case ConfigurationStep.TerminalServerCheck:
								// The progress form is shown modelessly and hidden once the
								// blocking connection check returns.
								TerminalServerCheck terminalServerCheck = new TerminalServerCheck();
								ConfigAndShowForm(terminalServerCheck);
								Exception connectionCheckException = ConnectionCheck(currentConfig.TerminalServerAddress, currentConfig.TerminalServerPort);
								if (connectionCheckException == null)
								{
									nextConfigurationStep = NextStep(ConfigurationStep.TerminalServerCheck, defaults);
								}
								else
								{
									nextConfigurationStep = ConfigurationStep.TerminalServerCheckError;
									// The exception is kept for the error form shown in the next
									// step.
									terminalServerCheckError = new TerminalServerCheckError(connectionCheckException);
								}
								terminalServerCheck.Hide();
								break;


							case ConfigurationStep.TerminalServerCheckError:
								// The error form's result is ignored, and the wizard always
								// returns to the address form.
								ExecuteForm(terminalServerCheckError);
								nextConfigurationStep = ConfigurationStep.TerminalServerForm;
								break;


							case ConfigurationStep.PrinterSelection:
								// A POS-controlled printer ends the wizard at once, with no
								// printer forms.
								if (currentConfig.PrinterPOSControlled)
								{
									nextConfigurationStep = ConfigurationStep.CompletedOk;
								}
								else
								{
									PrinterSelection printerSelection = new PrinterSelection(currentConfig);
									formResult = ExecuteForm(printerSelection);
									if (formResult == DialogResult.OK)
									{
										printerSelection.SetValues(currentConfig);
										// The chosen printer type selects the parameter form; any
										// other PrinterConfig type ends in Failure.
										if (currentConfig.PrinterConfig is WindowsPrinterConfig) nextConfigurationStep = ConfigurationStep.WindowsPrinterParameters;
										else if (currentConfig.PrinterConfig is SerialPrinterConfig) nextConfigurationStep = ConfigurationStep.SerialPrinterParameters;
										else
										{
											nextConfigurationStep = ConfigurationStep.Failure;
										}
									}
									else
									{
										nextConfigurationStep = ConfigurationStep.Failure;
									}
								}
								break;


							case ConfigurationStep.SerialPrinterParameters:

								// If SetValues throws, the catch leaves the step unchanged and the
								// form opens again with the current config. Cancel goes back to
								// printer selection.
								while (nextConfigurationStep == ConfigurationStep.SerialPrinterParameters)
								{
									SerialPrinterParameters serialPrinterParameters = new SerialPrinterParameters(currentConfig);
									formResult = ExecuteForm(serialPrinterParameters);
									if (formResult == DialogResult.OK)
									{
										try
										{
											serialPrinterParameters.SetValues(currentConfig);
											nextConfigurationStep = ConfigurationStep.PrinterTestPageQuery;
										}
										catch
										{
										}
									}
									else
									{
										nextConfigurationStep = ConfigurationStep.PrinterSelection;
									}
								}
								break;


							case ConfigurationStep.WindowsPrinterParameters:
								// SetValues here has no catch of its own, so an exception from it
								// ends Execute, after the outer finally has finalised
								// DialogManager.
								WindowsPrinterParameters windowsPrinterParameters = new WindowsPrinterParameters(currentConfig);
								formResult = ExecuteForm(windowsPrinterParameters);
								if (formResult == DialogResult.OK)
								{
									windowsPrinterParameters.SetValues(currentConfig);
									nextConfigurationStep = ConfigurationStep.PrinterTestPageQuery;
								}
								else
								{
									nextConfigurationStep = ConfigurationStep.PrinterSelection;
								}
								break;


							case ConfigurationStep.PrinterTestPageQuery:
								PrintTestPageQuery printTestPageQuery = new PrintTestPageQuery();
								formResult = ExecuteForm(printTestPageQuery);
								// Yes prints a test page, No accepts the printer without one, and
								// any other result is Failure.
								if (formResult == DialogResult.Yes)
								{
									nextConfigurationStep = ConfigurationStep.PrintingTestPage;
								}
								else if (formResult == DialogResult.No)
								{
									nextConfigurationStep = ConfigurationStep.CompletedOk;
								}
								else
								{
									nextConfigurationStep = ConfigurationStep.Failure;
								}
								break;


							case ConfigurationStep.PrintingTestPage:
								PrintingTestPage printingTestPage = new PrintingTestPage();
								// Builds a printer of the configured type and prints while the
								// progress form is visible. A failed Acquire, a failed Print or an
								// exception all lead to PrintingFailed.
								ConfigAndShowForm(printingTestPage);
								if (currentConfig.PrinterConfig is WindowsPrinterConfig)
								{
									WindowsPrinter printer = new WindowsPrinter(currentConfig.PrinterConfig as WindowsPrinterConfig);
									if (PrintTestPage(printer))
									{
										nextConfigurationStep = ConfigurationStep.PrintedOkQuery;
									}
									else
									{
										nextConfigurationStep = ConfigurationStep.PrintingFailed;
									}
								}
								else if (currentConfig.PrinterConfig is SerialPrinterConfig)
								{
									SerialPrinter printer = new SerialPrinter(currentConfig.PrinterConfig as SerialPrinterConfig);
									if (PrintTestPage(printer))
									{
										nextConfigurationStep = ConfigurationStep.PrintedOkQuery;
									}
									else
									{
										nextConfigurationStep = ConfigurationStep.PrintingFailed;
									}
								}
								else
								{
									nextConfigurationStep = ConfigurationStep.Failure;
								}

								printingTestPage.Hide();
								break;


							case ConfigurationStep.PrintingFailed:
								PrintingFailed printingFailed = new PrintingFailed();
								formResult = ExecuteForm(printingFailed);
								// Yes goes back to printer selection, No keeps the configuration
								// despite the failed print, and any other result is Failure.
								if (formResult == DialogResult.Yes)
								{
									nextConfigurationStep = ConfigurationStep.PrinterSelection;
								}
								else if (formResult == DialogResult.No)
								{
									nextConfigurationStep = ConfigurationStep.CompletedOk;
								}
								else
								{
									nextConfigurationStep = ConfigurationStep.Failure;
								}
								break;


							case ConfigurationStep.PrintedOkQuery:
								PrintedOkQuery printedOkQuery = new PrintedOkQuery();
								formResult = ExecuteForm(printedOkQuery);
								if (formResult == DialogResult.Yes)
								{
									nextConfigurationStep = NextStep(ConfigurationStep.PrintedOkQuery, defaults);
								}
								else if (formResult == DialogResult.No)
								{
									// When the user reports a bad print, the wizard reopens the
									// parameter form for the current printer type so the settings
									// can be adjusted before another test.
									if (currentConfig.PrinterConfig is WindowsPrinterConfig)
									{
										nextConfigurationStep = ConfigurationStep.WindowsPrinterParameters;
									}
									else if (currentConfig.PrinterConfig is SerialPrinterConfig)
									{
										nextConfigurationStep = ConfigurationStep.SerialPrinterParameters;
									}
									else
									{
										nextConfigurationStep = ConfigurationStep.PrinterSelection;
									}
								}
								else
								{
									nextConfigurationStep = ConfigurationStep.Failure;
								}

								break;


							case ConfigurationStep.CompletedOk:
								// The returned object is the one passed in, or the one created
								// above, after every SetValues call along the way.
								returnValue = currentConfig;
								continueProcessing = false;
								break;


							case ConfigurationStep.Failure:
								// returnValue is still null here, so Execute returns null.
								continueProcessing = false;
								break;


							default:
								continueProcessing = false;
								break;
						}
					}
				}
				finally
				{
					DialogManager.Finalise();
				}
			}

			return returnValue;
		}

		private static bool DialogConfigRequired(ConfigurationDefaults defaults)
		{
			// Each flag that is set in defaults means that section keeps its defaults and its
			// forms are skipped.
			return ((defaults & ConfigurationDefaults.Dialog) == 0);
		}

		private static bool TerminalServerConfigRequired(ConfigurationDefaults defaults)
		{
			return ((defaults & ConfigurationDefaults.TerminalServer) == 0);
		}

		private static bool PrinterConfigRequired(ConfigurationDefaults defaults)
		{
			return ((defaults & ConfigurationDefaults.Printer) == 0);
		}

		/// <summary>
		/// Orders the sections as dialog, terminal server, printer, skipping each one whose flag is
		/// set. Only the three steps that end a section have a successor here; any other step
		/// yields Failure.
		/// </summary>
		private static ConfigurationStep NextStep(ConfigurationStep currentStep, ConfigurationDefaults defaults)
		{
			ConfigurationStep result;
			
			switch(currentStep)
			{
				case ConfigurationStep.DialogParameters:
					if (TerminalServerConfigRequired(defaults))
					{
						result = ConfigurationStep.TerminalServerForm;
					}
					else if (PrinterConfigRequired(defaults))
					{
						result = ConfigurationStep.PrinterSelection;
					}
					else
					{
						result = ConfigurationStep.CompletedOk;
					}
					break;

				case ConfigurationStep.TerminalServerCheck:
					if (PrinterConfigRequired(defaults))
					{
						result = ConfigurationStep.PrinterSelection;
					}
					else
					{
						result = ConfigurationStep.CompletedOk;
					}
					break;

				case ConfigurationStep.PrintedOkQuery:
					result = ConfigurationStep.CompletedOk;
					break;

				default:
					result = ConfigurationStep.Failure;
					break;
			}

			return result;
		}

		private static Exception ConnectionCheck(string host, int port)
		{
			// Returns the failure instead of throwing. Null means a TCP connection to the resolved
			// address succeeded; otherwise the result is the exception from resolving, creating
			// the socket or connecting.
			Exception result = null;

			try
			{
				IPEndPoint ipEndpoint = GetIPEndPoint(host, port);

				TcpSocket socket = new TcpSocket();
				try
				{
					socket.Connect(ipEndpoint);
				}
				finally
				{
					// The socket is disposed whatever Connect did. An error from Dispose is
					// swallowed, so it neither hides a connect failure nor turns a good connection
					// into a failure.
					try { socket.Dispose(); }
					catch
					{
						// We tried!
					}
				}
			}
			catch (Exception e)
			{
				result = e;
			}

			return result;
		}
		#endregion

		#region Wizard Internal Functionality

		private static DialogResult ExecuteForm(System.Windows.Forms.Form form)
		{
			// Registers the form with DialogManager only for this call; DeregisterForm runs in
			// finally even if the form throws.
			DialogManager.Enabled = true;
			DialogManager.RegisterForm(form);
			DialogResult result = DialogResult.None;
			try
			{
				result = DialogManager.ExecuteForm(form);
			}
			finally
			{
				DialogManager.DeregisterForm(form);
			}
			return result;
		}

		/// <summary>
		/// Prepares a progress form that stays visible while the caller does blocking work on the
		/// same thread. Each DoEvents lets pending window messages run, so the scaling, logo,
		/// position and shown form are painted before that work starts.
		/// </summary>
		private static void ConfigAndShowForm(System.Windows.Forms.Form form)
		{
			DialogManager.Enabled = true;
			DialogManager.ScaleForm(form);
			Application.DoEvents();
			DialogManager.AddLogo(form);
			Application.DoEvents();
			DialogManager.PositionForm(form);
			Application.DoEvents();
			form.Show();
			Application.DoEvents();
		}

		/// <summary>
		/// Returns true only if the printer is acquired, Print reports success and CutPaper returns
		/// without throwing. Release runs whenever Acquire succeeded, and any exception gives
		/// false.
		/// </summary>
		private static bool PrintTestPage(IPrinter printer)
		{
			bool printedOk = false;
			try
			{
				if(printer.Acquire())
				{
					try
					{
						//Test printer is working and set ups Column Approximation scaling

						StringBuilder sb = new StringBuilder();
                        sb.Append("-------- PRINTER TEST --------\n");
                        sb.Append("  `1234567890-=~!@#$%^&*()_+\n");
                        sb.Append("      []\\{}|;':\",./<>?     \n");
                        sb.Append("  ABCDEFGHIJKLMNOPQRSTUVWXYZ\n");
                        sb.Append("  abcdefghijklmnopqrstuvwxyz\n");
                        sb.Append("------------------------------\n");
                        // Each loop runs for i = 1 to 4: the first prints four numbered lines, the
                        // second four pairs of a blank line and the line that refers to it.
                        for (int i = 1; i < 5; i++)
                        {
                            sb.AppendFormat("Consecutive line {0}.\n", i);
                        }
                        sb.Append("------------------------------\n");
                        for (int i = 1; i < 5; i++)
                        {
                            sb.Append("\n");
                            sb.Append("The above line should be blank.\n");
                        }
                        sb.Append("------ PRINTER TEST END ------\n");

						// The paper is cut only after a successful print.
						if(printer.Print(sb.ToString()))
						{
							printer.CutPaper();
							printedOk = true;
						}
					}
					finally
					{
						printer.Release();
					}
				}
			}
			catch
			{
				
			}

			return printedOk;
		}
		#endregion

		#region Private Data Members

		/// <summary>
		/// Steps of the Execute state machine. CompletedOk and Failure end the loop, and each other
		/// value names the form or action handled by its case.
		/// </summary>
		private enum ConfigurationStep
		{
			DialogParameters,
			TerminalServerForm,
			TerminalServerCheck,
			TerminalServerCheckError,
			PrinterSelection,
			SerialPrinterParameters,
			WindowsPrinterParameters,
			PrinterTestPageQuery,
			PrintingTestPage,
			PrintedOkQuery,
			PrintingFailed,
			CompletedOk,
			Failure
		}
		#endregion
	}
}
