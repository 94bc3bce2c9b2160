/*
 * Builds a fixed-size dialog in code that lets the user enter a user name and password again,
 * prefilled from the given location. The location is written only when OK is clicked. Cancel, Esc
 * or closing the window leave it unchanged.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Asks for the user name and password of a publish location that refused the ones it has.
	/// OK keeps them on the location; the buttons set the result themselves (a task shows this
	/// dialog from another thread).
	/// </summary>
	internal class PublishErrorCredentialsForm : Form
	{
		/// <summary>
		/// OK writes to this same object, so after ShowDialog returns OK the caller finds the new
		/// credentials on the location it passed in.
		/// </summary>
		private readonly PublishLocation mLocation;
		private readonly TextBox txtUserName = new TextBox();
		private readonly TextBox txtPassword = new TextBox();
		private readonly CheckBox chkStoreCredentials = new CheckBox();

		public PublishErrorCredentialsForm(PublishLocation location)
		{
			// Checked before anything else because the labels, text boxes and check box below are
			// all filled from location.
			if (location == null) throw new ArgumentNullException("location");
			mLocation = location;

			Text = Resources.PublishErrorCredentialsForm_Title;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 170);

			// The message is formatted with the current culture around location.GetDisplayText(),
			// so it names the location that refused the credentials.
			Label lblMessage = new Label { Location = new Point(12, 12), Size = new Size(356, 32), Text = string.Format(CultureInfo.CurrentCulture, Resources.PublishErrorCredentialsForm_MessageFormat, location.GetDisplayText()) };
			Label lblUserName = new Label { Location = new Point(12, 52), Size = new Size(100, 20), Text = Resources.PublishErrorCredentialsForm_UserName };
			Label lblPassword = new Label { Location = new Point(12, 80), Size = new Size(100, 20), Text = Resources.PublishErrorCredentialsForm_Password };
			txtUserName.SetBounds(118, 50, 250, 20);
			txtUserName.Text = location.GetUserName(null);
			txtPassword.SetBounds(118, 78, 250, 20);
			txtPassword.UseSystemPasswordChar = true;
			txtPassword.Text = location.GetPassword(null);
			chkStoreCredentials.SetBounds(118, 104, 250, 20);
			chkStoreCredentials.Text = Resources.PublishErrorCredentialsForm_StoreCredentials;
			chkStoreCredentials.Checked = location.StoreCredentials;

			// Buttons sit 12 pixels from the right edge: Cancel starts at x 293 and is 75 wide, so
			// it ends at 368 of the 380-pixel client width. This matches the 12-pixel left margin.
			Button btnOK = new Button { Location = new Point(212, 136), Size = new Size(75, 23), Text = Resources.PublishErrorCredentialsForm_OK };
			Button btnCancel = new Button { Location = new Point(293, 136), Size = new Size(75, 23), Text = Resources.PublishErrorCredentialsForm_Cancel };
			// Writes the user name, password and store choice before setting DialogResult, which
			// closes the modal dialog. The values are therefore in place when ShowDialog returns.
			btnOK.Click += delegate
			{
				mLocation.SetUserName(txtUserName.Text, null);
				mLocation.SetPassword(txtPassword.Text, null);
				mLocation.StoreCredentials = chkStoreCredentials.Checked;
				DialogResult = DialogResult.OK;
			};
			btnCancel.Click += delegate { DialogResult = DialogResult.Cancel; };
			// Enter raises OK's Click and Esc raises Cancel's, so the keyboard runs the same
			// handlers as the mouse.
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			Controls.AddRange(new Control[] { lblMessage, lblUserName, txtUserName, lblPassword, txtPassword, chkStoreCredentials, btnOK, btnCancel });
		}
	}
}
