using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Picks the publish location to manage, and optionally a second one to compare it with.
	/// </summary>
	internal class ManageSelectLocationForm : Form
	{
		private readonly ComboBox cboPrimary = new ComboBox();
		private readonly ComboBox cboSecondary = new ComboBox();
		private readonly CheckBox chkCompare = new CheckBox();
		private readonly Button btnOK = new Button();

		public ManageSelectLocationForm(UpdateProject project, PublishLocation primaryLocation, PublishLocation secondaryLocation, bool compare)
		{
			Text = "Manage Updates";
			ClientSize = new Size(440, 150);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			Label lblPrimary = new Label { Text = "Publish location:", Location = new Point(8, 12), AutoSize = true };
			cboPrimary.SetBounds(120, 8, 310, 21);
			chkCompare.Text = "Compare with:";
			chkCompare.SetBounds(8, 44, 110, 20);
			cboSecondary.SetBounds(120, 42, 310, 21);
			foreach (ComboBox box in new[] { cboPrimary, cboSecondary })
			{
				box.DropDownStyle = ComboBoxStyle.DropDownList;
				box.DisplayMember = "Text";
				box.ValueMember = "Value";
				foreach (PublishLocation location in project.PublishLocations)
					box.Items.Add(new SimpleValueTypeListItem<PublishLocation>(location, location.GetDisplayText()));
			}
			cboPrimary.SelectedIndex = Math.Max(0, project.PublishLocations.IndexOf(primaryLocation));
			int secondary = project.PublishLocations.IndexOf(secondaryLocation);
			cboSecondary.SelectedIndex = secondary >= 0 ? secondary : Math.Min(1, project.PublishLocations.Count - 1);
			chkCompare.Checked = compare;
			cboSecondary.Enabled = compare;
			chkCompare.CheckedChanged += delegate { cboSecondary.Enabled = chkCompare.Checked; updateOK(); };
			cboPrimary.SelectedIndexChanged += delegate { updateOK(); };
			cboSecondary.SelectedIndexChanged += delegate { updateOK(); };
			btnOK.Text = "OK";
			btnOK.DialogResult = DialogResult.OK;
			btnOK.Location = new Point(274, 114);
			Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(355, 114) };
			AcceptButton = btnOK;
			CancelButton = btnCancel;
			Controls.AddRange(new Control[] { lblPrimary, cboPrimary, chkCompare, cboSecondary, btnOK, btnCancel });
			updateOK();
		}

		public bool Compare
		{
			get { return chkCompare.Checked; }
		}

		public PublishLocation PrimaryLocation
		{
			get { return ((SimpleValueTypeListItem<PublishLocation>)cboPrimary.SelectedItem).Value; }
		}

		public PublishLocation SecondaryLocation
		{
			get { return ((SimpleValueTypeListItem<PublishLocation>)cboSecondary.SelectedItem).Value; }
		}

		private void updateOK()
		{
			// two different locations to compare
			btnOK.Enabled = !chkCompare.Checked || cboPrimary.SelectedIndex != cboSecondary.SelectedIndex;
		}
	}
}
