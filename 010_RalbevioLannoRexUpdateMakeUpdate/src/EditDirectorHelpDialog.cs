/*
 * Help dialog that shows RTF text from resources, with a checkbox to stop it appearing again.
 * ShowIfNotHidden checks the user preference for the EditDirectorHelp key before showing it. On
 * close, the checkbox state is written back under the same key.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
  internal class EditDirectorHelpDialog : Form
  {
    private IContainer components;
    private Button btnClose;
    private CheckBox chkHide;
    private RichTextBox rtbInfo;
    private ThemeBorderPanel themeBorderPanel1;

    public EditDirectorHelpDialog()
    {
      InitializeComponent();
      
      AcceptButton = btnClose;
      CancelButton = btnClose;
      rtbInfo.Rtf = Resources.HelpDialog_EditDirectorRtf;
    }

    /// <summary>
    /// Shows the dialog modally over owner unless the preference marks it hidden, and disposes it
    /// afterwards.
    /// </summary>
    public static void ShowIfNotHidden(IWin32Window owner)
    {
      if (!Utilities.UserPreferences.IsDialogHidden("EditDirectorHelp"))
      {
        using (EditDirectorHelpDialog dialog = new EditDirectorHelpDialog())
        {
          dialog.ShowDialog(owner);
        }
      }
    }


    #region Event Methods
    /// <summary>
    /// Writes the checkbox state on every close, so leaving it unchecked stores false and clears an
    /// earlier hide.
    /// </summary>
    protected override void OnClosed(System.EventArgs e)
    {
      base.OnClosed(e);
      
      Utilities.UserPreferences.HiddenDialogs["EditDirectorHelp"] = chkHide.Checked;
    }

    /// <summary>
    /// btnClose has no DialogResult, so this handler closes the form. As accept and cancel button
    /// it also runs on Enter and Escape.
    /// </summary>
    private void btnClose_Click(object sender, System.EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(EditDirectorHelpDialog));
      btnClose = new Button();
      chkHide = new CheckBox();
      rtbInfo = new RichTextBox();
      themeBorderPanel1 = new ThemeBorderPanel();
      themeBorderPanel1.SuspendLayout();
      SuspendLayout();
      // 
      // btnClose
      // 
      resources.ApplyResources(btnClose, "btnClose");
      btnClose.Name = "btnClose";
      btnClose.UseVisualStyleBackColor = true;
      btnClose.Click += new System.EventHandler(btnClose_Click);
      // 
      // chkHide
      // 
      resources.ApplyResources(chkHide, "chkHide");
      chkHide.Name = "chkHide";
      chkHide.UseVisualStyleBackColor = true;
      // 
      // rtbInfo
      // 
      rtbInfo.BackColor = System.Drawing.SystemColors.Window;
      rtbInfo.BorderStyle = BorderStyle.None;
      resources.ApplyResources(rtbInfo, "rtbInfo");
      rtbInfo.Name = "rtbInfo";
      rtbInfo.ReadOnly = true;
      // 
      // themeBorderPanel1
      // 
      resources.ApplyResources(themeBorderPanel1, "themeBorderPanel1");
      themeBorderPanel1.Controls.Add(rtbInfo);
      themeBorderPanel1.Name = "themeBorderPanel1";
      // 
      // EditDirectorHelpDialog
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Dpi;
      Controls.Add(btnClose);
      Controls.Add(chkHide);
      Controls.Add(themeBorderPanel1);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "EditDirectorHelpDialog";
      ShowInTaskbar = false;
      themeBorderPanel1.ResumeLayout(false);
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion
  }
}
