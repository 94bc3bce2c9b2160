/*
 * A WinForms editor panel for an action builder lets the user pick a GAC reference type and edit a
 * description plus the reference's identifier, description and target folder. BindAction binds the
 * text boxes to Builder and ActionReference, sets the combo selection and folder, then subscribes
 * to change events; UnbindAction detaches those handlers and bindings. Edits pushed into the data
 * source, a new reference type or an updated folder each call InvalidateBuilder. ActionReference,
 * InvalidateBuilder and the label and tooltip lookups are virtual hooks that return null or empty
 * or do nothing here, so a subclass supplies them.
 */
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  [PreserveVisibleNames]
  internal class GacActionBuilderEditor : ActionBuilderEditor
  {
    private IContainer components;
    private Label ActionDescription;
    private TextBox txtDescription;
    protected Label label4;
    protected ComboBox cboReferenceType;
    protected Label lblIdentity;
    protected ExpansionTextBox txtReferenceIdentity;
    protected Label label6;
    protected ExpansionTextBox txtReferenceDescription;
    private ToolStripMenuItem cmdAddFile;
    private ToolStripMenuItem cmdRemoveFile;
    private ComboBoxToolTipManager comboBoxToolTipManager;
    protected Label label7;
    protected TargetFolderEditor ctReferenceIdentityFolder;
    protected Panel pnlReferenceIdentityFolder;
    protected Panel pnlReference;
    protected Label label2;
    protected ExpansionTextBox txtAssembly;
    protected Label label3;
    private PictureBox picHelp;
    public GacActionBuilderEditor()
      : base()
    {
      this.InitializeComponent();
      // One wrapper per reference type, in this order. ValueMember "Item" makes SelectedValue the
      // GacReferenceType itself.
      var types = new[] {
        new GacReferenceTypeWrapper(this,GacReferenceType.None),
        new GacReferenceTypeWrapper(this,GacReferenceType.AssemblyIdentity),
        new GacReferenceTypeWrapper(this,GacReferenceType.File),
        new GacReferenceTypeWrapper(this,GacReferenceType.RegistryKey)
        };

      this.cboReferenceType.DataSource = types;
      this.cboReferenceType.DisplayMember = "DisplayName";
      this.cboReferenceType.ValueMember = "Item";

    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Clearing Builder before disposal makes the Builder != null guards in the handlers ignore
        // any events raised while controls are torn down.
        this.Builder = null;
        // The tooltip manager is detached from the combo before it is disposed.
        this.comboBoxToolTipManager.ComboBox = null;
        comboBoxToolTipManager.Dispose();
        if (this.components != null)
          this.components.Dispose();
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Base returns null; BindAction and updateReferenceControls dereference it, so an override
    /// must return a non-null reference before binding.
    /// </summary>
    protected virtual GacReferenceInfo ActionReference
    {
      get
      {
        return null;
      }
    }

    protected virtual void InvalidateBuilder()
    {
    }

    protected virtual String GetReferenceTypeIdentityLabel(GacReferenceType type)
    {
      return String.Empty;
    }

    protected virtual string GetReferenceTypeToolTip(GacReferenceType Item)
    {
      return String.Empty;
    }

    /// <summary>
    /// The combo selection and target folder are assigned before their change events are
    /// subscribed, so the initial values do not write back or invalidate; updateReferenceControls
    /// is then called once by hand to sync visibility.
    /// </summary>
    protected override void BindAction()
    {
      // OnPropertyChanged pushes each keystroke into the source, and each push raises
      // BindingComplete.
      var binding = new Binding("Text", Builder, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
      binding.BindingComplete += this.binding_BindingComplete;
      txtDescription.DataBindings.Add(binding);

      binding = new Binding("Text", ActionReference, "Identifier", true, DataSourceUpdateMode.OnPropertyChanged);
      binding.BindingComplete += this.binding_BindingComplete;
      txtReferenceIdentity.DataBindings.Add(binding);

      binding = new Binding("Text", ActionReference, "Description", true, DataSourceUpdateMode.OnPropertyChanged);
      binding.BindingComplete += this.binding_BindingComplete;
      txtReferenceDescription.DataBindings.Add(binding);

      ctReferenceIdentityFolder.TargetFolder = ActionReference.IdentifierFolder;
      ctReferenceIdentityFolder.TargetFolderUpdated += new EventHandler(ctReferenceIdentityFolder_TargetFolderUpdated);

      cboReferenceType.SelectedValue = ActionReference.Type;
      cboReferenceType.SelectedValueChanged += new EventHandler(cboReferenceType_SelectedValueChanged);
      updateReferenceControls();
    }

    /// <summary>
    /// Example: File shows both panels and, if IdentifierFolder is null, gives it a new empty
    /// TargetFolderInfo; None hides pnlReference, and with it the nested folder panel.
    /// </summary>
    private void updateReferenceControls()
    {

      pnlReferenceIdentityFolder.Visible = ActionReference.Type == GacReferenceType.File;
      pnlReference.Visible = ActionReference.Type != GacReferenceType.None;
      if (ActionReference.Type == GacReferenceType.File && ActionReference.IdentifierFolder == null)
      {
        ActionReference.IdentifierFolder = new TargetFolderInfo();
        ctReferenceIdentityFolder.TargetFolder = ActionReference.IdentifierFolder;
      }
      lblIdentity.Text = this.GetReferenceTypeIdentityLabel(ActionReference.Type);
    }

    private void cboReferenceType_SelectedValueChanged(object sender, EventArgs e)
    {
      if (Builder != null)
      {
        // The cast holds because the items are GacReferenceTypeWrapper and ValueMember is Item.
        ActionReference.Type = (GacReferenceType)cboReferenceType.SelectedValue;
        updateReferenceControls();
        InvalidateBuilder();
      }
    }

    void ctReferenceIdentityFolder_TargetFolderUpdated(object sender, EventArgs e)
    {
      InvalidateBuilder();
    }

    void binding_BindingComplete(object sender, BindingCompleteEventArgs e)
    {
      // Only control-to-source updates invalidate; source-to-control formatting passes do not.
      if (Builder != null && e.BindingCompleteContext == BindingCompleteContext.DataSourceUpdate)
      {
        InvalidateBuilder();
      }
    }

    protected override void UnbindAction()
    {
      // A new delegate for the same instance method compares equal, so this removes the handler
      // added in BindAction.
      cboReferenceType.SelectedValueChanged -= new EventHandler(cboReferenceType_SelectedValueChanged);
      ctReferenceIdentityFolder.TargetFolderUpdated -= new EventHandler(ctReferenceIdentityFolder_TargetFolderUpdated);
      ctReferenceIdentityFolder.TargetFolder = null;

      // The Count checks let this run on controls that hold no bindings.
      if (txtDescription.DataBindings.Count > 0)
      {
        var binding = txtDescription.DataBindings["Text"];
        binding.BindingComplete -= this.binding_BindingComplete;
        txtDescription.DataBindings.Remove(binding);
      }

      if (txtReferenceIdentity.DataBindings.Count > 0)
      {
        var binding = txtReferenceIdentity.DataBindings["Text"];
        binding.BindingComplete -= binding_BindingComplete;
        txtReferenceIdentity.DataBindings.Remove(binding);
      }

      if (txtReferenceDescription.DataBindings.Count > 0)
      {
        var binding = txtReferenceDescription.DataBindings["Text"];
        binding.BindingComplete -= this.binding_BindingComplete;
        txtReferenceDescription.DataBindings.Remove(binding);
      }
    }

    void comboBoxToolTipManager_ToolTipTextNeeded(object sender, ComboBoxToolTipTextNeededEventArgs e)
    {
      // e.Index indexes the combo items, which are the wrappers from DataSource.
      e.Text = ((GacReferenceTypeWrapper)this.cboReferenceType.Items[e.Index]).Description;
    }

    private void picHelp_Click(object sender, EventArgs e)
    {
      this.ShowHelp();
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GacActionBuilderEditor));
      this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
      this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
      this.ActionDescription = new System.Windows.Forms.Label();
      this.txtDescription = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.cboReferenceType = new System.Windows.Forms.ComboBox();
      this.lblIdentity = new System.Windows.Forms.Label();
      this.txtReferenceIdentity = new ExpansionTextBox();
      this.label6 = new System.Windows.Forms.Label();
      this.txtReferenceDescription = new ExpansionTextBox();
      this.comboBoxToolTipManager = new Ralbevio.LannoRex.Update.MakeUpdate.ComboBoxToolTipManager();
      this.label7 = new System.Windows.Forms.Label();
      this.ctReferenceIdentityFolder = new TargetFolderEditor();
      this.pnlReferenceIdentityFolder = new System.Windows.Forms.Panel();
      this.pnlReference = new System.Windows.Forms.Panel();
      this.label2 = new System.Windows.Forms.Label();
      this.txtAssembly = new ExpansionTextBox();
      this.picHelp = new System.Windows.Forms.PictureBox();
      this.pnlReferenceIdentityFolder.SuspendLayout();
      this.pnlReference.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
      this.SuspendLayout();
      // 
      // cmdAddFile
      // 
      resources.ApplyResources(this.cmdAddFile, "cmdAddFile");
      this.cmdAddFile.Name = "cmdAddFile";
      // 
      // cmdRemoveFile
      // 
      resources.ApplyResources(this.cmdRemoveFile, "cmdRemoveFile");
      this.cmdRemoveFile.Name = "cmdRemoveFile";
      // 
      // ActionDescription
      // 
      resources.ApplyResources(this.ActionDescription, "ActionDescription");
      this.ActionDescription.Name = "ActionDescription";
      // 
      // txtDescription
      // 
      resources.ApplyResources(this.txtDescription, "txtDescription");
      this.txtDescription.Name = "txtDescription";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // cboReferenceType
      // 
      this.cboReferenceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboReferenceType.FormattingEnabled = true;
      resources.ApplyResources(this.cboReferenceType, "cboReferenceType");
      this.cboReferenceType.Name = "cboReferenceType";
      // 
      // lblIdentity
      // 
      resources.ApplyResources(this.lblIdentity, "lblIdentity");
      this.lblIdentity.Name = "lblIdentity";
      // 
      // txtReferenceIdentity
      // 
      resources.ApplyResources(this.txtReferenceIdentity, "txtReferenceIdentity");
      this.txtReferenceIdentity.Name = "txtReferenceIdentity";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // txtReferenceDescription
      // 
      resources.ApplyResources(this.txtReferenceDescription, "txtReferenceDescription");
      this.txtReferenceDescription.Name = "txtReferenceDescription";
      // 
      // comboBoxToolTipManager
      // 
      this.comboBoxToolTipManager.ComboBox = this.cboReferenceType;
      this.comboBoxToolTipManager.ToolTipTextNeeded += new System.EventHandler<Ralbevio.LannoRex.Update.MakeUpdate.ComboBoxToolTipTextNeededEventArgs>(this.comboBoxToolTipManager_ToolTipTextNeeded);
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // ctReferenceIdentityFolder
      // 
      resources.ApplyResources(this.ctReferenceIdentityFolder, "ctReferenceIdentityFolder");
      this.ctReferenceIdentityFolder.BackColor = System.Drawing.SystemColors.Window;
      this.ctReferenceIdentityFolder.Name = "ctReferenceIdentityFolder";
      // 
      // pnlReferenceIdentityFolder
      // 
      resources.ApplyResources(this.pnlReferenceIdentityFolder, "pnlReferenceIdentityFolder");
      this.pnlReferenceIdentityFolder.Controls.Add(this.ctReferenceIdentityFolder);
      this.pnlReferenceIdentityFolder.Controls.Add(this.label7);
      this.pnlReferenceIdentityFolder.Name = "pnlReferenceIdentityFolder";
      // 
      // pnlReference
      // 
      resources.ApplyResources(this.pnlReference, "pnlReference");
      this.pnlReference.Controls.Add(this.txtReferenceDescription);
      this.pnlReference.Controls.Add(this.lblIdentity);
      this.pnlReference.Controls.Add(this.label6);
      this.pnlReference.Controls.Add(this.txtReferenceIdentity);
      this.pnlReference.Controls.Add(this.pnlReferenceIdentityFolder);
      this.pnlReference.Name = "pnlReference";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // txtAssembly
      // 
      resources.ApplyResources(this.txtAssembly, "txtAssembly");
      this.txtAssembly.Name = "txtAssembly";
      // 
      // picHelp
      // 
      resources.ApplyResources(this.picHelp, "picHelp");
      this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
      this.picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Help;
      this.picHelp.Name = "picHelp";
      this.picHelp.TabStop = false;
      this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
      // 
      // GacActionBuilderEditor
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.Controls.Add(this.picHelp);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.cboReferenceType);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.txtDescription);
      this.Controls.Add(this.txtAssembly);
      this.Controls.Add(this.ActionDescription);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.pnlReference);
      this.MinimumSize = new System.Drawing.Size(354, 315);
      this.Name = "GacActionBuilderEditor";
      this.pnlReferenceIdentityFolder.ResumeLayout(false);
      this.pnlReferenceIdentityFolder.PerformLayout();
      this.pnlReference.ResumeLayout(false);
      this.pnlReference.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }


    /// <summary>
    /// A combo item for one reference type, with a display name taken from an attribute and a
    /// tooltip taken from the owning editor.
    /// </summary>
    [Ralbevio.LannoRex.Update.Engine.PreserveVisibleNames]
    class GacReferenceTypeWrapper : ComboBoxItemWrapper<GacReferenceType>
    {
      string mDisplayName;
      GacActionBuilderEditor mOwner;

      public GacReferenceTypeWrapper(GacActionBuilderEditor owner, GacReferenceType item)
        : base(item)
      {
        this.mOwner = owner;
      }

      public override string DisplayName
      {
        get
        {
          // Null means not yet computed; the result is cached after the first lookup.
          if (mDisplayName == null)
          {
            var attrib = getAttribute<ResourceFieldDisplayNameAttribute>();
            if (attrib != null)
              mDisplayName = attrib.DisplayName;
            else
              mDisplayName = base.DisplayName;
          }
          return mDisplayName;
        }
      }

      public override string Description
      {
        get
        {
          // Not cached: the owner's virtual lookup runs on each request.
          return this.mOwner.GetReferenceTypeToolTip(this.Item);
        }
      }

      T getAttribute<T>()
        where T : class
      {
        // The enum value's name selects its public field, so attributes declared on that member
        // are read; if none is of type T, the result is null.
        var fieldInfo = typeof(GacReferenceType).GetField(Item.ToString());
        var attribs = fieldInfo.GetCustomAttributes(typeof(T), false);
        if (attribs != null && attribs.Length > 0)
        {
          foreach (var attrib in attribs)
          {
            var castAttrib = attrib as T;
            if (castAttrib != null)
              return castAttrib;
          } // endfor
        }
        return default(T);
      }
    }
  }
} // namespace
