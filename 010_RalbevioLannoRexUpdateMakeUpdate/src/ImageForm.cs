using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// A popup showing an image at full size; a click on it or outside it closes it.
	/// </summary>
	class ImageForm : PopupForm
	{
		public ImageForm(Image image)
		{
			PictureBox picture = new PictureBox { Image = image, Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.AutoSize };
			picture.Click += delegate { Close(); };
			Controls.Add(picture);
			ClientSize = image.Size;
		}
	}
}
