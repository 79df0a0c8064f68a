/*
 * Prompt area of a POS dialog: one label with the prompt text and, for table and message dialogs,
 * an icon to its right. The constructor records the text, alignment and icon type. Initialise,
 * given the final width, measures the text to size the label and the control, and only then adds
 * the icon.
 */
using System.Drawing;
using System.Windows.Forms;

using POSTypes = Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
   internal class PromptControl : ContentControl
   {
   #region Constructors
		public PromptControl ( POSTypes.POSDialog dialog, Font promptFont )
      {
         this.Font = promptFont;

         // Setup the prompt field
         label_ = new Label ();
         label_.Font = promptFont;
         label_.TextAlign = FormUtilities.ConvertAlignment ( dialog.Prompt.Alignment );
         label_.Text = dialog.Prompt.PromptText;
         label_.UseCompatibleTextRendering = true;
         this.Controls.Add ( label_ );

         this.TabStop = false;

         // Only these two dialog types carry an icon; any other keeps IconType.None. The casts
         // rely on DialogType naming the object's actual type.
         switch ( dialog.DialogType )
         {
            case "POSTableDialog":
               POSTypes.POSTableDialog tableDialog = ( POSTypes.POSTableDialog ) dialog;   
               icon_ = tableDialog.IconType;
               break;

            case "POSMessageDialog":
               POSTypes.POSMessageDialog msgDialog = ( POSTypes.POSMessageDialog ) dialog;
               icon_ = msgDialog.IconType;
               break;
         }

      }
   #endregion

   #region Public Methods
      public override int GetPreferredWidth ()
      {
         // A fixed 240 pixels, whatever the prompt length.
         return this.defaultWidth_;
      }

      public override void Initialise ( int width )
      {
         if ( icon_ != POSTypes.IconType.None )
         {
            // Every icon is sized like the Cross image; with a width of 240 and a 32-pixel icon,
            // the label gets 198.
            int picWidth = ImageCollection.Cross.Width;
            this.label_.Width = width - picWidth - 10;

            Graphics g = label_.CreateGraphics ();

			// Measuring at the label width counts wrapped lines; truncating and adding one covers
			// the fractional pixel.
			SizeF text = g.MeasureString ( this.label_.Text, this.Font, label_.Width );
            g.Dispose ();
            label_.Height = ( (int) text.Height ) + 1;

            int picHeight = ImageCollection.Cross.Height;
            // The control takes the height of the taller of icon and text.
            if ( picHeight > label_.Height )
            {
               this.Height = picHeight;
            }
            else
            {
               this.Height = label_.Height;
            }

            PictureBox pic = new PictureBox ();
            // An icon type not listed here leaves the picture box empty.
            switch ( icon_ )
			{
                case POSTypes.IconType.Cross:
                  pic.Image = ImageCollection.Cross;
                  break;
                case POSTypes.IconType.Exclamation:
                  pic.Image = ImageCollection.Exclamation;
                  break;
                case POSTypes.IconType.Information:
                  pic.Image = ImageCollection.Information;
                  break;
                case POSTypes.IconType.Question:
                  pic.Image = ImageCollection.Question;
                  break;
                case POSTypes.IconType.Tick:
                  pic.Image = ImageCollection.Tick;
                  break;
            }
            pic.Size = new Size ( picWidth, picHeight );
            pic.SizeMode = PictureBoxSizeMode.StretchImage;
            // Placed 10 pixels right of the label, matching the gap taken off its width.
            pic.Location = new Point ( label_.Width + 10, 0 );

            Controls.Add ( pic );

         }
         else
         {
            Graphics g = label_.CreateGraphics ();
            // Here the text is wrapped at 200 pixels, independent of the width the label then
            // receives.
            SizeF text = g.MeasureString ( label_.Text, this.Font, 200 );
            g.Dispose ();
            label_.Height = ( (int) text.Height ) + 1;
            this.Height = label_.Height;
            label_.Width = width;
         }

         this.Width = width;
         this.TabStop = false;

      }
   #endregion

   #region Fields
      private Label label_;
      private int defaultWidth_ = 240;
      private POSTypes.IconType icon_ = POSTypes.IconType.None;
   #endregion
   }
}
