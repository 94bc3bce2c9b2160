using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	/// <summary>
	/// Edits the listed updates selected at a publish location: summary, custom data, test and
	/// chaining flags of one update; removes (or keeps) the selected updates.
	/// </summary>
	internal class DirectoryUpdateEditor : UserControl
	{
		private readonly Label lblVersion = new Label();
		private readonly TextBox txtSummary = new TextBox();
		private readonly TextBox txtCustomData = new TextBox();
		private readonly CheckBox chkIsTest = new CheckBox();
		private readonly CheckBox chkAllowChaining = new CheckBox();
		private readonly Button btnRemove = new Button();
		private UpdateDirectoryList mList;
		private int[] mIndices = new int[0];
		private bool mLoading;

		public DirectoryUpdateEditor()
		{
			Size = new Size(416, 290);
			lblVersion.SetBounds(8, 8, 400, 20);
			lblVersion.Font = new Font(Font.FontFamily, 10f, FontStyle.Bold);
			Label lblSummary = new Label { Text = "Summary:", Location = new Point(8, 36), AutoSize = true };
			txtSummary.SetBounds(8, 54, 400, 90);
			txtSummary.Multiline = true;
			txtSummary.ScrollBars = ScrollBars.Vertical;
			txtSummary.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			Label lblCustomData = new Label { Text = "Custom data:", Location = new Point(8, 152), AutoSize = true };
			txtCustomData.SetBounds(8, 170, 400, 20);
			txtCustomData.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			chkIsTest.Text = "Test update (only testers get it)";
			chkIsTest.SetBounds(8, 198, 300, 20);
			chkAllowChaining.Text = "Allow other updates to follow it in one run";
			chkAllowChaining.SetBounds(8, 220, 300, 20);
			btnRemove.SetBounds(8, 250, 140, 25);
			btnRemove.Click += btnRemove_Click;
			EventHandler changed = delegate { if (!mLoading) UpdateList(); };
			txtSummary.Leave += changed;
			txtCustomData.Leave += changed;
			chkIsTest.CheckedChanged += changed;
			chkAllowChaining.CheckedChanged += changed;
			Controls.AddRange(new Control[] { lblVersion, lblSummary, txtSummary, lblCustomData, txtCustomData, chkIsTest, chkAllowChaining, btnRemove });
		}

		/// <summary>Shows the updates at <paramref name="indices"/> of <paramref name="list"/>.</summary>
		public void ShowUpdates(UpdateProject project, UpdateFileCache cache, PublishLocation location, UpdateDirectoryList list, int[] indices)
		{
			mList = list;
			mIndices = indices ?? new int[0];
			mLoading = true;
			try
			{
				bool one = mIndices.Length == 1;
				UpdateDirectoryUpdate update = mIndices.Length > 0 ? list.GetUpdateAt(mIndices[0]) : null;
				lblVersion.Text = one ? update.Version.ToString() : mIndices.Length + " updates";
				txtSummary.Text = one ? update.PlainSummaryText : string.Empty;
				txtCustomData.Text = one ? update.CustomData : string.Empty;
				chkIsTest.Checked = one && update.IsTest;
				chkAllowChaining.Checked = one && update.AllowChaining;
				txtSummary.Enabled = txtCustomData.Enabled = chkIsTest.Enabled = chkAllowChaining.Enabled = one && !list.GetIsUpdateRemovedAt(mIndices[0]);
				btnRemove.Text = mIndices.Length > 0 && list.GetIsUpdateRemovedAt(mIndices[0]) ? "Keep" : "Remove";
			}
			finally
			{
				mLoading = false;
			}
		}

		/// <summary>Puts the edited values into the list, as a replaced update.</summary>
		public void UpdateList()
		{
			if (mList == null || mIndices.Length != 1 || mList.GetIsUpdateRemovedAt(mIndices[0]))
				return;
			UpdateDirectoryUpdate u = mList.GetUpdateAt(mIndices[0]);
			string summary = txtSummary.Text.Replace("\r\n", "\n");
			if (summary == u.PlainSummaryText.Replace("\r\n", "\n") && txtCustomData.Text == u.CustomData && chkIsTest.Checked == u.IsTest && chkAllowChaining.Checked == u.AllowChaining)
				return;
			UpdateDirectoryUpdate edited = new UpdateDirectoryUpdate(u.Version, txtSummary.Text, u.TranslatedPlainSummaryTexts, u.RichSummary,
				u.TranslatedRichSummaries, txtCustomData.Text, u.TargetVersions, chkIsTest.Checked, chkAllowChaining.Checked, u.ForceElevationMode,
				u.PostedDateUtc, u.Signature, u.FileSize, u.UacLauncherHash, u.VersionAccessMode, u.AccessLists);
			mList.ReplaceUpdateAt(mIndices[0], mList, edited);
		}

		/// <summary>Forgets the shown updates.</summary>
		public void ClearUpdate()
		{
			mList = null;
			mIndices = new int[0];
		}

		private void btnRemove_Click(object sender, EventArgs e)
		{
			if (mList == null || mIndices.Length == 0)
				return;
			bool remove = !mList.GetIsUpdateRemovedAt(mIndices[0]);
			foreach (int index in mIndices)
			{
				if (remove && !mList.GetIsUpdateRemovedAt(index))
					mList.RemoveUpdateAt(index);
				else if (!remove && mList.GetIsUpdateRemovedAt(index))
					mList.UnremoveUpdateAt(index);
			}
			ShowUpdates(null, null, null, mList, mIndices);
		}
	}
}
