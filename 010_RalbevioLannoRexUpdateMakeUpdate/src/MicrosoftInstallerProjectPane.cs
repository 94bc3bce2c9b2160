using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// The pane of a Windows Installer project: the .msi/.msp package msiexec runs and its arguments.
	/// </summary>
	internal class MicrosoftInstallerProjectPane : UserControl, IProjectPane
	{
		private UpdateProject mProject;
		private bool mReadOnly;
		private readonly TextBox txtPackage;
		private readonly TextBox txtArguments;
		private readonly Button btnBrowse;
		private readonly ErrorProvider errorProvider;

		public MicrosoftInstallerProjectPane()
		{
			Label lblPackage = new Label { Text = "Windows Installer package (.msi or .msp):", Location = new Point(12, 12), AutoSize = true };
			txtPackage = new TextBox { Location = new Point(12, 32), Width = 420, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			btnBrowse = new Button { Text = "Browse...", Location = new Point(440, 30), Size = new Size(80, 24), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			Label lblArguments = new Label { Text = "Additional msiexec arguments:", Location = new Point(12, 66), AutoSize = true };
			txtArguments = new TextBox { Location = new Point(12, 86), Width = 508, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			errorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
			Controls.AddRange(new Control[] { lblPackage, txtPackage, btnBrowse, lblArguments, txtArguments });
			Size = new Size(540, 200);
			txtPackage.TextChanged += delegate { if (mProject != null) mProject.CustomUpdaterFileName = txtPackage.Text; };
			txtArguments.TextChanged += delegate { if (mProject != null) mProject.CustomUpdaterArguments = txtArguments.Text; };
			btnBrowse.Click += btnBrowse_Click;
			setControlStates();
		}

		public UpdateProject Project
		{
			get { return mProject; }
			set
			{
				if (mProject != null)
					mProject.PropertyChanged -= project_PropertyChanged;
				mProject = value;
				if (mProject != null)
				{
					txtPackage.Text = mProject.CustomUpdaterFileName;
					txtArguments.Text = mProject.CustomUpdaterArguments;
					mProject.PropertyChanged += project_PropertyChanged;
				}
				setControlStates();
			}
		}

		public bool ReadOnly
		{
			get { return mReadOnly; }
			set
			{
				mReadOnly = value;
				setControlStates();
			}
		}

		protected override void OnHelpRequested(HelpEventArgs e)
		{
			HelpUtility.ShowHelpTopic(HelpTopic.WindowsInstallerTab);
			e.Handled = true;
		}

		private void project_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			showErrors();
		}

		private void showErrors()
		{
			IDataErrorInfo errors = mProject;
			errorProvider.SetError(txtPackage, errors == null ? string.Empty : errors["CustomUpdaterFileName"]);
			errorProvider.SetError(txtArguments, errors == null ? string.Empty : errors["CustomUpdaterArguments"]);
		}

		private void setControlStates()
		{
			bool enabled = mProject != null && !mReadOnly;
			txtPackage.ReadOnly = txtArguments.ReadOnly = !enabled;
			btnBrowse.Enabled = enabled;
			showErrors();
		}

		private void btnBrowse_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Windows Installer packages (*.msi;*.msp)|*.msi;*.msp|All files (*.*)|*.*";
				dialog.FileName = txtPackage.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					txtPackage.Text = dialog.FileName;
			}
		}
	}
}
