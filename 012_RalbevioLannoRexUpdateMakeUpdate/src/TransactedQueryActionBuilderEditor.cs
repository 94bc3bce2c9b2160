/*
 * Extends the transacted data editor with the query source, a timeout and an optional output
 * property name. BindAction runs the base binding first, then shows either the file panel or the
 * text panel according to Action.UseFile. It attaches that mode's text handler plus the
 * CheckedChanged handler of the radio button for the other mode. The two radio handlers swap these
 * attachments on every switch, and UnbindAction detaches whichever pair matches the current
 * UseFile. Action.QueryText holds either the query text or a file path, and two backup fields keep
 * the value of the inactive mode so that switching back restores it.
 */
using System;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  /// <summary>
  /// Editor control for <see cref="TransactedQueryActionBuilder"/>.
  /// </summary>
  /// <include file='Note.xml' path='Note/note[@type="inherit"]' />
  internal class TransactedQueryActionBuilderEditor : TransactedDataActionBuilderEditor
  {
    public TransactedQueryActionBuilderEditor()
    {
      InitializeComponent();
    }
    protected override EditorHelpTopic HelpTopic
    {
      get { return EditorHelpTopic.TransactedQueryActionEditor; }
    }

    /// <summary>
    /// This hides the base Builder with a cast to TransactedQueryActionBuilder, which gives null
    /// for any other builder type.
    /// </summary>
    private TransactedQueryActionBuilder Builder
    {
      get { return base.Builder as TransactedQueryActionBuilder; }
    }

    protected override void BindAction()
    {
      base.BindAction();

      // The backups are cleared on every bind so values from a previously bound action cannot come
      // back. The first switch of mode therefore restores null.
      mBackupQueryText = null;
      mBackupFileName = null;

      // Checked and Text are set before any handler is attached, so these assignments neither
      // trigger a mode switch nor write back to the action.
      if (Builder.Action.UseFile)
      {
        rdoUseFile.Checked = true;
        pnlFile.Visible = true;
        pnlText.Visible = false;

        txtQueryFile.Text = Builder.Action.QueryText;
        txtQueryFile.TextChanged += new EventHandler(txtQueryFile_TextChanged);
        rdoDirect.CheckedChanged += new EventHandler(rdoDirect_CheckedChanged);
      }
      else
      {
        rdoDirect.Checked = true;
        pnlFile.Visible = false;
        pnlText.Visible = true;

        // The text box shows QueryText passed through TextHelper.FixupNewLines. The action keeps
        // the unchanged string until the user edits the text.
        txtQueryText.Text = TextHelper.FixupNewLines(Builder.Action.QueryText);
        txtQueryText.TextChanged += new EventHandler(txtQueryText_TextChanged);
        rdoUseFile.CheckedChanged += new EventHandler(rdoUseFile_CheckedChanged);
      }

      // This is paired with RemoveBinding(udTimeout, "Value") in UnbindAction.
      AddActionBinding(udTimeout, "Value", "Timeout");

      chkUseOutputPropertyName.Checked = Builder.Action.UseOutputPropertyName;
      txtOutputPropertyName.Text = Builder.Action.OutputPropertyName;

      // The output name box is enabled only while the check box is ticked. When it is off, the
      // name is cleared in both the action and the box before the text handler is attached.
      txtOutputPropertyName.Enabled = chkUseOutputPropertyName.Checked;
      if (!txtOutputPropertyName.Enabled)
      {
        Builder.Action.OutputPropertyName = string.Empty;
        txtOutputPropertyName.Text = string.Empty;
      }

      chkUseOutputPropertyName.CheckedChanged += new EventHandler(chkUseOutputPropertyName_CheckedChanged);
      txtOutputPropertyName.TextChanged += new EventHandler(txtOutputPropertyName_TextChanged);
    }

    private void txtQueryFile_TextChanged(object sender, EventArgs e)
    {
      Builder.Action.QueryText = txtQueryFile.Text;
      Builder.Invalidate(false);
    }

    private void txtQueryText_TextChanged(object sender, EventArgs e)
    {
      Builder.Action.QueryText = txtQueryText.Text;
      Builder.Invalidate(false);
    }

    /// <summary>
    /// These hold the value of whichever mode is inactive: the query text while a file is used, and
    /// the file path while text is used.
    /// </summary>
    private string mBackupQueryText;
    private string mBackupFileName;

    /// <summary>
    /// The handler switches to inline text. It detaches the file handlers first, so clearing
    /// txtQueryFile does not write an empty path into QueryText and the handler does not run again
    /// when rdoDirect is later unchecked. For example, with file "a.sql" and backed-up text "SELECT
    /// 1", QueryText becomes "SELECT 1" and mBackupFileName becomes "a.sql".
    /// </summary>
    private void rdoDirect_CheckedChanged(object sender, EventArgs e)
    {
      // Unhookup events
      txtQueryFile.TextChanged -= new EventHandler(txtQueryFile_TextChanged);
      rdoDirect.CheckedChanged -= new EventHandler(rdoDirect_CheckedChanged);

      Builder.Action.UseFile = false;
      mBackupFileName = txtQueryFile.Text;

      txtQueryText.Text = TextHelper.FixupNewLines(mBackupQueryText);
      txtQueryFile.Text = string.Empty;
      Builder.Action.QueryText = mBackupQueryText;
      Builder.Invalidate(false);

      // Updateview bofore rehooking up events
      pnlFile.Visible = false;
      pnlText.Visible = true;

      // Rehook up events
      txtQueryText.TextChanged += new EventHandler(txtQueryText_TextChanged);
      rdoUseFile.CheckedChanged += new EventHandler(rdoUseFile_CheckedChanged);
    }

    /// <summary>
    /// This is the reverse of rdoDirect_CheckedChanged. The text backup is taken from
    /// Action.QueryText rather than from the text box, so it keeps the action's stored string
    /// instead of the display form.
    /// </summary>
    private void rdoUseFile_CheckedChanged(object sender, EventArgs e)
    {
      // Unhookup events
      txtQueryText.TextChanged -= new EventHandler(txtQueryText_TextChanged);
      rdoUseFile.CheckedChanged -= new EventHandler(rdoUseFile_CheckedChanged);

      Builder.Action.UseFile = true;
      mBackupQueryText = Builder.Action.QueryText;
      txtQueryText.Text = string.Empty;
      txtQueryFile.Text = mBackupFileName;

      Builder.Action.QueryText = mBackupFileName;
      Builder.Invalidate(false);

      // Updateview bofore rehooking up events
      pnlFile.Visible = true;
      pnlText.Visible = false;

      // Rehook up events
      txtQueryFile.TextChanged += new EventHandler(txtQueryFile_TextChanged);
      rdoDirect.CheckedChanged += new EventHandler(rdoDirect_CheckedChanged);
    }

    /// <summary>
    /// Setting the path here triggers txtQueryFile_TextChanged, which only happens in file mode,
    /// and that copies the path into QueryText. Cancelling the dialog changes nothing.
    /// </summary>
    private void btnBrowseQueryFile_Click(object sender, EventArgs e)
    {
      if (openFileDialog.ShowDialog(this) == DialogResult.OK)
      {
        txtQueryFile.Text = openFileDialog.FileName;
      }
    }

    /// <summary>
    /// Unticking the box clears the stored name, so re-ticking it starts from an empty name.
    /// </summary>
    private void chkUseOutputPropertyName_CheckedChanged(object sender, EventArgs e)
    {
      Builder.Action.UseOutputPropertyName = chkUseOutputPropertyName.Checked;
      Builder.Invalidate(false);

      txtOutputPropertyName.Enabled = chkUseOutputPropertyName.Checked;
      if (!txtOutputPropertyName.Enabled)
      {
        Builder.Action.OutputPropertyName = string.Empty;
        txtOutputPropertyName.Text = string.Empty;
      }
    }

    private void txtOutputPropertyName_TextChanged(object sender, EventArgs e)
    {
      Builder.Action.OutputPropertyName = txtOutputPropertyName.Text;
      Builder.Invalidate(false);
    }

    /// <summary>
    /// UseFile is set by BindAction or by the most recent radio switch, and it is used here to
    /// detach the handler pair that is currently attached.
    /// </summary>
    protected override void UnbindAction()
    {
      base.UnbindAction();

      if (Builder.Action.UseFile)
      {
        txtQueryFile.TextChanged -= new EventHandler(txtQueryFile_TextChanged);
        rdoDirect.CheckedChanged -= new EventHandler(rdoDirect_CheckedChanged);
      }
      else
      {
        txtQueryText.TextChanged -= new EventHandler(txtQueryText_TextChanged);
        rdoUseFile.CheckedChanged -= new EventHandler(rdoUseFile_CheckedChanged);
      }

      RemoveBinding(udTimeout, "Value");

      chkUseOutputPropertyName.CheckedChanged -= new EventHandler(chkUseOutputPropertyName_CheckedChanged);
      txtOutputPropertyName.TextChanged -= new EventHandler(txtOutputPropertyName_TextChanged);
    }

    #region Wizard Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null) components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransactedQueryActionBuilderEditor));
      this.btnBrowseQueryFile = new System.Windows.Forms.Button();
      this.txtQueryFile = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.pnlFile = new System.Windows.Forms.Panel();
      this.label1 = new System.Windows.Forms.Label();
      this.txtQueryText = new System.Windows.Forms.TextBox();
      this.pnlText = new System.Windows.Forms.Panel();
      this.expansionIndicator1 = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionIndicator();
      this.panel2 = new System.Windows.Forms.Panel();
      this.rdoDirect = new System.Windows.Forms.RadioButton();
      this.rdoUseFile = new System.Windows.Forms.RadioButton();
      this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
      this.txtOutputPropertyName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
      this.chkUseOutputPropertyName = new System.Windows.Forms.CheckBox();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.udTimeout = new System.Windows.Forms.NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
      this.pnlFile.SuspendLayout();
      this.pnlText.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.expansionIndicator1)).BeginInit();
      this.panel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.udTimeout)).BeginInit();
      this.SuspendLayout();
      // 
      // txtDescription
      // 
      resources.ApplyResources(this.txtDescription, "txtDescription");
      // 
      // cboTransactionName
      // 
      resources.ApplyResources(this.cboTransactionName, "cboTransactionName");
      // 
      // picHelp
      // 
      resources.ApplyResources(this.picHelp, "picHelp");
      // 
      // btnBrowseQueryFile
      // 
      resources.ApplyResources(this.btnBrowseQueryFile, "btnBrowseQueryFile");
      this.btnBrowseQueryFile.Name = "btnBrowseQueryFile";
      this.btnBrowseQueryFile.UseVisualStyleBackColor = true;
      this.btnBrowseQueryFile.Click += new System.EventHandler(this.btnBrowseQueryFile_Click);
      // 
      // txtQueryFile
      // 
      resources.ApplyResources(this.txtQueryFile, "txtQueryFile");
      this.txtQueryFile.Name = "txtQueryFile";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // pnlFile
      // 
      resources.ApplyResources(this.pnlFile, "pnlFile");
      this.pnlFile.Controls.Add(this.btnBrowseQueryFile);
      this.pnlFile.Controls.Add(this.label3);
      this.pnlFile.Controls.Add(this.txtQueryFile);
      this.pnlFile.Name = "pnlFile";
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // txtQueryText
      // 
      this.txtQueryText.AcceptsReturn = true;
      this.txtQueryText.AcceptsTab = true;
      resources.ApplyResources(this.txtQueryText, "txtQueryText");
      this.txtQueryText.Name = "txtQueryText";
      // 
      // pnlText
      // 
      resources.ApplyResources(this.pnlText, "pnlText");
      this.pnlText.Controls.Add(this.expansionIndicator1);
      this.pnlText.Controls.Add(this.label1);
      this.pnlText.Controls.Add(this.panel2);
      this.pnlText.Name = "pnlText";
      // 
      // expansionIndicator1
      // 
      resources.ApplyResources(this.expansionIndicator1, "expansionIndicator1");
      this.expansionIndicator1.BackColor = System.Drawing.Color.Transparent;
      this.expansionIndicator1.Name = "expansionIndicator1";
      this.expansionIndicator1.TabStop = false;
      this.expansionIndicator1.TextBox = this.txtQueryText;
      // 
      // panel2
      // 
      resources.ApplyResources(this.panel2, "panel2");
      this.panel2.Controls.Add(this.txtQueryText);
      this.panel2.Name = "panel2";
      // 
      // rdoDirect
      // 
      resources.ApplyResources(this.rdoDirect, "rdoDirect");
      this.rdoDirect.Name = "rdoDirect";
      this.rdoDirect.TabStop = true;
      this.rdoDirect.UseVisualStyleBackColor = true;
      // 
      // rdoUseFile
      // 
      resources.ApplyResources(this.rdoUseFile, "rdoUseFile");
      this.rdoUseFile.Name = "rdoUseFile";
      this.rdoUseFile.TabStop = true;
      this.rdoUseFile.UseVisualStyleBackColor = true;
      // 
      // openFileDialog
      // 
      resources.ApplyResources(this.openFileDialog, "openFileDialog");
      // 
      // txtOutputPropertyName
      // 
      resources.ApplyResources(this.txtOutputPropertyName, "txtOutputPropertyName");
      this.txtOutputPropertyName.Name = "txtOutputPropertyName";
      // 
      // chkUseOutputPropertyName
      // 
      resources.ApplyResources(this.chkUseOutputPropertyName, "chkUseOutputPropertyName");
      this.chkUseOutputPropertyName.Name = "chkUseOutputPropertyName";
      this.chkUseOutputPropertyName.UseVisualStyleBackColor = true;
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // udTimeout
      // 
      resources.ApplyResources(this.udTimeout, "udTimeout");
      this.udTimeout.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
      this.udTimeout.Name = "udTimeout";
      // 
      // TransactedQueryActionBuilderEditor
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.udTimeout);
      this.Controls.Add(this.chkUseOutputPropertyName);
      this.Controls.Add(this.txtOutputPropertyName);
      this.Controls.Add(this.rdoUseFile);
      this.Controls.Add(this.rdoDirect);
      this.Controls.Add(this.pnlText);
      this.Controls.Add(this.pnlFile);
      this.MinimumSize = new System.Drawing.Size(388, 282);
      this.Name = "TransactedQueryActionBuilderEditor";
      this.Controls.SetChildIndex(this.pnlFile, 0);
      this.Controls.SetChildIndex(this.pnlText, 0);
      this.Controls.SetChildIndex(this.rdoDirect, 0);
      this.Controls.SetChildIndex(this.rdoUseFile, 0);
      this.Controls.SetChildIndex(this.txtOutputPropertyName, 0);
      this.Controls.SetChildIndex(this.chkUseOutputPropertyName, 0);
      this.Controls.SetChildIndex(this.picHelp, 0);
      this.Controls.SetChildIndex(this.txtDescription, 0);
      this.Controls.SetChildIndex(this.cboTransactionName, 0);
      this.Controls.SetChildIndex(this.udTimeout, 0);
      this.Controls.SetChildIndex(this.label5, 0);
      this.Controls.SetChildIndex(this.label4, 0);
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
      this.pnlFile.ResumeLayout(false);
      this.pnlFile.PerformLayout();
      this.pnlText.ResumeLayout(false);
      this.pnlText.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.expansionIndicator1)).EndInit();
      this.panel2.ResumeLayout(false);
      this.panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.udTimeout)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    private System.Windows.Forms.Button btnBrowseQueryFile;
    private System.Windows.Forms.TextBox txtQueryFile;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Panel pnlFile;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox txtQueryText;
    private System.Windows.Forms.Panel pnlText;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.RadioButton rdoDirect;
    private System.Windows.Forms.RadioButton rdoUseFile;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private ExpansionTextBox txtOutputPropertyName;
    private System.Windows.Forms.CheckBox chkUseOutputPropertyName;
    private ExpansionIndicator expansionIndicator1;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.NumericUpDown udTimeout;
    #endregion
  }
}
