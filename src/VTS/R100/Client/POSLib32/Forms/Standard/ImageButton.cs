using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	/// <summary>
	/// Owner-drawn button that paints its image centred. While the mouse is held down the
	/// background is light grey, the image shifts one pixel right and down, and a black border is
	/// drawn.
	/// </summary>
	internal class ImageButton : UserControl
	{	
		public ImageButton ()
		{
			InitialiseComponent ( 24, 24 );
		}
		public ImageButton ( int width, int height )
		{
			InitialiseComponent ( width, height );
		}
		// Prevent flicker by using an off-screen graphics object on which to draw and then to write the
		// entire bitmap at once to the screen
		private Bitmap offscreenBitmap_ = null;
		protected override void Dispose ( bool disposing )
		{
			if ( offscreenBitmap_ != null )
			{
				offscreenBitmap_.Dispose ();
			}
			base.Dispose ( disposing );
		}

		private void InitialiseComponent ( int width, int height )
		{
			bPushed_ = false;
			this.Size = new Size ( width, height );
		}
		/// <summary>
		/// Uses the colour of the top-left pixel as the transparent colour, so the image's corner
		/// must be background.
		/// </summary>
		private Color BackgroundImageColor ( Image image )
		{
			Bitmap lBitmap = null;
			try
			{
				lBitmap = new Bitmap ( image );
				return lBitmap.GetPixel ( 0, 0 );
			}
			finally
			{
				lBitmap.Dispose ();
			}
		}
		protected override void OnPaint ( PaintEventArgs e ) 
		{
			// Prevent flicker by using an off-screen graphics object on which to draw and then to write the
			// entire bitmap at once to the screen
			if ( offscreenBitmap_ == null )
			{
				// The off-screen bitmap is made at the client size of the first paint and kept.
				// Later resizes do not recreate it.
				offscreenBitmap_ = new Bitmap ( this.ClientSize.Width, this.ClientSize.Height );
			}

			Graphics lGraphics = Graphics.FromImage ( offscreenBitmap_ );
			lGraphics.Clear ( this.BackColor );

			// Button border is (for neatness ) similar to label border
			// Colour, reflecting up / down state
			Rectangle lDestination;

			Brush lButtonBackground;
			if ( !bPushed_ )
			{
				lButtonBackground = new SolidBrush ( Parent.BackColor );
			}
			else
			{
				lButtonBackground = new SolidBrush ( Color.LightGray );
			} 
			// Do not draw when the same as the background
			if ( ( image_ == null ) || ( ( ClientRectangle.Height != image_.Height ) && 
				( ClientRectangle.Width != image_.Width ) ) )
			{
				lGraphics.FillRectangle ( lButtonBackground, ClientRectangle );

				// But draw outlines
				Rectangle border = ClientRectangle;
				// One less in each direction keeps DrawRectangle's right and bottom edges inside
				// the client area.
				border.Width -= 1;
				border.Height -= 1;
				lGraphics.DrawRectangle ( new Pen ( Parent.BackColor ), border );
			} 

			if ( image_ != null )
			{
				// Example: a 24x24 button with a 16x16 image draws at 4,4, or at 5,5 when pushed.
				int xOff = ( Width - image_.Width ) / 2;
				int yOff = ( Height - image_.Height ) / 2;
				if ( !bPushed_ )
				{
					lDestination = new Rectangle ( xOff, yOff, image_.Width, image_.Height );
				}
				else
				{
					lDestination = new Rectangle ( xOff + 1, yOff + 1, image_.Width, image_.Height );
				}

				ImageAttributes ia = new ImageAttributes ();
				// Giving the same colour as both the low and the high key makes only that exact
				// colour transparent.
				ia.SetColorKey ( BackgroundImageColor ( image_ ), BackgroundImageColor ( image_ ) );
				lGraphics.DrawImage ( image_, 
					lDestination,
					0, 0, image_.Width, image_.Height,
					GraphicsUnit.Pixel, ia );
			}

			if ( bPushed_ )
			{
				// Draw border-
				Rectangle border = ClientRectangle;
				border.Width -= 1;
				border.Height -= 1;
				lGraphics.DrawRectangle ( new Pen ( Color.Black ), border );
			}
			lGraphics.Dispose ();
			e.Graphics.DrawImage ( offscreenBitmap_, 0, 0 );
			base.OnPaint ( e );
		}

		/// <summary>
		/// The pushed look lasts until OnMouseUp. Invalidate forces a repaint so the state shows at
		/// once.
		/// </summary>
		protected override void OnMouseDown ( MouseEventArgs e )
		{
			bPushed_ = true;
			Invalidate ();
			base.OnMouseDown ( e );
		}
		
		protected override void OnMouseUp ( MouseEventArgs e )
		{
			bPushed_ = false;
			Invalidate ();
			base.OnMouseUp ( e );
		}
		public Image Image
		{
			get { return this.image_; }
			set { this.image_ = value; }
		}
		private Image image_;
		private bool bPushed_ = false;
	}
}
