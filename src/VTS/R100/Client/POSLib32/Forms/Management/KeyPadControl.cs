/*
 * Builds a fixed three-by-four on-screen keypad whose buttons forward digits, a delete and a
 * keyboard request to the ITextController passed in; the control paints its own background with a
 * brush made from the parent form's colour.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management
{
	/// <summary>
	/// Summary description for KeyPadControl.
	/// </summary>
	internal class KeyPadControl : UserControl
	{
		private Brush brush_ = null;
		private ITextController textController_ = null;

		public KeyPadControl(ITextController controller, Form parent, bool allowFullKeyboard)
		{
			brush_ = new SolidBrush(parent.BackColor);
			textController_ = controller;

			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			string[] texts = new string[] { "7", "8", "9", "4", "5", "6", "1", "2", "3", "0", "ABC", "<<" };
			for(int i = 0; i < 12; i++)
			{
				Button button = new Button();
				// Button i sits in row i/3 and column i%3 on a 32-pixel pitch with a 2-pixel
				// margin; for example i=10 ("ABC") lands at Top 98, Left 34.
				button.Top = (i/3)*32+2;
				button.Left = (i%3)*32+2;
				button.Width = 30;
				button.Height = 30;
				button.Text = texts[i];
				button.Font = Forms.Standard.FontCollection.StandardFont;
				if(button.Text == "ABC" && allowFullKeyboard == false)
				{
					button.Enabled = false;
				}
				button.Click += new System.EventHandler(this.btn_Click);
				button.TabStop = false;
				this.Controls.Add(button);

			}

			this.TabStop = false;
			this.Height = 4*32+4;
			this.Width = 3*32+4;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Paint += new PaintEventHandler(this.OnPaint);
		}
		#endregion

		private void OnPaint(object sender, PaintEventArgs e)
		{
			e.Graphics.FillRectangle(brush_, new Rectangle(0, 0, this.Width, this.Height));
		}

		private void btn_Click(object sender, EventArgs e)
		{
			// The button's caption alone decides the action, so changing a caption in texts also
			// changes what that key does.
			if(((Button) sender).Text == "<<")
			{
				textController_.DeleteChar();
			}
			else if(((Button) sender).Text == "ABC")
			{
				textController_.ExecuteKeyboard();
			}
			else
			{
				textController_.AddText(((Button) sender).Text);
			}
		}
	}
}
