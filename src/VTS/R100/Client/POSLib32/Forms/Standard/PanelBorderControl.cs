using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	/// <summary>
	/// Summary description for PanelBorderControl.
	/// </summary>
	internal class PanelBorderControl : System.Windows.Forms.UserControl
	{
		public PanelBorderControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitialiseComponent();

		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitialiseComponent()
		{
			this.Paint += new System.Windows.Forms.PaintEventHandler(OnPaint);
			this.TabStop = true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void OnPaint(object sender, PaintEventArgs e) 
		{
			// One pixel is taken off width and height because DrawRectangle covers the far edge,
			// so the full size would clip the right and bottom lines.
			Rectangle r = new Rectangle(0, 0, Width-1, Height-1);
			using (Pen pen = new Pen(Color.Black))
				e.Graphics.DrawRectangle(pen, r);
		}
	}
}
