/*
 * Keeps a TCP session with a payment terminal: it connects, starts and ends sessions, and runs
 * function requests one at a time, either blocking or through a pooled handler. A chain of
 * asynchronous reads splits the stream into header-then-body messages. Ping responses from that
 * chain only update the liveness time, and every other message goes into a queue.
 * ProcessRequestInternal sends a request and drains that queue until its response arrives,
 * meanwhile dispatching terminal-initiated dialog, print and cancel requests to the dialog and
 * printer handlers. A timer pings every ten seconds, and SendMessage drops the link when no ping
 * reply has arrived within the recurrence plus five seconds.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

using Galsabex.Payments.VTS.R100.POSTypes;
using Galsabex.Payments.VTS.R100.VTSLinkRenderer11;
using Galsabex.Payments.Core;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.Core.Net.TCP;

namespace Galsabex.Payments.VTS.R100.Client.POSLibCommon.Internal
{
	public abstract class TerminalSessionBase : ITerminalSession, IDisposable
	{
		#region Public properties
		/// <summary>
		/// Dialog handler used for terminal dialog and cancel requests; the session disposes it in
		/// Dispose or when it is replaced.
		/// </summary>
		public IDialogHandler DialogHandler
		{
			get { return dialog_; }
			// The previous handler is disposed before the new one is stored, so the session owns
			// whatever handler it holds.
			set
			{
				if (dialog_ != null)
					dialog_.Dispose();

				dialog_ = value;
			}
		}

		/// <summary>
		/// Printer handler used for receipt print requests; it is disposed when replaced or when
		/// the session is disposed.
		/// </summary>
		public IPrinterHandler PrinterHandler
		{
			get { return printer_; }
			set
			{
				if (printer_ != null)
					printer_.Dispose();

				printer_ = value;
			}
		}

		// NOTE: This is not thread safe.
		public bool IsOpen
		{
			// While the session thinks it is open, a ping is sent first; SendMessage clears
			// isOpen_ if the send fails or the ping reply deadline has passed, so the returned
			// value reflects that check.
			get
			{
				if (isOpen_)
				{
					bool successful;

					LogDebugEx("IsOpen; Sending message...");
					successful = SendMessage(new VTSLinkPingRequest(VTSLinkMessage.NextRequestID));

					if (successful)
						LogDebugEx("IsOpen; Message sent (isOpen_=={0})", isOpen_);
					else
						LogDebugEx("IsOpen; Message NOT sent (isOpen_=={0})", isOpen_);
				}

				return isOpen_;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Connects at once and starts the ping timer. The timer's first tick and its period both
		/// equal idleTimerRecurrence_, which is 10 seconds.
		/// </summary>
		public TerminalSessionBase(IPEndPoint endPoint, TaskPoolCE threadPool)
		{
			try
			{
				LogDebugEx("TerminalSessionBase; Instantiating...");

				threadPool_ = threadPool;
				endPoint_ = endPoint;

				LogDebugEx("TerminalSessionBase; Invoking EnsureConnected()...");
				EnsureConnected();

				LogDebugEx("TerminalSessionBase; Setting up timer...");
				linkIdleTimer_ = new Timer(OnIdleTimer,
					null,
					idleTimerRecurrence_,
					idleTimerRecurrence_);

				LogDebugEx("TerminalSessionBase; Done.");
			}
			catch (SocketException se)
			{
				logger_.LogError("Connection could not be established - {0}", se.Message);
			}
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Closes the socket without sending an end-session request; a ProcessRequestInternal loop
		/// waiting on the queue exits once isOpen_ is false.
		/// </summary>
		public void Interrupt()
		{
			CloseSocket();
		}

		public void Dispose()
		{
			// Waits up to 6 × 500 ms = 3 seconds for the print, show and cancel handlers to go
			// idle and for any function request to release the lock, then disposes regardless.
			int tries = 0;
			int maxTries = 6;

			LogDebugEx("Dispose; Invoked.");

			while ((!printHandlerIdle_ || 
					!showHandlerIdle_ || 
					!cancelHandlerIdle_ || 
					locked_) && tries < maxTries)
			{
				Thread.Sleep(500);
				tries++;
			}

			if (tries >= maxTries)
			{
				logger_.LogWarning("Failed to cleanup terminal session correctly (Showing={0},Printing={1},Cancelling={2},Locked={3})",
							showHandlerIdle_, printHandlerIdle_, cancelHandlerIdle_, locked_);
			}

			LogDebugEx("Dispose; Invoking dialog_.Dispose()...");
			if (dialog_ != null)
				dialog_.Dispose();

			LogDebugEx("Dispose; Invoking printer_.Dispose()...");
			if (printer_ != null)
				printer_.Dispose();

			LogDebugEx("Dispose; Invoking CloseSocket()...");
			CloseSocket();

			LogDebugEx("Dispose; Invoking linkIdleTimer.Dispose()...");
			if (linkIdleTimer_ != null)
				linkIdleTimer_.Dispose();

			LogDebugEx("Dispose; Ended.");
		}

		/// <summary>
		/// Opens with an empty argument collection.
		/// </summary>
		public bool Open(string terminalID, string posLabel)
		{
			return Open(terminalID, posLabel, new NameValueCollection());
		}

		/// <summary>
		/// Reconnects if needed, then sends a start-session request and returns true only when the
		/// response maps to RequestResult.OK. On any other result the socket is closed, so a failed
		/// Open leaves no connection behind.
		/// </summary>
		public bool Open(string terminalID, string posLabel, NameValueCollection args)
		{
			bool opened = false;

			try
			{
				VTSLinkStartSessionRequest request;
				LogDebugEx("Open; Opening...");
				if (EnsureConnected())
				{
					LogDebugEx("Open; Creating start session request...");
					request = new VTSLinkStartSessionRequest(VTSLinkMessage.NextRequestID, terminalID, posLabel, args);
					LogDebugEx("Open; Processing start session request...");
					ExecuteFunctionResult functionResult = ProcessRequest(request);
					opened = (RequestResult.OK == functionResult.RequestResult);
					LogDebugEx("Open; functionResult.RequestResult={0}", functionResult.RequestResult);
					if (!opened)
						CloseSocket();
				}
			}
			catch (Exception ex)
			{
				logger_.LogDebug("Exception - {0}", ex.Message);
			}

			return opened;
		}

		/// <summary>
		/// Sends end-session and waits for its reply; the socket is closed in finally, even if the
		/// request throws.
		/// </summary>
		public void Close()
		{
			try
			{
				LogDebugEx("Close; Closing terminal session...");
				VTSLinkEndSessionRequest endSession = new VTSLinkEndSessionRequest(VTSLinkMessage.NextRequestID);
				LogDebugEx("Close; Processing request...");
				ProcessRequest(endSession);
				LogDebugEx("Close; Request processed.");
			}
			catch (Exception ex)
			{
				logger_.LogDebug("Unexpected exception in Close() - {0}", ex.Message);
			}
			finally
			{
				CloseSocket();
			}
		}

		/// <summary>
		/// Runs the function on the pool and reports completion to the caller's handler. Lock is
		/// called outside the try, so a second call while a request is running throws to the
		/// caller. InternalExecuteFunction releases the lock when it finishes; the catch here
		/// releases it only if the handler could not be started.
		/// </summary>
		public void BeginExecuteFunction(NameValueCollection arguments, ExecuteCompleteDelegate handler)
		{
			LogDebugEx("BeginExecuteFunction; Invoked.");

			Lock();
			LogDebugEx("BeginExecuteFunction; Obtained lock.");

			try
			{
				LogDebugEx("BeginExecuteFunction; Creating new execute function handler...");
				this.functionHandler_ = new ExecuteFunctionHandler(
					arguments,
					handler,
					new InternalFunctionDelegate(InternalExecuteFunction),
					threadPool_);
				LogDebugEx("BeginExecuteFunction; Starting the handler...");
				this.functionHandler_.Start();
				LogDebugEx("BeginExecuteFunction; Handler started. Exiting function.");
			}
			catch (Exception ex)
			{
				functionHandler_ = null;
				logger_.LogDebug("Unexpected exception in BeginExecuteFunction() - {0}", ex.Message);
				Unlock();
			}
		}

		/// <summary>
		/// Polled variant: returns a handle for GetFunctionResult, or -1 if the handler could not
		/// be started. A busy session throws from Lock instead of returning.
		/// </summary>
		public int BeginExecuteFunction(NameValueCollection arguments)
		{
			int messageHandle = -1;

			LogDebugEx("BeginExecuteFunction(args); Invoked.");

			Lock();
			LogDebugEx("BeginExecuteFunction(args); Obtained lock.");

			try
			{
				// The handle counter advances and the stored result is cleared before the start,
				// so polling returns null until PolledHandler stores the result.
				messageHandle_++;
				executionResult_ = null;

				LogDebugEx("BeginExecuteFunction(args); Creating a new execute function handler...");
				functionHandler_ = new ExecuteFunctionHandler(
					arguments,
					new ExecuteCompleteDelegate(PolledHandler),
					new InternalFunctionDelegate(InternalExecuteFunction),
					threadPool_);

				LogDebugEx("BeginExecuteFunction(args); Starting the handler...");
				functionHandler_.Start();
				LogDebugEx("BeginExecuteFunction(args); Handler started. Exiting function.");

				messageHandle = messageHandle_;
			}
			catch (Exception ex)
			{
				logger_.LogDebug("Unexpected exception - {0}", ex.Message);
				Unlock();
			}

			return messageHandle;
		}

		/// <summary>
		/// A matching handle returns the stored result, which is null while the request is still
		/// running. A negative handle, such as the -1 from a failed start, returns a fresh default
		/// result. Any other stale handle returns null.
		/// </summary>
		public ExecuteFunctionResult GetFunctionResult(int messageHandle)
		{
			if (messageHandle == messageHandle_)
				return executionResult_;
			else if (messageHandle < 0)
				return new ExecuteFunctionResult();
			else
				return null;
		}

		/// <summary>
		/// Blocking variant; the lock taken here is released inside InternalExecuteFunction.
		/// </summary>
		public ExecuteFunctionResult ExecuteFunction(NameValueCollection arguments)
		{
			LogDebugEx("ExecuteFunction(); Invoked.");

			Lock();
			LogDebugEx("ExecuteFunction(); Obtained lock. Processing...");

			ExecuteFunctionResult functionResult = InternalExecuteFunction(arguments);

			LogDebugEx("ExecuteFunction(); Processed.");

			return functionResult;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Shared worker for the blocking and pooled paths; it always releases the lock taken by
		/// its caller. It reports GeneralFailure if building or processing the request throws.
		/// </summary>
		private ExecuteFunctionResult InternalExecuteFunction(NameValueCollection arguments)
		{
			ExecuteFunctionResult functionResult = new ExecuteFunctionResult();
			functionResult.RequestResult = RequestResult.GeneralFailure;

			try
			{
				VTSLinkExecuteFunctionRequest request = new VTSLinkExecuteFunctionRequest(
					VTSLinkMessage.NextRequestID,
					arguments);

				functionResult = ProcessRequest(request);
			}
			catch (Exception ex)
			{
				logger_.LogDebug("Unexpected exception - {0}", ex.Message);
			}
			finally
			{
				Unlock();
			}

			return functionResult;
		}

		/// <summary>
		/// Marks a function request as in progress under the instance monitor, throwing
		/// ApplicationException if one already is.
		/// </summary>
		private void Lock()
		{
			lock (this)
			{
				if (locked_)
				{
					logger_.LogError("ExecutionFunctionRequest in use.");
					throw new ApplicationException("previous request has not completed");
				}

				locked_ = true;
			}
		}
		private void Unlock()
		{
			lock (this)
			{
				locked_ = false;
			}
		}

		/// <summary>
		/// Completion callback for the polled path; it stores the result that GetFunctionResult
		/// hands back for the current handle.
		/// </summary>
		private void PolledHandler(ExecuteFunctionResult result)
		{
			executionResult_ = result;
		}

		/// <summary>
		/// Clears isOpen_ before disposing, so the request loop and SendMessage stop using the
		/// link. Queued messages are then dropped, and the ping time is reset so that the next
		/// connection starts a fresh baseline.
		/// </summary>
		private void CloseSocket()
		{
			LogDebugEx("CloseSocket(); Invoked.");

			isOpen_ = false;
			if (clientSocket_ != null)
			{
				try
				{
					LogDebugEx("CloseSocket(); Disposing socket...");
					clientSocket_.Dispose();
				}
				catch (Exception ex)
				{
					logger_.LogError("CloseSocket: Exception on clientSocket_.Close() - {0}", ex.Message);
				}

				LogDebugEx("CloseSocket(); Setting client socket to null...");
				clientSocket_ = null;
			}

			DiscardReceivedMessages();

			LastPingResponseTime = DateTime.MinValue;

			LogDebugEx("CloseSocket(); Completed.");
		}

		/// <summary>
		/// Creates and connects a socket only when none exists; an existing socket counts as
		/// success. In every case isOpen_ is set to the outcome.
		/// </summary>
		private bool EnsureConnected()
		{
			bool success = true;

			LogDebugEx("EnsureConnected(); Invoked.");

			lock (connectionObject_)
			{
				LogDebugEx("EnsureConnected(); Obtained connectionObject_ lock.");

				if (clientSocket_ == null)
				{
					try
					{
						LogDebugEx("EnsureConnected; Creating a new socket...");
						clientSocket_ = new TcpSocket();

						LogDebugEx("EnsureConnected; Connecting socket...");
						clientSocket_.Connect(endPoint_);

						try
						{
							// The ping baseline and the queue are reset before the first read is
							// started, so nothing from an earlier connection is carried over.
							LastPingResponseTime = DateTime.MinValue;

							DiscardReceivedMessages();
							BeginReadMessageHeader();

							LogDebugEx("EnsureConnected; Done.");
						}
						catch (Exception new_ex)
						{
							logger_.LogError("Unable to start a new receive thread - {0}", new_ex.Message);
							CloseSocket();
							success = false;
						}
					}
					catch (Exception ex)
					{
						logger_.LogError("Unable to connect to remote host - {0}", ex.Message);
						// The socket that failed to connect is dropped without disposal, so the
						// next call tries again from scratch.
						clientSocket_ = null;
						success = false;
					}
				}
			}

			isOpen_ = success;

			LogDebugEx("EnsureConnected(); Returning {0}", success);

			return success;
		}

		/// <summary>
		/// Read by SendMessage and written by the read callback and CloseSocket on other threads.
		/// The lock object is the DateTime Type object, which is shared by every instance.
		/// </summary>
		private DateTime LastPingResponseTime
		{
			get
			{
				lock (lastPingResponseTime_.GetType())
					return lastPingResponseTime_;
			}
			
			set
			{
				lock (lastPingResponseTime_.GetType())
					lastPingResponseTime_ = value;
			}
		}

		/// <summary>
		/// Sends the request, then drains the queue in one-second waits. The loop has no overall
		/// timeout: it ends only when a response arrives or the connection closes. While waiting,
		/// it also serves requests that the terminal sends in the middle of the exchange.
		/// </summary>
		private ExecuteFunctionResult ProcessRequestInternal(VTSLinkRequest request)
		{
			bool responseReceived = false;
			ExecuteFunctionResult functionResult = new ExecuteFunctionResult();

			// Set the default error code...
			functionResult.RequestResult = RequestResult.GeneralFailure;

			// Discard any messages we may have received before sending the current message...
			DiscardReceivedMessages();

			LogDebugEx("ProcessRequestInternal; SendingMessage({0})", request.GetType().Name);
			bool success = SendMessage(request);

			if (success)
			{
				LogDebugEx("ProcessRequestInternal; Message sent, looping.");

				DateTime nag = DateTime.Now.AddSeconds(30);
				DateTime start = DateTime.Now;
				TimeSpan dequeTimeout = TimeSpan.FromSeconds(1);

				while (!responseReceived && isOpen_)
				{
					VTSLinkMessage message = receivedMessageQueue_.Dequeue(dequeTimeout) as VTSLinkMessage;

					if (message != null)
					{
						if (message.IsRequest)
						{
							switch (message.GetType().Name)
							{
								// Cancel and print requests run on the pool, so this loop keeps
								// draining the queue while they work.
								case "VTSLinkCancelDialogRequest":
									{
										DialogProcessHandler cancelHandler = new DialogProcessHandler(
											message,
											new DialogProcessDelegate(CancelDialogHandler),
											threadPool_);
										cancelHandler.Start();
										break;
									}
								case "VTSLinkPrintReceiptRequest":
									{
										DialogProcessHandler printHandler = new DialogProcessHandler(
											message,
											new DialogProcessDelegate(PrintDialogHandler),
											threadPool_);
										printHandler.Start();
										break;
									}
								case "VTSLinkShowMessageDialogRequest":
								case "VTSLinkCardSwipeDialogRequest":
								case "VTSLinkInputDialogRequest":
								case "VTSLinkListDialogRequest":
								case "VTSLinkTableDialogRequest":
									{
										// Dialog requests start an asynchronous dialog on this
										// thread; the response is sent later from
										// ShowDialogComplete.
										ShowDialog((VTSLinkDialogRequest)message);
										break;
									}
								default:
									{
										logger_.LogError("Unknown message type '{0}' received", message.GetType().Name);
										// An unknown request ends the wait with the GeneralFailure
										// default.
										responseReceived = true;
										break;
									}
							}
						}
						else
						{
							// Ping responses never end the wait; any other response is taken as
							// the reply to this request.
							if (!(message is VTSLinkPingResponse))
							{
								if (message is VTSLinkResponse)
								{
									functionResult = InterpretResponse(message as VTSLinkResponse);
									responseReceived = true;
								}
								else
								{
									logger_.LogError("Message was neither a valid request nor a valid response.");
									responseReceived = true;
								}
							}
						}
					}
					else
					{
						// Logs every 30 seconds while waiting, showing the seconds elapsed since
						// the send.
						if (DateTime.Now > nag)
						{
							logger_.LogDebug("ProcessRequestInternal; Did not receive a response within {0} seconds",
								(DateTime.Now - start).TotalSeconds);
							nag = DateTime.Now.AddSeconds(30);
						}
					}
				}
			}
			else
			{
				LogDebugEx("ProcessRequestInternal; Message NOT sent.");
			}

			LogDebugEx("ProcessRequestInternal; Completed (result={0}, isOpen_={1})",
				functionResult.RequestResult,
				isOpen_);

			return functionResult;
		}

		/// <summary>
		/// Drains the queue until one dequeue waits 10 ms and finds nothing.
		/// </summary>
		private void DiscardReceivedMessages()
		{
			TimeSpan dequeueTimeout = TimeSpan.FromMilliseconds(10);
			bool loop = true;
			while(loop)
			{
				object obj = receivedMessageQueue_.Dequeue(dequeueTimeout);
				if (obj != null)
				{
					VTSLinkMessage message = obj as VTSLinkMessage;
					LogDebugEx("DiscardReceivedMessages; Discarded message: {0}", message.GetType().Name);
				}
				else
				{
					loop = false;
				}
			}
		}

		private ExecuteFunctionResult ProcessRequest(VTSLinkRequest request)
		{
			try
			{
				return ProcessRequestInternal(request);
			}
			finally
			{
			}
		}

		/// <summary>
		/// Maps a response to a result by its type name. A start-session reply counts as OK only
		/// when its Result is OK; otherwise, and for unlisted types, the result keeps the
		/// ExecuteFunctionResult defaults.
		/// </summary>
		private ExecuteFunctionResult InterpretResponse(VTSLinkResponse response)
		{
			ExecuteFunctionResult result = new ExecuteFunctionResult();

			switch (response.GetType().Name)
			{
				case "VTSLinkStartSessionResponse":
					try
					{
						VTSLinkStartSessionResponse startResponse = (VTSLinkStartSessionResponse)response;
						if (startResponse.Result == ResultCode.OK)
							result.RequestResult = RequestResult.OK;
					}
					catch
					{
						logger_.LogError("Failed to read StartSession Response");
					}
					break;

				case "VTSLinkExecuteFunctionResponse":
					try
					{
						VTSLinkExecuteFunctionResponse functionResponse = (VTSLinkExecuteFunctionResponse)response;

						// The terminal's return values are passed through to the caller as they
						// are.
						result.ReturnValues = functionResponse.Results;
						result.RequestResult = RequestResult.OK;
					}
					catch
					{
						result.RequestResult = RequestResult.GeneralFailure;
					}
					break;

				case "VTSLinkEndSessionResponse":
						result.RequestResult = RequestResult.OK;
					break;
			}

			return result;
		}

		/// <summary>
		/// Replies FAILED unless a printer handler is present and reports success. The idle flag is
		/// cleared for the duration, so Dispose can wait for it.
		/// </summary>
		private void PrintDialogHandler(object request)
		{
			printHandlerIdle_ = false;
			try
			{
				VTSLinkPrintReceiptRequest printRequest = (VTSLinkPrintReceiptRequest)request;
				VTSLinkPrintReceiptResponse printResponse = (VTSLinkPrintReceiptResponse)printRequest.CreateResponse();
				printResponse.PrintResult = ResultCode.FAILED;
				
				if (PrinterHandler != null)
				{
					if (PrinterHandler.OnPrintReceipt(printRequest.ReceiptData, printRequest.ReceiptType))
						printResponse.PrintResult = ResultCode.OK;
				}

				LogDebugEx("PrintDialogHandler; Invoking SendMessage(PrintResult={0})...", printResponse.PrintResult);
				bool result = SendMessage(printResponse);
				LogDebugEx("PrintDialogHandler; SendMessage returned '{0}'", result);
			}
			catch (Exception ex)
			{
				logger_.LogError("Failed to print receipt - {0}", ex);
			}
			printHandlerIdle_ = true;
		}

		/// <summary>
		/// Holds the instance monitor while the dialog starts, so currentRequest_ is set before
		/// ShowDialogComplete can run. If the start fails, for example because no dialog handler is
		/// set, the state is reset at once.
		/// </summary>
		private void ShowDialog(VTSLinkDialogRequest request)
		{
			lock (this)
			{
				showHandlerIdle_ = false;

				try
				{
					currentRequest_ = request;
					dialog_.BeginExecuteDialog(currentRequest_.CreateDialog(), new ExecuteDialogComplete(ShowDialogComplete));
				}
				catch (Exception ex)
				{
					logger_.LogError("Failed to initiate dialog request - {0}", ex);

					currentRequest_ = null;
					showHandlerIdle_ = true;
				}
			}
		}

		/// <summary>
		/// Builds the reply from the stored request and sends it. SendMessage takes the same
		/// monitor again, which Monitor allows on the same thread. The finally clears the request
		/// and marks the show handler idle even when sending fails.
		/// </summary>
		private void ShowDialogComplete(POSDialogResult result)
		{
			lock (this)
			{
				try
				{
					VTSLinkDialogResponse response = currentRequest_.CreateResponse() as VTSLinkDialogResponse;
					
					if (response != null)
					{
						response.Result = result;

						LogDebugEx("ShowDialogComplete; Invoking SendMessage(Result='{0}')...", response.Result);
						bool snd = SendMessage(response);
						LogDebugEx("ShowDialogComplete; SendMessage returned '{0}'", snd);
					}
					else
					{
						logger_.LogDebug("Response created for dialog is null");
					}
				}
				catch (Exception ex)
				{
					logger_.LogError("Failed to process dialog response - {0}", ex);
				}
				finally
				{
					currentRequest_ = null;
					showHandlerIdle_ = true;
				}
			}
		}

		/// <summary>
		/// Replies OK only when the dialog handler confirms the cancel. A missing handler or a
		/// wrong message type is caught and logged, and no reply is sent.
		/// </summary>
		private void CancelDialogHandler(object request)
		{
			cancelHandlerIdle_ = false;
			VTSLinkRequest cancelRequest = request as VTSLinkRequest;

			try
			{
				VTSLinkCancelDialogResponse response = cancelRequest.CreateResponse() as VTSLinkCancelDialogResponse;

				if (dialog_.OnCancelDialog())
					response.CancelResult = ResultCode.OK;
				else
					response.CancelResult = ResultCode.FAILED;

				LogDebugEx("CancelDialogHandler; Invoking SendMessage(CancelResult={0})...", response.CancelResult);
				bool result = SendMessage(response);
				LogDebugEx("CancelDialogHandler; SendMessage returned '{0}'", result);
			}
			catch (Exception ex)
			{
				logger_.LogError("Invalid Request - {0}", ex.Message);
			}
			cancelHandlerIdle_ = true;
		}

		/// <summary>
		/// Scheduled when the read chain breaks, so that any dialog still open is cancelled after
		/// the link is lost.
		/// </summary>
		private void AbortDialogHandler()
		{
			try
			{
				dialog_.OnCancelDialog();
			}
			catch (Exception ex)
			{
				logger_.LogError("Failed to abort dialogs - {0}", ex.Message);
			}
		}

		/// <summary>
		/// A first send after connecting sets the ping baseline. Later sends check the deadline:
		/// with the 10 s recurrence, a last reply at 12:00:00 means a send after 12:00:15 closes
		/// the link and returns false.
		/// </summary>
		private bool SendMessage(VTSLinkMessage message)
		{
			bool success = false;

			if (message == null)
			{
				LogDebugEx("SendMessage; Message is null.");
				throw new ArgumentNullException("message");
			}


			bool isConnected = true;
			if (isOpen_ && LastPingResponseTime == DateTime.MinValue)
			{
				LastPingResponseTime = DateTime.Now;
			}	
			else if (isOpen_)
			{
				DateTime lastPingResponseTime = LastPingResponseTime;
				DateTime pingReplyDeadline = lastPingResponseTime.Add(idleTimerRecurrence_).AddSeconds(5.0);

				if (DateTime.Now > pingReplyDeadline)
				{
					isConnected = false;
					logger_.LogWarning("SendMessage; No ping replies from the server received in {0} seconds. Aborting connection.", (DateTime.Now - lastPingResponseTime).TotalSeconds);
					Interrupt();
				}
			}

			
			if (isOpen_ && isConnected)
			{
				if (!(message is VTSLinkPingRequest) || logPings_)
					logger_.LogDebug("Sending message {0}", message.GetType().Name);

				ResetLinkIdleTimeout();

				// Lock order is this then connectionObject_; EnsureConnected takes only
				// connectionObject_.
				lock (this)
				{
					if (!(message is VTSLinkPingRequest) || logPings_)
						LogDebugEx("SendMessage; Obtained lock on 'this'.");

					lock (connectionObject_)
					{
						if (!(message is VTSLinkPingRequest) || logPings_)
							LogDebugEx("SendMessage; Obtained lock on 'connectionObject_'.");

						if (clientSocket_ != null)
						{
							try
							{
								ByteArray msg = message.ToBytes();

								if (!(message is VTSLinkPingRequest) || logPings_)
									LogDebugEx("SendMessage; Invoking clientSocket_.Send(...)...");

								// A short write closes the socket, because the framing of the
								// stream can no longer be trusted.
								int nsent = clientSocket_.Write(msg);
								if (nsent == msg.Count)
									success = true;
								else
								{
									logger_.LogError("SendMessage; Unable to send the entire message. Closing the socket...");
									CloseSocket();
								}
							}
							catch (IOException e)
							{
								logger_.LogError("Unable to send message - '{0}'", e.Message);
								// On a send error during a function request, a stored result is
								// marked NoConnection for IO errors or GeneralFailure for others,
								// so polling callers see the cause.
								if (executionResult_ != null && locked_)
									executionResult_.RequestResult = RequestResult.NoConnection;
							}
							catch (Exception e)
							{
								logger_.LogError("Unable to send message - '{0}'", e.Message);
								if (executionResult_ != null && locked_)
									executionResult_.RequestResult = RequestResult.GeneralFailure;
							}
						}
					}
				}
				// Any failed send while open marks the session closed, even when the socket itself
				// was not closed.
				if (!success)
					isOpen_ = false;
			}
			else logger_.LogDebug("Message '{0}' was NOT sent (isOpen_=={1}, sendMessage=={2}).",message.GetType().Name,isOpen_,isConnected);

			return success;
		}

		/// <summary>
		/// targetReadCount_ is recorded so the callback can tell a full read from a short one.
		/// </summary>
		private void BeginRead(int count)
		{
			targetReadCount_ = count;
			clientSocket_.BeginRead(targetReadCount_, new EventHandler(ReadCompleteHandler));
		}

		/// <summary>
		/// Each message starts with a fixed-size header, and the header gives the length of the
		/// body read next.
		/// </summary>
		private void BeginReadMessageHeader()
		{
			readingHeader_ = true;
			BeginRead(VTSLinkHeader.HeaderSize);
		}

		/// <summary>
		/// Drives the read chain: it alternates between header and body reads, and starts the next
		/// header read only after a valid body. Any short or null read, a message that cannot be
		/// parsed, or an exception ends the chain.
		/// </summary>
		private void ReadCompleteHandler(object sender, EventArgs e)
		{
			bool closeSocket = false;

			try
			{
				IStreamReadOperation operation = sender as IStreamReadOperation;
				if (operation == null)
					closeSocket = true;
				else
				{
					ByteArray readBuffer = operation.End();

					// We read nothing from a graceful disconnect, so close the socket...
					if (readBuffer != null &&
						readBuffer.Count == targetReadCount_)
					{
						ResetLinkIdleTimeout();

						if (readingHeader_)
						{
							readingHeader_ = false;
							BeginRead(VTSLinkHeader.MessageLength(readBuffer));
						}
						else
						{
							VTSLinkMessage message = VTSLinkMessage.FromBytes(readBuffer);

							if (message != null)
							{
								if (message is VTSLinkPingResponse)
								{
									// Ping responses only refresh the liveness time and are never
									// queued, so they do not reach the request loop.
									LastPingResponseTime = DateTime.Now;
									if (logPings_)
										logger_.LogDebug("Received ping response");
								}
								else
								{
									logger_.LogDebug("Queuing incoming message: {0}", message.GetType().Name);
									receivedMessageQueue_.Enqueue(message);
								}
								BeginReadMessageHeader();
							}
							else
							{
								logger_.LogWarning("Closing connection as an invalid message has been read.");
								closeSocket = true;
							}
						}
					}
					else
					{
						logger_.LogDebug("Closing connection - partial read.");
						closeSocket = true;
					}
				}
			}
			catch (Exception ex)
			{
				logger_.LogDebug("Exception in read complete handler - '{0}'", ex.Message);
				closeSocket = true;
			}

			if (closeSocket)
			{
				// Both cleanup steps swallow their errors, because this runs on the read callback
				// with no caller to report to.
				try
				{
					threadPool_.ScheduleTask(new TaskProcessor(AbortDialogHandler));
				}
				catch
				{}

				try
				{
					CloseSocket();
				}
				catch
				{}
			}
		}

		/// <summary>
		/// Timer callback that pings while the session is open. The ping lifetime equals the
		/// recurrence, and exceptions are logged so they do not escape the timer thread.
		/// </summary>
		private void OnIdleTimer(object state)
		{
			try
			{
				if (isOpen_)
				{
					if (logPings_)
						LogDebugEx("OnIdleTimer; Sending ping request, lifetime({0})...", idleTimerRecurrence_);
					VTSLinkPingRequest pingRequest = new VTSLinkPingRequest(VTSLinkMessage.NextRequestID);
					pingRequest.Lifetime = idleTimerRecurrence_;
					SendMessage(pingRequest);
					if (logPings_)
						LogDebugEx("OnIdleTimer; Ping request sent.");
				}
			}
			catch (Exception ex)
			{
				try
				{
					logger_.LogSevere("OnIdleTimer; Caught unhandled exception: {0}", ex);
				}
				catch
				{}
			}
		}

		/// <summary>
		/// Pushes the idle deadline 10 seconds past now; it is called on each send and each full
		/// read.
		/// </summary>
		private void ResetLinkIdleTimeout()
		{
			linkIdleTimeoutTime_ = DateTime.Now + TimeSpan.FromSeconds(10);
		}

		private void LogDebugEx(string format, params object[] parameters)
		{
			if (extendedLogging_)
				logger_.LogDebug(format, parameters);
		}
		#endregion

		#region Private Members
		/// <summary>
		/// Null whenever no connection exists; it is created in EnsureConnected and disposed and
		/// cleared in CloseSocket.
		/// </summary>
		private Galsabex.Payments.Core.Net.TCP.TcpSocket clientSocket_ = null;
		private IDialogHandler dialog_;
		private IPrinterHandler printer_;

		/// <summary>
		/// Shared result slot for the polled path; it is cleared at each start and written by
		/// PolledHandler.
		/// </summary>
		private ExecuteFunctionResult executionResult_ = new ExecuteFunctionResult();
		private IPEndPoint endPoint_;
		/// <summary>
		/// True while the next read is a header, false while it is a body.
		/// </summary>
		private bool readingHeader_;
		private int targetReadCount_;
		private Timer linkIdleTimer_;

		/// <summary>
		/// Cleared by CloseSocket and by failed sends; the request loop and SendMessage both test
		/// it.
		/// </summary>
		private bool isOpen_ = false;
		/// <summary>
		/// The three idle flags are cleared while a handler runs and checked by Dispose before
		/// teardown.
		/// </summary>
		private bool printHandlerIdle_ = true;
		private bool showHandlerIdle_ = true;
		private bool cancelHandlerIdle_ = true;

		/// <summary>
		/// Set while one function request is running, so a second one is rejected.
		/// </summary>
		private bool locked_ = false;

		private int messageHandle_ = 0;

		private VTSLinkDialogRequest currentRequest_ = null;

		private ExecuteFunctionHandler functionHandler_ = null;

		private TaskPoolCE threadPool_ = null;

		private static SimpleLogger logger_ = new SimpleLogger("TerminalSessionBase");

		private DateTime linkIdleTimeoutTime_ = DateTime.MaxValue;
		/// <summary>
		/// A boxed int used only as a lock that guards clientSocket_.
		/// </summary>
		private object connectionObject_ = 0;

		/// <summary>
		/// Filled by the read callback and drained by the request loop and DiscardReceivedMessages.
		/// </summary>
		private SafeQueueCE receivedMessageQueue_ = new SafeQueueCE();

		private DateTime lastPingResponseTime_ = DateTime.MinValue;

		/// <summary>
		/// Sets both the ping period and, plus 5 seconds, the reply deadline in SendMessage.
		/// </summary>
		private TimeSpan idleTimerRecurrence_ = TimeSpan.FromSeconds(10);

		private bool extendedLogging_ = true;

		/// <summary>
		/// Off by default, which keeps the ping traffic every 10 seconds out of the debug log.
		/// </summary>
		private bool logPings_ = false;
		#endregion
	}
}
