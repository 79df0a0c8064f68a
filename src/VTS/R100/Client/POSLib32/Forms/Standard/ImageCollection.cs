using System.Drawing;

using POSTypes = Galsabex.Payments.VTS.R100.POSTypes;

namespace Galsabex.Payments.VTS.R100.Client.POSLib32.Forms.Standard
{
	/// <summary>
	/// The images shared by the dialog controls, read once from ImageForm's resources: its image
	/// list holds the up and down arrows, and its icon list the validation warning followed by the
	/// dialog icons in IconType order.
	/// </summary>
	internal abstract class ImageCollection
	{
		private static ImageForm imageForm_ = null;

		private static ImageForm Form
		{
			get
			{
				lock (typeof(ImageCollection))
				{
					if (imageForm_ == null)
					{
						imageForm_ = new ImageForm();
					}
					return imageForm_;
				}
			}
		}

		public static Image UpArrow
		{
			get { return Form.ImageList.Images[0]; }
		}

		public static Image DownArrow
		{
			get { return Form.ImageList.Images[1]; }
		}

		public static Image ValidationWarning
		{
			get { return Form.IconList.Images[0]; }
		}

		public static Image Cross
		{
			get { return Form.IconList.Images[(int)POSTypes.IconType.Cross]; }
		}

		public static Image Exclamation
		{
			get { return Form.IconList.Images[(int)POSTypes.IconType.Exclamation]; }
		}

		public static Image Information
		{
			get { return Form.IconList.Images[(int)POSTypes.IconType.Information]; }
		}

		public static Image Question
		{
			get { return Form.IconList.Images[(int)POSTypes.IconType.Question]; }
		}

		public static Image Tick
		{
			get { return Form.IconList.Images[(int)POSTypes.IconType.Tick]; }
		}
	}
}
