using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Asks for what a new server project needs: the application's name, the working folder that
    /// the actions' paths are based on, and the application's main executable.
    /// </summary>
    internal class NewProjectInformationForm : Form
    {
        private TextBox txtApplicationName;
        private TextBox txtWorkingDirectory;
        private TextBox txtPrimaryExe;
        private Button btnBrowse;
        private Button btnOK;
        private Button btnCancel;
        private FolderBrowserDialog folderBrowserDialog;

        public NewProjectInformationForm()
        {
            InitializeComponent();
        }

        public string ApplicationName
        {
            get { return txtApplicationName.Text; }
            set { txtApplicationName.Text = value; }
        }

        public string WorkingDirectory
        {
            get { return txtWorkingDirectory.Text; }
            set { txtWorkingDirectory.Text = value; }
        }

        /// <summary>
        /// The executable's file name, with or without ".exe".
        /// </summary>
        public string PrimaryExe
        {
            get { return txtPrimaryExe.Text; }
            set { txtPrimaryExe.Text = value; }
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            folderBrowserDialog.SelectedPath = txtWorkingDirectory.Text;
            if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                txtWorkingDirectory.Text = folderBrowserDialog.SelectedPath;
        }

        private void InitializeComponent()
        {
            this.txtApplicationName = new TextBox { Location = new Point(140, 12), Size = new Size(302, 20), Name = "txtApplicationName" };
            this.txtWorkingDirectory = new TextBox { Location = new Point(140, 40), Size = new Size(221, 20), Name = "txtWorkingDirectory" };
            this.btnBrowse = new Button { Location = new Point(367, 38), Size = new Size(75, 23), Text = "Browse..." };
            this.txtPrimaryExe = new TextBox { Location = new Point(140, 68), Size = new Size(302, 20), Name = "txtPrimaryExe" };
            this.btnOK = new Button { Location = new Point(286, 104), Size = new Size(75, 23), Text = "OK", DialogResult = DialogResult.OK };
            this.btnCancel = new Button { Location = new Point(367, 104), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.folderBrowserDialog = new FolderBrowserDialog();
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);
            this.Controls.AddRange(new Control[] {
                new Label { Location = new Point(12, 15), Size = new Size(122, 17), Text = "Application name:" },
                new Label { Location = new Point(12, 43), Size = new Size(122, 17), Text = "Working folder:" },
                new Label { Location = new Point(12, 71), Size = new Size(122, 17), Text = "Main executable:" },
                this.txtApplicationName, this.txtWorkingDirectory, this.btnBrowse, this.txtPrimaryExe, this.btnOK, this.btnCancel });
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(454, 139);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "New Project Information";
        }
    }
}
