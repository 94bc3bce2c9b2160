using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Tasks;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Shows what failed in a publish run; Retry publishes the built update again to the checked
	/// locations, Back returns to the publish settings.
	/// </summary>
	internal class BuildErrorsPage : BuildWizardPage
	{
		private readonly TextBox txtErrors = new TextBox();
		private readonly CheckedListBox lstLocations = new CheckedListBox();
		private readonly Button btnRetry = new Button();

		public BuildErrorsPage()
		{
			MainText = "Publishing failed";
			DescriptionText = "Mend the failed locations, then retry; the built update is published again.";
			Label lblErrors = new Label { Text = "Errors:", Dock = DockStyle.Top, Height = 18 };
			txtErrors.Multiline = true;
			txtErrors.ReadOnly = true;
			txtErrors.ScrollBars = ScrollBars.Both;
			txtErrors.WordWrap = false;
			txtErrors.Dock = DockStyle.Fill;
			Label lblLocations = new Label { Text = "Locations to retry:", Dock = DockStyle.Top, Height = 18 };
			lstLocations.Dock = DockStyle.Fill;
			lstLocations.CheckOnClick = true;
			lstLocations.ItemCheck += delegate(object sender, ItemCheckEventArgs e) { btnRetry.Enabled = lstLocations.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : -1) > 0; };
			btnRetry.Text = "&Retry";
			btnRetry.Size = new Size(90, 25);
			btnRetry.Dock = DockStyle.Right;
			btnRetry.Click += btnRetry_Click;
			Panel pnlLocations = new Panel { Dock = DockStyle.Bottom, Height = 110 };
			Panel pnlRetry = new Panel { Dock = DockStyle.Bottom, Height = 29, Padding = new Padding(0, 4, 0, 0) };
			pnlRetry.Controls.Add(btnRetry);
			pnlLocations.Controls.AddRange(new Control[] { lstLocations, lblLocations, pnlRetry });
			Controls.AddRange(new Control[] { txtErrors, lblErrors, pnlLocations });
		}

		protected override void OnShowing(EventArgs e)
		{
			base.OnShowing(e);
			CanMoveToPreviousPage = true;
			CanMoveToNextPage = false;
			CanFinish = false;
			CanCancel = true;
			txtErrors.Clear();
			lstLocations.Items.Clear();
			PublishFailureInfo failureInfo = GetSharedDataOrDefault<PublishFailureInfo>("FailureInfo");
			if (failureInfo == null)
				return;
			foreach (BackgroundTask task in failureInfo.Tasks)
			{
				if (task.State != BackgroundTaskState.Complete)
					txtErrors.AppendText(task.Name + ": " + (task.Error != null ? task.Error.Message : task.State.ToString()) + Environment.NewLine);
			}
			foreach (PublishLocation location in failureInfo.FailedLocations)
				lstLocations.Items.Add(new LocationItem(location), true);
			btnRetry.Enabled = lstLocations.Items.Count > 0 && failureInfo.BuiltUpdate != null;
		}

		protected override void OnMovingToPreviousPage(GetPageEventArgs e)
		{
			base.OnMovingToPreviousPage(e);
			SharedData["FailureInfo"] = null;
			SharedData["RetryLocations"] = null;
			e.Page = GetPage<PublishSettingsPage>();
		}

		private void btnRetry_Click(object sender, EventArgs e)
		{
			List<PublishLocation> locations = new List<PublishLocation>();
			foreach (LocationItem item in lstLocations.CheckedItems)
				locations.Add(item.Location);
			SharedData["RetryLocations"] = locations;
			MoveTo(GetPage<PublishProgressPage>(), false);
		}

		private class LocationItem
		{
			public LocationItem(PublishLocation location)
			{
				Location = location;
			}

			public PublishLocation Location { get; private set; }

			public override string ToString()
			{
				return Location.GetDisplayText();
			}
		}
	}
}
