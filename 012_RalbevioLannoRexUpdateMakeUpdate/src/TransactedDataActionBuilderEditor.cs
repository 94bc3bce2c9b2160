/*
 * Edits the transaction key and description of a transacted data action. BindAction fills the
 * drop-down with the keys of every begin-transaction action builder in the builder's project,
 * sorted by name, and selects the action's current key. If that key is not in the list, it is
 * added at index 0 as a placeholder item marked not real. The combo handlers take the placeholder
 * out while the list is open and put it back if nothing ends up selected. Every handler writes
 * straight to Builder or Builder.Action and calls Invalidate. UnbindAction detaches exactly the
 * handlers BindAction attached, so the two calls must come in pairs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  /// <summary>
  /// Base editor control for <see cref="TransactedDataActionBuilder"/>.
  /// </summary>
  /// <include file='Note.xml' path='Note/note[@type="inherit"]' />
  [PreserveVisibleNames]
  internal class TransactedDataActionBuilderEditor : ActionBuilderEditor
  {
    public TransactedDataActionBuilderEditor()
    {
      InitializeComponent();
    }

    /// <summary>
    /// This hides the base Builder with a cast to TransactedDataActionBuilder, giving null for any
    /// other builder type; the code below uses it without a null check.
    /// </summary>
    private TransactedDataActionBuilder Builder
    {
      get { return base.Builder as TransactedDataActionBuilder; }
    }

    protected override void BindAction()
    {
      Engine.TransactedDataAction action = Builder.Action;

      #region Setup cboTransactionName
      if (Builder.Project != null)
      {
        // Names found in the project are marked real, and only non-real items are ever removed. A
        // key used by several begin-transaction builders appears once per builder.
        List<TransactionNameItem> transactionNames = new List<TransactionNameItem>();
        foreach (ProjectActionList actionList in Builder.Project.ActionLists)
        {
          foreach (Engine.Core.Design.ActionBuilder actionBuilder in actionList.ActionBuilders)
          {
            BeginTransactionActionBuilder beginTransactionActionBuilder = actionBuilder as BeginTransactionActionBuilder;
            if (beginTransactionActionBuilder != null)
            {
              // NOTE:  The list of existing transaction names is gathered from the associated project.
              // This lead into some potential spots for failure if the project is no longer associated
              // with the action builder.  For now, this is safe to check for and ignore this scenario.
              transactionNames.Add(new TransactionNameItem(beginTransactionActionBuilder.Action.TransactionKey, true));
            }
          }
        }

        // Sorting uses the current culture, so keys "Beta" and "Alpha" are listed as "Alpha",
        // "Beta".
        transactionNames.Sort(delegate(TransactionNameItem a, TransactionNameItem b)
        {
          return string.Compare(a.Name, b.Name, StringComparison.CurrentCulture);
        });

        cboTransactionName.Items.AddRange(transactionNames.ToArray());
      }

      // This gives -1 when no item matches the action's key, and always when Project is null and
      // the list is empty.
      int index = cboTransactionName.Items.IndexOf(action.TransactionKey);
      if (index != -1)
      {
        cboTransactionName.SelectedIndex = index;
      }
      else
      {
        // For example, if the key is "T1" and no begin-transaction builder declares it, "T1"
        // becomes a non-real item at index 0 and is selected, so the current value stays visible.
        cboTransactionName.Items.Insert(0, new TransactionNameItem(action.TransactionKey, false));
        cboTransactionName.SelectedIndex = 0;
      }
      #endregion

      txtDescription.Text = Builder.Description;

      // Handlers are attached only after the initial selection and text are set, so filling the
      // controls does not write back to the builder or invalidate it.
      txtDescription.TextChanged += new EventHandler(txtDescription_TextChanged);
      cboTransactionName.DropDown += new EventHandler(cboTransactionName_DropDown);
      cboTransactionName.DropDownClosed += new EventHandler(cboTransactionName_DropDownClosed);
      cboTransactionName.SelectedIndexChanged += new EventHandler(cboTransactionName_SelectedIndexChanged);
    }

    /// <summary>
    /// This is true from DropDown until DropDownClosed, and while it is set updateTransactionKey
    /// ignores selection changes.
    /// </summary>
    private bool mSuspendChangeTransactionKey = false;

    private void cboTransactionName_DropDown(object sender, EventArgs e)
    {
      // Since the transaction key is the first item in the list,
      // and we want to remove that unless it is selected, we need to
      // set a flag to avoid calling the change handler in what is a bogus
      // change.
      mSuspendChangeTransactionKey = true;

      if ((cboTransactionName.Items.Count > 0) && (!((TransactionNameItem)cboTransactionName.Items[0]).IsReal))
      {
        cboTransactionName.Items.RemoveAt(0);
      }
    }

    private void cboTransactionName_DropDownClosed(object sender, EventArgs e)
    {
      mSuspendChangeTransactionKey = false;

      // The handler clears the flag first so the updateTransactionKey call below is not skipped.
      // If the placeholder was removed and nothing was chosen, it is put back at index 0 and
      // reselected.
      if ((cboTransactionName.SelectedIndex == -1) &&
          (cboTransactionName.Items.IndexOf(Builder.Action.TransactionKey) == -1))
      {
        cboTransactionName.Items.Insert(0, new TransactionNameItem(Builder.Action.TransactionKey, false));
        cboTransactionName.SelectedIndex = 0;
      }

      updateTransactionKey();
    }

    private void cboTransactionName_SelectedIndexChanged(object sender, EventArgs e)
    {
      updateTransactionKey();
    }

    /// <summary>
    /// This reads the name of the selected item and does nothing if it equals the current key. The
    /// cast assumes an item is selected. When the key changes and the selected item is not at index
    /// 0, a non-real placeholder at index 0 is dropped before the key is written and
    /// Invalidate(true) is called.
    /// </summary>
    private void updateTransactionKey()
    {
      if (!mSuspendChangeTransactionKey)
      {
        string transactionKey = ((TransactionNameItem)cboTransactionName.SelectedItem).Name;

        if (transactionKey != Builder.Action.TransactionKey)
        {
          if ((cboTransactionName.SelectedIndex > 0) && (cboTransactionName.Items.Count > 0) && (!((TransactionNameItem)cboTransactionName.Items[0]).IsReal))
          {
            cboTransactionName.Items.RemoveAt(0);
          }

          Builder.Action.TransactionKey = transactionKey;

          Builder.Invalidate(true);
        }
      }
    }

    private void txtDescription_TextChanged(object sender, EventArgs e)
    {
      Builder.Description = txtDescription.Text;
      // Description edits call Invalidate(false), while key changes call Invalidate(true).
      Builder.Invalidate(false);
    }

    /// <summary>
    /// Removing a newly created delegate works because delegates compare equal when they share a
    /// target and a method.
    /// </summary>
    protected override void UnbindAction()
    {
      txtDescription.TextChanged -= new EventHandler(txtDescription_TextChanged);
      cboTransactionName.DropDown -= new EventHandler(cboTransactionName_DropDown);
      cboTransactionName.DropDownClosed -= new EventHandler(cboTransactionName_DropDownClosed);
      cboTransactionName.SelectedIndexChanged -= new EventHandler(cboTransactionName_SelectedIndexChanged);
    }

    private void picHelp_Click(object sender, EventArgs e)
    {
      ShowHelp();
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransactedDataActionBuilderEditor));
      this.picHelp = new System.Windows.Forms.PictureBox();
      this.txtDescription = new System.Windows.Forms.TextBox();
      this.ActionDescription = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.cboTransactionName = new System.Windows.Forms.ComboBox();
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
      this.SuspendLayout();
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
      // txtDescription
      // 
      resources.ApplyResources(this.txtDescription, "txtDescription");
      this.txtDescription.Name = "txtDescription";
      // 
      // ActionDescription
      // 
      resources.ApplyResources(this.ActionDescription, "ActionDescription");
      this.ActionDescription.Name = "ActionDescription";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // cboTransactionName
      // 
      resources.ApplyResources(this.cboTransactionName, "cboTransactionName");
      this.cboTransactionName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboTransactionName.FormattingEnabled = true;
      this.cboTransactionName.Name = "cboTransactionName";
      // 
      // TransactedDataActionBuilderEditor
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.cboTransactionName);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.picHelp);
      this.Controls.Add(this.txtDescription);
      this.Controls.Add(this.ActionDescription);
      this.MinimumSize = new System.Drawing.Size(200, 86);
      this.Name = "TransactedDataActionBuilderEditor";
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }


    private System.Windows.Forms.Label ActionDescription;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label label2;
    /// <summary>
    /// These controls are protected so that a derived editor, TransactedQueryActionBuilderEditor,
    /// can apply its own resources to them in its InitializeComponent.
    /// </summary>
    protected System.Windows.Forms.TextBox txtDescription;
    protected System.Windows.Forms.ComboBox cboTransactionName;
    protected System.Windows.Forms.PictureBox picHelp;
    #endregion

    /// <summary>
    /// This is a combo entry whose displayed text is its Name. IsReal tells names taken from the
    /// project apart from a placeholder that carries the action's own key.
    /// </summary>
    private class TransactionNameItem
    {
      private string mName;
      private bool mIsReal;

      public TransactionNameItem(string name, bool isReal)
      {
        mName = name;
        mIsReal = isReal;
      }

      public string Name
      {
        get { return mName; }
      }

      public bool IsReal
      {
        get { return mIsReal; }
      }

      /// <summary>
      /// Equality depends only on the name, so a placeholder equals a real item with the same name,
      /// and an item also equals a string holding its name. GetHashCode uses the name as well, so
      /// the two stay consistent.
      /// </summary>
      public override bool Equals(object obj)
      {
        TransactionNameItem item = obj as TransactionNameItem;
        if (item != null)
        {
          return mName == item.mName;
        }

        string str = obj as string;
        return (str != null) && (mName == str);
      }

      public override int GetHashCode()
      {
        return mName.GetHashCode();
      }

      public override string ToString()
      {
        return mName;
      }
    }
  }
}
