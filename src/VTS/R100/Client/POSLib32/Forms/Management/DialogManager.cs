using System;
using System.Drawing;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using Galsabex.Payments.Core.Logging;
using Galsabex.Payments.VTS.R100.POSTypes;
using Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management
{
	/// <summary>
	/// Shows the library's dialog forms one at a time: scaled, with the logo strip on top, at the
	/// configured place on the screen and, when focus is forced, kept in front. The registered
	/// form is the open dialog; it is closed when its timeout runs out, when the manager is
	/// disabled (a cancelled dialog) or when the manager is initialised again.
	/// </summary>
	internal abstract class DialogManager
	{
		#region Initialisation

		/// <summary>
		/// Takes the display settings; any dialog still open is closed first.
		/// </summary>
		public static void Initialise(double scale, bool useTouchscreen, bool forceFocus,
			HorizontalLocation xPosition, VerticalLocation yPosition)
		{
			CloseRegisteredForm();
			lock (lock_)
			{
				scale_ = scale;
				useTouchscreen_ = useTouchscreen;
				forceFocus_ = forceFocus;
				xPosition_ = xPosition;
				yPosition_ = yPosition;
			}
		}

		/// <summary>
		/// Closes any open dialog and stops its timeout and beeps.
		/// </summary>
		public static void Finalise()
		{
			StopTimeout();
			StopBeep();
			CloseRegisteredForm();
		}

		#endregion Initialisation

		#region Properties

		/// <summary>
		/// While false no dialog is shown; setting it false closes the open dialog.
		/// </summary>
		public static bool Enabled
		{
			get { return enabled_; }
			set
			{
				enabled_ = value;
				if (!value)
				{
					CloseRegisteredForm();
				}
			}
		}

		/// <summary>
		/// The narrowest content width of a dialog form, before scaling.
		/// </summary>
		public static int MinimumWidth
		{
			get { return 240; }
		}

		#endregion Properties

		#region Form registration and execution

		public static void RegisterForm(Form form)
		{
			lock (lock_)
			{
				registeredForm_ = form;
				closeRequested_ = false;
			}
		}

		public static void DeregisterForm(Form form)
		{
			lock (lock_)
			{
				if (registeredForm_ == form)
				{
					registeredForm_ = null;
					closeRequested_ = false;
				}
			}
		}

		/// <summary>
		/// Shows the form modally and returns its DialogResult; a form shown while the manager is
		/// disabled returns Abort without being shown.
		/// </summary>
		public static DialogResult ExecuteForm(Form form)
		{
			if (!enabled_)
			{
				return DialogResult.Abort;
			}

			if (useTouchscreen_)
			{
				AddKeyPad(form);
			}
			ScaleForm(form);
			AddLogo(form);
			PositionForm(form);

			form.TopMost = forceFocus_;
			if (forceFocus_)
			{
				form.Deactivate += new EventHandler(OnFormDeactivate);
			}
			// A close asked for before the window existed is carried out once it is shown.
			form.Shown += new EventHandler(OnFormShown);

			return form.ShowDialog();
		}

		/// <summary>
		/// Scales the form, its controls and their fonts by the configured factor.
		/// </summary>
		public static void ScaleForm(Form form)
		{
			float scale = (float)scale_;
			if (scale == 1.0F || scale <= 0.0F)
			{
				return;
			}
			// The scaling is done here once; the form must not scale itself again for its larger
			// font when it loads.
			form.AutoScaleMode = AutoScaleMode.None;
			System.Collections.ArrayList controls = new System.Collections.ArrayList();
			System.Collections.ArrayList fonts = new System.Collections.ArrayList();
			CollectFonts(form, controls, fonts);
			for (int i = 0; i < controls.Count; i++)
			{
				Font font = (Font)fonts[i];
				((Control)controls[i]).Font = new Font(font.FontFamily, font.Size * scale, font.Style);
			}
			form.Scale(new SizeF(scale, scale));
		}

		/// <summary>
		/// Puts the logo strip across the top of the form, moving the rest of it down.
		/// </summary>
		public static void AddLogo(Form form)
		{
			UtilityForm images = Images;
			LogoControl2 logo = new LogoControl2(images.ImageBlocks.Images[0], images.LogoImage.Images[0],
				images.ImageBlocks.Images[1], images.LogoImage.Images[1]);
			foreach (Control control in form.Controls)
			{
				control.Top += logo.Height;
			}
			form.ClientSize = new Size(form.ClientSize.Width, form.ClientSize.Height + logo.Height);
			logo.Location = new Point(0, 0);
			logo.Width = form.ClientSize.Width;
			logo.TabStop = false;
			form.Controls.Add(logo);
			lock (lock_)
			{
				logos_[form] = logo;
			}
			form.Disposed += new EventHandler(OnFormDisposed);
		}

		/// <summary>
		/// Places the form in the screen's working area; a Default location keeps the form's own
		/// coordinate on that axis.
		/// </summary>
		public static void PositionForm(Form form)
		{
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			int x = form.Left;
			int y = form.Top;
			switch (xPosition_)
			{
				case HorizontalLocation.Left:
					x = area.Left;
					break;
				case HorizontalLocation.Center:
					x = area.Left + (area.Width - form.Width) / 2;
					break;
				case HorizontalLocation.Right:
					x = area.Right - form.Width;
					break;
			}
			switch (yPosition_)
			{
				case VerticalLocation.Top:
					y = area.Top;
					break;
				case VerticalLocation.Center:
					y = area.Top + (area.Height - form.Height) / 2;
					break;
				case VerticalLocation.Bottom:
					y = area.Bottom - form.Height;
					break;
			}
			form.StartPosition = FormStartPosition.Manual;
			form.Location = new Point(x, y);
		}

		#endregion Form registration and execution

		#region Timeout

		/// <summary>
		/// Closes the registered form when the time is up; a time of zero or less, or too long for
		/// a timer, means no timeout.
		/// </summary>
		public static void StartTimeout(TimeSpan timeout)
		{
			StopTimeout();
			if (timeout > TimeSpan.Zero && timeout.TotalMilliseconds < uint.MaxValue - 1)
			{
				lock (lock_)
				{
					timeoutTimer_ = new System.Threading.Timer(new TimerCallback(OnTimeout), registeredForm_, timeout, TimeSpan.FromMilliseconds(-1));
				}
			}
		}

		public static void StopTimeout()
		{
			lock (lock_)
			{
				if (timeoutTimer_ != null)
				{
					timeoutTimer_.Dispose();
					timeoutTimer_ = null;
				}
			}
		}

		private static void OnTimeout(object form)
		{
			log_.LogDebug("Dialog timed out");
			lock (lock_)
			{
				if (form != registeredForm_)
				{
					return;
				}
			}
			CloseRegisteredForm();
		}

		#endregion Timeout

		#region Beep

		/// <summary>
		/// Beeps NumBeeps times, BeepInterval apart, after InitialWait, flashing the logo with
		/// each beep.
		/// </summary>
		public static void StartBeep(BeepInfo beepInfo)
		{
			StopBeep();
			if (beepInfo == null || beepInfo.NumBeeps <= 0)
			{
				return;
			}
			ManualResetEvent stop = new ManualResetEvent(false);
			lock (lock_)
			{
				beepStop_ = stop;
			}
			Thread thread = new Thread(delegate()
			{
				TimeSpan wait = beepInfo.InitialWait;
				for (int i = 0; i < beepInfo.NumBeeps; i++)
				{
					if (stop.WaitOne(wait > TimeSpan.Zero ? wait : TimeSpan.Zero, false))
					{
						break;
					}
					SystemSounds.Beep.Play();
					Flash(true);
					stop.WaitOne(FlashTime, false);
					Flash(false);
					wait = beepInfo.BeepInterval - FlashTime;
				}
			});
			thread.IsBackground = true;
			thread.Name = "DialogBeep";
			thread.Start();
		}

		public static void StopBeep()
		{
			lock (lock_)
			{
				if (beepStop_ != null)
				{
					beepStop_.Set();
					beepStop_ = null;
				}
			}
		}

		private static void Flash(bool on)
		{
			Form form;
			IFlashable logo;
			lock (lock_)
			{
				form = registeredForm_;
				logo = form == null ? null : logos_[form] as IFlashable;
			}
			if (logo != null && form.IsHandleCreated)
			{
				try
				{
					form.BeginInvoke(on ? new MethodInvoker(logo.StartFlash) : new MethodInvoker(logo.EndFlash));
				}
				catch (InvalidOperationException)
				{
					// The form closed in between.
				}
			}
		}

		#endregion Beep

		#region Private helpers

		/// <summary>
		/// Closes the registered form on its own thread, or as soon as it is shown.
		/// </summary>
		private static void CloseRegisteredForm()
		{
			Form form;
			lock (lock_)
			{
				form = registeredForm_;
				if (form == null)
				{
					return;
				}
				closeRequested_ = true;
			}
			try
			{
				if (form.IsHandleCreated)
				{
					form.BeginInvoke(new MethodInvoker(form.Close));
				}
			}
			catch (InvalidOperationException)
			{
				// The form closed in between.
			}
		}

		private static void OnFormShown(object sender, EventArgs e)
		{
			bool close;
			lock (lock_)
			{
				close = closeRequested_ && sender == registeredForm_;
			}
			if (close)
			{
				((Form)sender).Close();
			}
		}

		private static void OnFormDeactivate(object sender, EventArgs e)
		{
			Form form = (Form)sender;
			if (form.Visible)
			{
				form.BeginInvoke(new MethodInvoker(form.Activate));
			}
		}

		private static void OnFormDisposed(object sender, EventArgs e)
		{
			lock (lock_)
			{
				logos_.Remove(sender);
			}
		}

		/// <summary>
		/// Gives a form with a text field a keypad to its right, which types into that field.
		/// </summary>
		private static void AddKeyPad(Form form)
		{
			TextBox textBox = TextInputManager.FindTextBox(form, false);
			if (textBox == null)
			{
				return;
			}
			bool allowFullKeyboard = TextInputManager.FindTextBox(form, true) != null;
			KeyPadControl keyPad = new KeyPadControl(new TextInputManager(form), form, allowFullKeyboard);
			keyPad.Location = new Point(form.ClientSize.Width, 10);
			form.ClientSize = new Size(form.ClientSize.Width + keyPad.Width + 10,
				Math.Max(form.ClientSize.Height, keyPad.Height + 20));
			form.Controls.Add(keyPad);
		}

		private static void CollectFonts(Control control, System.Collections.ArrayList controls, System.Collections.ArrayList fonts)
		{
			controls.Add(control);
			fonts.Add(control.Font);
			foreach (Control child in control.Controls)
			{
				CollectFonts(child, controls, fonts);
			}
		}

		private static UtilityForm Images
		{
			get
			{
				lock (lock_)
				{
					if (images_ == null)
					{
						images_ = new UtilityForm();
					}
					return images_;
				}
			}
		}

		#endregion Private helpers

		#region Private data

		private static readonly object lock_ = new object();
		private static readonly TimeSpan FlashTime = TimeSpan.FromMilliseconds(200);
		private static Logger log_ = new Logger();

		private static double scale_ = 1.0;
		private static bool useTouchscreen_ = false;
		private static bool forceFocus_ = true;
		private static HorizontalLocation xPosition_ = HorizontalLocation.Center;
		private static VerticalLocation yPosition_ = VerticalLocation.Center;

		private static volatile bool enabled_ = true;
		private static Form registeredForm_ = null;
		private static bool closeRequested_ = false;
		private static System.Threading.Timer timeoutTimer_ = null;
		private static ManualResetEvent beepStop_ = null;
		private static System.Collections.Hashtable logos_ = new System.Collections.Hashtable();
		private static UtilityForm images_ = null;

		#endregion Private data
	}
}
