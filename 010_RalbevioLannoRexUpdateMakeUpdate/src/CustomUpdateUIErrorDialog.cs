/*
 * Modal dialog that shows the full details of an exception in a read-only text box, with a single
 * button that closes it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
  internal class CustomUpdateUIErrorDialog : Form
  {
    private IContainer components;
    private Label label1;
    private TextBox txtDetails;
    private Button btnClose;

    /// <summary>
    /// Shows error.ToString(), which includes the type, message and stack trace. A null error
    /// throws here. btnClose is both accept and cancel button, so Enter and Escape close the dialog
    /// with DialogResult.Cancel.
    /// </summary>
    public CustomUpdateUIErrorDialog(Exception error)
    {
      InitializeComponent();

      AcceptButton = btnClose;
      CancelButton = btnClose;
      txtDetails.Text = error.ToString();
    }

    #region "Event methods"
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
      ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomUpdateUIErrorDialog));
      label1 = new Label();
      txtDetails = new TextBox();
      btnClose = new Button();
      SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // txtDetails
      // 
      resources.ApplyResources(txtDetails, "txtDetails");
      txtDetails.Name = "txtDetails";
      txtDetails.ReadOnly = true;
      // 
      // btnClose
      // 
      resources.ApplyResources(btnClose, "btnClose");
      btnClose.DialogResult = DialogResult.Cancel;
      btnClose.Name = "btnClose";
      btnClose.UseVisualStyleBackColor = true;
      // 
      // CustomUpdateUIErrorDialog
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Dpi;
      Controls.Add(btnClose);
      Controls.Add(txtDetails);
      Controls.Add(label1);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "CustomUpdateUIErrorDialog";
      ShowIcon = false;
      ShowInTaskbar = false;
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion
  }
}
