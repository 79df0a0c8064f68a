/*
 * Loads two image lists from this form's embedded resources in the constructor and hands them out
 * through read-only properties.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
    /// <summary>
    /// Summary description for ImageForm.
    /// </summary>
    internal class ImageForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ImageList publicImageList_;
        /// <summary>
        /// Container that both image lists are created with, so they share its lifetime.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList publicIconList_;

        /// <summary>
        /// Builds both lists; the constructor must run before either property returns a non-null
        /// list.
        /// </summary>
        public ImageForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageForm));
            this.publicImageList_ = new System.Windows.Forms.ImageList(this.components);
            this.publicIconList_ = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // publicImageList_
            // 
            this.publicImageList_.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("publicImageList_.ImageStream")));
            this.publicImageList_.TransparentColor = System.Drawing.Color.Transparent;
            this.publicImageList_.Images.SetKeyName(0, "");
            this.publicImageList_.Images.SetKeyName(1, "");
            // 
            // publicIconList_
            // 
            this.publicIconList_.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("publicIconList_.ImageStream")));
            this.publicIconList_.TransparentColor = System.Drawing.Color.Transparent;
            this.publicIconList_.Images.SetKeyName(0, "");
            this.publicIconList_.Images.SetKeyName(1, "");
            this.publicIconList_.Images.SetKeyName(2, "");
            this.publicIconList_.Images.SetKeyName(3, "");
            this.publicIconList_.Images.SetKeyName(4, "");
            this.publicIconList_.Images.SetKeyName(5, "");
            // 
            // ImageForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(236, 134);
            this.Name = "ImageForm";
            this.Text = "ImageForm";
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Returns the same list on every call, so all callers share it; it holds two images whose
        /// keys are set to empty names, so look them up by index.
        /// </summary>
        public System.Windows.Forms.ImageList ImageList
        {
            get { return (publicImageList_); }
        }

        /// <summary>
        /// Follows the same shared-instance rule as ImageList; this list holds six images, reached
        /// by index 0 to 5.
        /// </summary>
        public System.Windows.Forms.ImageList IconList
        {
            get { return (publicIconList_); }
        }
    }
}
