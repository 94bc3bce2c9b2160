using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Asks whether to overwrite a location's "no update" data that someone else changed meanwhile.
	/// </summary>
	internal class GlobalDataConcurrencyErrorForm : ErrorInfoDialog
	{
		public GlobalDataConcurrencyErrorForm()
		{
			MainText = "The \"no updates available\" text at this location was changed since it was loaded.";
			DetailsText = "Someone else changed it meanwhile. Replace it with your text?";
			Button1.Text = "&Replace";
			Button1.DialogResult = DialogResult.Yes;
			Button1.Visible = true;
			Button2.Text = "&Keep theirs";
			Button2.DialogResult = DialogResult.No;
			Button2.IsCancel = true;
			Button2.Visible = true;
			Button3.Visible = false;
			Image = Properties.Resources.Warning32;
		}
	}
}
