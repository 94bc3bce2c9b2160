using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// The Help > About window: the product and the editor's version.
	/// </summary>
	internal class AboutForm : Form
	{
		private readonly Label lblVersion;

		public AboutForm()
		{
			PictureBox picImage = new PictureBox { Image = Properties.Resources.AboutImage, Location = new Point(12, 12), Size = new Size(64, 64), SizeMode = PictureBoxSizeMode.Zoom };
			Label lblProduct = new Label { Text = Properties.Resources.LannoRexUpdate, Location = new Point(88, 12), AutoSize = true, Font = new Font(Font.FontFamily, 12F, FontStyle.Bold) };
			lblVersion = new Label { Location = new Point(88, 44), AutoSize = true };
			Label lblEditor = new Label { Text = "Make Update: builds and publishes update packages.", Location = new Point(88, 68), AutoSize = true };
			Button btnOK = new Button { Text = "OK", Location = new Point(292, 104), Size = new Size(80, 26), DialogResult = DialogResult.OK };
			Controls.AddRange(new Control[] { picImage, lblProduct, lblVersion, lblEditor, btnOK });
			AcceptButton = CancelButton = btnOK;
			Text = "About " + Properties.Resources.LannoRexUpdate;
			ClientSize = new Size(384, 142);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			SoftwareVersion = GetType().Assembly.GetName().Version;
		}

		public Version SoftwareVersion
		{
			set { lblVersion.Text = string.Format(CultureInfo.CurrentCulture, "Version {0}", value); }
		}
	}
}
