/*
 * Silver WinForms form with no controls that loads two image lists from its embedded resources and
 * exposes them as public fields.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Management {
	class UtilityForm : Form {

		private System.ComponentModel.IContainer components;
		public System.Windows.Forms.ImageList LogoImage;
		public System.Windows.Forms.ImageList ImageBlocks;

		public UtilityForm() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					// Also frees both image lists, because each was created inside this container.
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UtilityForm));
			this.LogoImage = new System.Windows.Forms.ImageList(this.components);
			this.ImageBlocks = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// LogoImage
			// 
			this.LogoImage.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("LogoImage.ImageStream")));
			this.LogoImage.TransparentColor = System.Drawing.Color.Transparent;
			this.LogoImage.Images.SetKeyName(0, "");
			this.LogoImage.Images.SetKeyName(1, "");
			// 
			// ImageBlocks
			// 
			this.ImageBlocks.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageBlocks.ImageStream")));
			this.ImageBlocks.TransparentColor = System.Drawing.Color.Transparent;
			this.ImageBlocks.Images.SetKeyName(0, "");
			this.ImageBlocks.Images.SetKeyName(1, "");
			// 
			// UtilityForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Silver;
			this.ClientSize = new System.Drawing.Size(292, 266);
			this.Name = "UtilityForm";
			this.Text = "UtilityForm";
			this.ResumeLayout(false);

		}
	}
}
