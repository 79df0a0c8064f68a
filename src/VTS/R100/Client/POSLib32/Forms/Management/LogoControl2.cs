/*
 * Draws a logo strip from two pairs of picture boxes, a normal left image and background plus
 * flash versions of each, and makes it flash by swapping between the pairs. Load hides the flash
 * pair. Resize lays out the normal pair and copies its positions and widths onto the flash pair,
 * and StartFlash and EndFlash toggle visibility. The showLeft_ field, set by Resize, tells the
 * flash methods whether the left image is currently shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management
{
    /// <summary>
    /// Logo strip with a left image and a background image that can flash.
    /// </summary>
    internal class LogoControl2 : UserControl, IFlashable
    {
        private System.ComponentModel.Container components = null;
        private PictureBox backgroundImage_ = new PictureBox();
        private PictureBox leftImage_ = new PictureBox(), flashbackgroundImage_ = new PictureBox(), flashleftImage_ = new PictureBox();
        private Boolean showLeft_ = true;

        public LogoControl2(Image backgroundImage, Image leftImage, Image flashBackgroundImage, Image flashLeftImage)
        {
            InitializeComponent();

            backgroundImage_.BackgroundImage = backgroundImage;
            backgroundImage_.Size = backgroundImage.Size;
            backgroundImage_.SizeMode = PictureBoxSizeMode.Normal;

            leftImage_.Image = leftImage;
            leftImage_.Size = leftImage.Size;
            leftImage_.SizeMode = PictureBoxSizeMode.Normal;

            //Flash
            flashbackgroundImage_.BackgroundImage = flashBackgroundImage;
            flashbackgroundImage_.Size = flashBackgroundImage.Size;
            flashbackgroundImage_.SizeMode = PictureBoxSizeMode.Normal;

            flashleftImage_.Image = flashLeftImage;
            flashleftImage_.Size = flashLeftImage.Size;
            flashleftImage_.SizeMode = PictureBoxSizeMode.Normal;

            Controls.Add(leftImage_);
            Controls.Add(backgroundImage_);

            Controls.Add(flashleftImage_);
            Controls.Add(flashbackgroundImage_);

            // Backgrounds go behind the other boxes so the left images draw on top wherever they
            // overlap, as they do before the first Resize when every box sits at Left 0.
            backgroundImage_.SendToBack();
            flashbackgroundImage_.SendToBack();

            // Initial size: the height is the taller of the left and background images and the
            // width is their sum, so 120x40 and 300x50 give 420x50.
            Height = leftImage_.Height;
            if (backgroundImage_.Height > Height)
            {
                Height = backgroundImage_.Height;
            }

            Width = leftImage_.Width + backgroundImage_.Width;



        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        public void StartFlash()
        {
            backgroundImage_.Visible = false;
            flashbackgroundImage_.Visible = true;

            if (showLeft_)
            {
                leftImage_.Visible = false;
                flashleftImage_.Visible = true;

            }
        }

        public void EndFlash()
        {
            flashbackgroundImage_.Visible = false;
            backgroundImage_.Visible = true;

            if (showLeft_)
            {
                flashleftImage_.Visible = false;
                leftImage_.Visible = true;
            }
        }

        private void InitializeComponent()
        {
            this.Name = "LogoControl2";
            this.Resize += new System.EventHandler(this.LogoControl2_Resize);
            this.Load += new System.EventHandler(this.LogoControl2_Load);
        }

        private void LogoControl2_Resize(object sender, EventArgs e)
        {

            // Example: ClientSize.Width 400 with a 120-pixel left image puts the background at
            // Left 120 with width 280; at width 100 the left image is hidden and the background
            // spans 0 to 100.
            if (ClientSize.Width >= leftImage_.Width)
            {
                leftImage_.Visible = true;
                backgroundImage_.Left = leftImage_.Width;
                backgroundImage_.Width = ClientSize.Width - leftImage_.Width;
                showLeft_ = true;
            }
            else
            {
                leftImage_.Visible = false;
                backgroundImage_.Left = 0;
                backgroundImage_.Width = ClientSize.Width;
                showLeft_ = false;
            }

            // Mirror the layout so the flash boxes cover exactly the same area when StartFlash
            // makes them visible.
            flashbackgroundImage_.Width = backgroundImage_.Width;
            flashleftImage_.Width = leftImage_.Width;

            flashbackgroundImage_.Left = backgroundImage_.Left;
            flashleftImage_.Left = leftImage_.Left;

        }

        /// <summary>
        /// The flash boxes start hidden; only StartFlash shows them.
        /// </summary>
        private void LogoControl2_Load(object sender, EventArgs e)
        {
            flashbackgroundImage_.Visible = false;
            flashleftImage_.Visible = false;
        }

    }
}
