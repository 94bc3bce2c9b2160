using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Asks for the pass code that opens a project's key pair, and whether to keep it.
    /// </summary>
    internal class KeyPairPassCodePromptDialog : Form
    {
        private Label lblPrompt;
        private TextBox txtPassword;
        private CheckBox chkPersist;
        private Button btnOK;
        private Button btnCancel;

        public KeyPairPassCodePromptDialog()
        {
            InitializeComponent();
        }

        public string Password
        {
            get { return txtPassword.Text; }
            set { txtPassword.Text = value; }
        }

        public bool Persist
        {
            get { return chkPersist.Checked; }
            set { chkPersist.Checked = value; }
        }

        private void InitializeComponent()
        {
            this.lblPrompt = new Label { Location = new Point(12, 12), Size = new Size(330, 32), Text = "The key pair of this project is protected. Enter its pass code:" };
            this.txtPassword = new TextBox { Location = new Point(12, 48), Size = new Size(330, 20), UseSystemPasswordChar = true, Name = "txtPassword" };
            this.chkPersist = new CheckBox { Location = new Point(12, 76), Size = new Size(330, 20), Text = "Remember the pass code", Name = "chkPersist" };
            this.btnOK = new Button { Location = new Point(186, 108), Size = new Size(75, 23), Text = "OK", DialogResult = DialogResult.OK };
            this.btnCancel = new Button { Location = new Point(267, 108), Size = new Size(75, 23), Text = "Cancel", DialogResult = DialogResult.Cancel };
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(354, 143);
            this.Controls.AddRange(new Control[] { this.lblPrompt, this.txtPassword, this.chkPersist, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Key Pair Pass Code";
        }
    }
}
