/*
 * Edits a begin-transaction action in a Windows Forms panel. The constructor fills the
 * isolation-level drop-down with seven levels, each paired with a localized label. BindAction
 * connects the text box and drop-down to the builder's action, and UnbindAction removes those
 * connections. Drop-down changes are written straight to the action, and the builder is then
 * invalidated.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  [PreserveVisibleNames]
  internal partial class SqlDbBeginTransactionActionBuilderEditor : SqlDbActionBuilderEditor
  {
    public SqlDbBeginTransactionActionBuilderEditor()
    {
      InitializeComponent();

      cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.Unspecified,
        Properties.Resources.IsolationLevel_Unspecified));
      cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.Chaos,
        Properties.Resources.IsolationLevel_Chaos));
      cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.ReadCommitted,
        Properties.Resources.IsolationLevel_ReadCommitted));
      cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.ReadUncommitted,
        Properties.Resources.IsolationLevel_ReadUncommitted));
      cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.RepeatableRead,
        Properties.Resources.IsolationLevel_RepeatableRead));
      cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.Serializable,
        Properties.Resources.IsolationLevel_Serializable));
      cboIsolationLevel.Items.Add(new SimpleValueTypeListItem<IsolationLevel>(IsolationLevel.Snapshot,
        Properties.Resources.IsolationLevel_Snapshot));
    }

    /// <summary>
    /// Hides the base Builder with a typed view. The as-cast yields null if the base builder is
    /// some other type.
    /// </summary>
    private new SqlDbBeginTransactionActionBuilder Builder
    {
      get { return base.Builder as SqlDbBeginTransactionActionBuilder; }
    }

    protected override EditorHelpTopic HelpTopic
    {
      get { return EditorHelpTopic.SqlDbBeginTransactionActionEditor; }
    }

    protected override void BindAction()
    {
      base.BindAction();

      var builderAction = Builder.Action;

      AddActionBinding(txtTransactionSharedProperty, "Text", "TransactionPropertyName");
      // The handler is attached only after this assignment, so setting the initial selection does
      // not write back to the action.
      cboIsolationLevel.SelectedItem = builderAction.IsolationLevel;
      cboIsolationLevel.SelectedIndexChanged += cboIsolationLevel_SelectedIndexChanged;
    }

    private void cboIsolationLevel_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Stores the chosen item's wrapped enum value, not the list item itself.
      Builder.Action.IsolationLevel = ((SimpleValueTypeListItem<IsolationLevel>) cboIsolationLevel.SelectedItem).Value;
      Builder.Invalidate();
    }

    protected override void UnbindAction()
    {
      base.UnbindAction();

      RemoveBinding(txtTransactionSharedProperty, "Text");
      // Mirrors the subscription in BindAction, so rebinding does not stack duplicate handlers.
      cboIsolationLevel.SelectedIndexChanged -= cboIsolationLevel_SelectedIndexChanged;
    }
  }
}
