using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;
using Galsabex.Payments.Core;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.VTS.R100.POSTypes;
using Galsabex.Payments.VTS.R100.Client.POSLibCommon;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.DefaultHandlers
{
	/// <summary>
	/// DialogHandler Class
	/// </summary>
	public class DialogHandler : IDialogHandler
	{
		//Static logger object used for logging entries//
		private static Logger log_ = new Logger();

		//Thread management//
		private bool					running_ = false;
		/// <summary>
		/// A single background thread runs every dialog in order, one at a time.
		/// </summary>
		private Thread				dialogThread_ = null;
		private SafeQueue     dialogQueue_ = null;
		
		/// <summary>
		/// Creates a new instance of this class
		/// </summary>
		public DialogHandler()
		{
			// Must be set before the thread starts, otherwise its loop could exit at once.
			running_= true;

			dialogQueue_ = new SafeQueue();

			dialogThread_ = new Thread(new ThreadStart(DialogThread));
			dialogThread_.Name = "DialogThread-" + dialogThread_.ManagedThreadId;
			dialogThread_.IsBackground = true;
			dialogThread_.Start();
		}

		/// <summary>
		/// Dispose of this class
		/// </summary>
		public void Dispose()
		{
			// Only stops the loop; the thread ends after its current task or within 0.5 s of a
			// Dequeue timeout.
			running_ = false;
		}

		/// <summary>
		/// Cancels the dialog
		/// </summary>
		/// <returns></returns>
		public virtual bool OnCancelDialog()
		{
			try
			{
				log_.LogDebug("Cancelling Dialog");
				// This flag is what turns the result into "#ABORTED" once the current form closes.
				DialogManager.Enabled=false;

				return(true);
			}
			catch(Exception e)
			{
				log_.LogError("Failed to cancel dialog - {0}", e);
				return(false);
			}
		}

		/// <summary>
		/// Begins execution of the dialog
		/// </summary>
		/// <param name="dialog"></param>
		/// <param name="onCompletion"></param>
		public virtual void BeginExecuteDialog(POSDialog dialog, ExecuteDialogComplete onCompletion)
		{
 			log_.LogDebug("Scheduling UI thread to execute dialog");
 			dialogQueue_.Enqueue(new ExecuteDialogTask(dialog, onCompletion));
		}

		/// <summary>
		/// Dialog thread
		/// </summary>
		protected void DialogThread()
		{
			while (running_)			 
			{
				//Get a execute dialog task from the queue 
				ExecuteDialogTask task = (ExecuteDialogTask) 
									dialogQueue_.Dequeue(TimeSpan.FromSeconds(0.5));

				//Execute it if not null
				if (task != null)
				{
					// Re-enabled as each dialog starts, not when it is queued, so a cancel only
					// affects the dialog that was open at that moment.
					DialogManager.Enabled = true;
					task.Execute();
				}
				else
				{
					//Process any UI messages
					Application.DoEvents();
				}
			}
		}

		/// <summary>
		/// Specialised class for holding ExecuteDialogTask context information
		/// </summary>
		private class ExecuteDialogTask
		{
			POSDialog dialog_;
			ExecuteDialogComplete onCompletion_;

			/// <summary>
			/// Creates a new instance of this class
			/// </summary>
			/// <param name="dialog"></param>
			/// <param name="onCompletion"></param>
			public ExecuteDialogTask(POSDialog dialog, ExecuteDialogComplete onCompletion)
			{
				dialog_ = dialog;
				onCompletion_ = onCompletion;
			}

			/// <summary>
			/// Executes the dialog
			/// </summary>
			public void Execute()
			{
				// Stays "#FAILED" if setting up or running the form throws.
				POSDialogResult result = new POSDialogResult("#FAILED", null);

				try
				{
					using (BlankForm form = new BlankForm())
					{

						log_.LogDebug("Initialising Form");
						form.Initialise(dialog_);

						try
						{
							log_.LogDebug("Registering Form");
							DialogManager.RegisterForm(form);

							// Time out ?
							if (dialog_.Timeout != TimeSpan.MaxValue)
							{
								DialogManager.StartTimeout(dialog_.Timeout);
							}
							else
							{
								DialogManager.StopTimeout();
							}

							// Beep ?
							if (dialog_.BeepInfo != null)
							{
								DialogManager.StartBeep(dialog_.BeepInfo);
							}
							else
							{
								DialogManager.StopBeep();
							}

							log_.LogDebug("Dialog Opening");
							DialogManager.ExecuteForm(form);
							log_.LogDebug("Dialog Closed");

							result = form.Result;

						}
						finally
						{
							// Beep, timeout and registration are always undone, even if
							// ExecuteForm throws.
							DialogManager.StopBeep();
							DialogManager.StopTimeout();
							DialogManager.DeregisterForm(form);
						}
					}
				}
				catch(Exception e)
				{
					log_.LogError("Exception while executing dialog - {0}", e);
				}
				finally
				{
					//As per PP-512 send back "#ABORTED" when dialog is cancelled
					bool enabled = false;
					try
					{
						enabled = DialogManager.Enabled;
					}
					catch(Exception e)
					{
						log_.LogWarning("Received exception while getting disabled state - {0}",e);
					}

					try
					{
						if (enabled)
						{
							// The completion callback runs exactly once for each task, and any
							// exception it throws is logged rather than allowed to end the thread.
							onCompletion_(result);
						}
						else
						{
							onCompletion_(new POSDialogResult("#ABORTED", null));
						}
					}
					catch (Exception e)
					{
						log_.LogWarning("Exception detected in dialog completion - {0}", e);
					}
				}

				log_.LogDebug("Execute Dialog Task Complete");
			}
		}
	}
}
