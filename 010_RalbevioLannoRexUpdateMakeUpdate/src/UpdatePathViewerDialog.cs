/*
 * Shows the chain of updates that would run for one entry of an update directory list. The info
 * label names that entry's version, and the close button serves as both accept and cancel button,
 * so Enter and Escape also close the dialog.
 */
using System.Globalization;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// A dialog that shows the path of updates that will run.
	/// </summary>
	internal partial class UpdatePathViewerDialog : System.Windows.Forms.Form
	{
		public UpdatePathViewerDialog(UpdateDirectoryList list, int updateIndex)
		{
			InitializeComponent();
			this.AcceptButton = this.btnClose;
			this.CancelButton = this.btnClose;

			// The label's designer text serves as a format string, and the selected update's
			// version fills its first placeholder.
			lblInfo.Text = string.Format(CultureInfo.CurrentCulture, lblInfo.Text, list.GetUpdateAt(updateIndex).Version);
			updatePathDisplay.ShowUpdates(list, updateIndex);
			btnClose.Focus();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
