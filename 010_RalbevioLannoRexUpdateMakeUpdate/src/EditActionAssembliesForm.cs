/*
 * Modal dialog that hosts an ActionAssemblyEditor bound to an update project. OK applies the
 * editor's reference changes to the project, and Cancel closes the dialog without that step. Help
 * requests go to the custom actions help topic.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
  internal class EditActionAssembliesForm : Form
  {
    private IContainer components;
    private ActionAssemblyEditor actionAssemblyEditor;
    private Button btnOK;
    private Button btnCancel;

    public EditActionAssembliesForm(UpdateProject project)
    {
      InitializeComponent();

      AcceptButton = btnOK;
      CancelButton = btnCancel;

      // The editor works against the project passed in; the designer sets it to null, so it must
      // be assigned after InitializeComponent.
      actionAssemblyEditor.Project = project;
    }

    protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
    {
      HelpUtility.HandleQuickHelp(this, this.ActiveControl);

      // Don't do any more help processing
      e.Cancel = true;
    }

    protected override void OnHelpRequested(HelpEventArgs e)
    {
      HelpUtility.ShowHelpTopic(HelpTopic.CustomActionsForm);
      e.Handled = true;
    }

    /// <summary>
    /// Only OK calls UpdateProjectWithNewReferences; Cancel closes the dialog without it.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
      actionAssemblyEditor.UpdateProjectWithNewReferences();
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

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(EditActionAssembliesForm));
      actionAssemblyEditor = new ActionAssemblyEditor();
      btnOK = new Button();
      btnCancel = new Button();
      SuspendLayout();
      // 
      // actionAssemblyEditor
      // 
      resources.ApplyResources(actionAssemblyEditor, "actionAssemblyEditor");
      actionAssemblyEditor.Name = "actionAssemblyEditor";
      actionAssemblyEditor.Project = null;
      // 
      // btnOK
      // 
      resources.ApplyResources(btnOK, "btnOK");
      btnOK.DialogResult = DialogResult.OK;
      btnOK.Name = "btnOK";
      btnOK.UseVisualStyleBackColor = true;
      btnOK.Click += new EventHandler(btnOK_Click);
      // 
      // btnCancel
      // 
      resources.ApplyResources(btnCancel, "btnCancel");
      btnCancel.DialogResult = DialogResult.Cancel;
      btnCancel.Name = "btnCancel";
      btnCancel.UseVisualStyleBackColor = true;
      // 
      // EditActionAssembliesForm
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Dpi;
      Controls.Add(btnCancel);
      Controls.Add(btnOK);
      Controls.Add(actionAssemblyEditor);
      HelpButton = true;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "EditActionAssembliesForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      ResumeLayout(false);
    }

    #endregion
  }
}
