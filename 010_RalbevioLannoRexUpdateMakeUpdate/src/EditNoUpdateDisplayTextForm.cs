using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Edits the text a location shows when no update is available (the plain text; rich text and
	/// translations are kept).
	/// </summary>
	internal class EditNoUpdateDisplayTextForm : Form
	{
		private readonly TextBox txtText = new TextBox();
		private UpdateDirectoryGlobalData mGlobalData;

		public EditNoUpdateDisplayTextForm(UpdateProject project, PublishLocation location, UpdateDirectoryGlobalData globalData)
		{
			mGlobalData = globalData;
			Text = "No Updates Available Text";
			ClientSize = new Size(420, 200);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			Label lblInfo = new Label { Text = "Text shown at " + location.GetShortDisplayText() + " when no update is available:", Location = new Point(8, 8), Size = new Size(404, 30) };
			txtText.SetBounds(8, 40, 404, 110);
			txtText.Multiline = true;
			txtText.ScrollBars = ScrollBars.Vertical;
			txtText.Text = globalData == null ? string.Empty : globalData.PlainNoUpdateDisplayText;
			Button btnOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(256, 164) };
			Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(337, 164) };
			btnOK.Click += btnOK_Click;
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { lblInfo, txtText, btnOK, btnCancel });
		}

		/// <summary>The data with the edited text.</summary>
		public UpdateDirectoryGlobalData GlobalData
		{
			get { return mGlobalData; }
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			UpdateDirectoryGlobalData old = mGlobalData;
			if (old == null || old.PlainNoUpdateDisplayText != txtText.Text)
				mGlobalData = new UpdateDirectoryGlobalData(old == null ? Guid.Empty : old.ApplicationId, txtText.Text,
					old == null ? null : old.TranslatedPlainNoUpdateDisplayTexts, old == null ? null : old.RichNoUpdateDisplayText,
					old == null ? null : old.TranslatedRichNoUpdateDisplayTexts);
		}
	}
}
