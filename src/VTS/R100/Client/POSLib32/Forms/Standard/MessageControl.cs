/*
 * Shows an optional progress bar inside a dialog data control, advanced by a one-second timer
 * while the dialog asks for a progress indicator; otherwise the control collapses to zero size.
 * The barVisible flag gates each tick and is cleared when the bar or the control is disposed.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	internal class MessageControl : DataControl
	{
		private bool barVisible;
		private ProgressBar progressBar_;
		private Timer timer_;

		public MessageControl(POSMessageDialog dialog, Font dataFont)
		{
			InitialiseComponent(dataFont);
			barVisible = dialog.UseProgressIndicator;

			if (!dialog.UseProgressIndicator)
			{
				progressBar_.Visible = false;
				Height = 0;
				Width = 0;	
			}
			else
			{
				progressBar_.Visible = true;
			}
		}

		public override ArrayList GetResultData()
		{
			return null;
		}

		public override void Initialise(int width)
		{
			if (barVisible) 
			{
				// Centres the bar using the control's Width before it is widened to the given
				// width; for example width 300 with a 200-pixel control gives x = 150 - 100 = 50.
				progressBar_.Location = new Point(((width/2) - (Width/2)), 0);
				Width = width;
			}
		}

		public override int GetPreferredWidth()
		{
			return progressBar_.Width;
		}


		public override bool ValidateControl()
		{
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			if(timer_ != null)
			{
				timer_.Enabled = false;
				timer_.Dispose();
				timer_ = null;
			}

			barVisible = false;
			base.Dispose (disposing);
		}

		private void InitialiseComponent(Font dataFont)
		{
			this.Font = dataFont;
			
			progressBar_ = new ProgressBar();
			timer_ = new Timer();

			this.timer_.Tick += new System.EventHandler(this.timer_Tick);

			// Progress bar
			this.progressBar_.Location = new Point(0,0);
			this.progressBar_.Size = new System.Drawing.Size(200,24);
			this.progressBar_.Minimum = 0;
			this.progressBar_.Maximum = 100;
			this.progressBar_.Visible = true;
			this.progressBar_.Disposed +=new EventHandler(progressBar_Disposed);

			this.timer_.Enabled = true;
			this.timer_.Interval = 1000; // update the progressbar every second
			this.Controls.Add(this.progressBar_);
			Size = new System.Drawing.Size(200, 24);
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			if (barVisible) 
			{
				// Each tick adds 10 on the 0 to 100 range, so the bar fills in ten seconds and
				// then wraps to 0; the step must divide the range evenly, because Value is reset
				// only on exact equality and setting it above Maximum throws.
				progressBar_.Value += 10;
				if (progressBar_.Value == progressBar_.Maximum) 
					progressBar_.Value = progressBar_.Minimum;
			}
		}

		private void progressBar_Disposed(object sender, EventArgs e)
		{
			barVisible = false;
		}
	}
}
