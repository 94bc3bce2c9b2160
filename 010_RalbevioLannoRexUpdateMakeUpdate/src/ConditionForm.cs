/*
 * Dialog that lets the user type a condition, shows parse errors for it, lets them enter values
 * for the shared properties it references, and evaluates it. Each text change re-tokenizes and
 * rebuilds the expression in readCondition. That method rebuilds the row list from the properties
 * it finds and restores earlier values through a store keyed by name. The grid runs in virtual
 * mode: edits go into a cloned row and are copied back only when the row is validated. The test
 * button evaluates the last built expression against the committed row values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Conditionals;
using Ralbevio.LannoRex.Update.Engine.Conditionals.Expressions;
using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
using Ralbevio.LannoRex.Update.Controller;


namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
  internal class ConditionForm : Form
  {
    /// <summary>
    /// Last known value for each property name seen so far. It is kept across re-parses, so a value
    /// entered for a name comes back while that name is still, or again, in the condition.
    /// </summary>
    private Dictionary<string, object> mSharedPropertyStore;
    /// <summary>
    /// One entry per distinct shared property name in the current expression, in order of first
    /// appearance; entry i backs virtual grid row i.
    /// </summary>
    private List<ConditionSharedPropertyInfo> mSharedPropertyList;
    /// <summary>
    /// Exception from the last failed parse, or null after a successful one; the go-to-error link
    /// reads it.
    /// </summary>
    private Exception mError;
    /// <summary>
    /// Expression from the last successful parse; the test button evaluates it.
    /// </summary>
    private Expression mExpression;
    
    /// <summary>
    /// Row whose clone is held in mEditingValue, or -1 when no row is being edited.
    /// </summary>
    private int mEditingRowIndex;
    /// <summary>
    /// Working copy of the row being edited, so grid edits leave mSharedPropertyList unchanged
    /// until the row is validated.
    /// </summary>
    private ConditionSharedPropertyInfo mEditingValue;

    private System.ComponentModel.IContainer components;
    private TextBox txtCondition;
    private DataGridView gridSharedProperties;
    private DataGridViewTextBoxColumn colName;
    private DataGridViewComboBoxColumn colValueType;
    private DataGridViewTextBoxColumn colValue;
    private Label label1;
    private Label label2;
    private TextBox txtErrors;
    private LinkLabel lnkGoToError;
    private Panel pnlErrors;
    private Button btnTest;
    private Label label3;
    private Button btnOK;
    private Button btnCancel;
    private Label lblResult;

    public ConditionForm(string condition)
    {
      InitializeComponent();
      
      mEditingRowIndex = -1;
      AcceptButton = btnOK;
      CancelButton = btnCancel;

      // Setup combo for condition types
      colValueType.ValueType = typeof(ConditionSharedPropertyType);
      colValueType.DisplayMember = "Text";
      colValueType.ValueMember = "Value";

      // Each enum value is shown with the resource text named ConditionSharedPropertyType_ plus
      // the value's name, while the cell stores the enum value itself through ValueMember.
      List<SimpleValueTypeListItem<ConditionSharedPropertyType>> items =
        new List<SimpleValueTypeListItem<ConditionSharedPropertyType>>();
      foreach (ConditionSharedPropertyType propertyType in Enum.GetValues(typeof(ConditionSharedPropertyType)))
      {
        items.Add(new SimpleValueTypeListItem<ConditionSharedPropertyType>(
          propertyType, Resources.ResourceManager.GetString("ConditionSharedPropertyType_" + propertyType.ToString())));
      }
      colValueType.Items.AddRange(items.ToArray());

      mSharedPropertyStore = new Dictionary<string, object>();
      mSharedPropertyList = new List<ConditionSharedPropertyInfo>();
      txtCondition.Text = condition;


      // Assigning an empty text over an empty text box may raise no TextChanged, so the first
      // parse is run directly to give the grid and error panel their initial state.
      if (string.IsNullOrEmpty(condition))
      {
        readCondition();
      }
    }

    public string ConditionText
    {
      get { return txtCondition.Text; }
    }

    private void txtCondition_TextChanged(object sender, EventArgs e)
    {
      readCondition();
    }

    /// <summary>
    /// Rebuilds the expression and property rows from the current text. Current row values are
    /// saved into the store first so that clearing the list does not lose them. For example, if row
    /// A holds a value and the text is edited to reference both A and a new B, A gets its stored
    /// value back, typed String if that value is a string and Number otherwise, and B starts with
    /// an empty value.
    /// </summary>
    private void readCondition()
    {
      foreach (ConditionSharedPropertyInfo property in mSharedPropertyList)
      {
        mSharedPropertyStore[property.Name] = property.RealValue;
      }

      lblResult.Text = string.Empty;

      try
      {
        mError = null;
        mExpression = null;
        
        Tokenizer tokenizer = new Tokenizer(txtCondition.Text);
        // Build may throw while the text is still being typed; the catch below turns that into the
        // error panel rather than a failure.
        mExpression = ExpressionBuilder.Build(new ParsingContext(), tokenizer);

        if (mExpression != null)
        {
          // Get a list of shared properties
          List<SharedPropertyValue> properties = mExpression.GetExpressionItems<SharedPropertyValue>();
          mSharedPropertyList.Clear();

          // Used only as a set of names already added, so a property referenced several times gets
          // one row; a property with a null name gets no row.
          Dictionary<string, object> indexer = new Dictionary<string, object>();
          foreach (SharedPropertyValue property in properties)
          {
            if (property.Name != null && !indexer.ContainsKey(property.Name))
            {
              ConditionSharedPropertyInfo propertyInfo = new ConditionSharedPropertyInfo(property.Name);
              object value;
              if (mSharedPropertyStore.TryGetValue(property.Name, out value))
              {
                propertyInfo.RealValue = value;
                if (value is string)
                  propertyInfo.ValueType = ConditionSharedPropertyType.String;
                else
                  propertyInfo.ValueType = ConditionSharedPropertyType.Number;
              }
              else
              {
                propertyInfo.Value = string.Empty;
              }
              mSharedPropertyList.Add(propertyInfo);
              indexer[property.Name] = null;
            }
          }
        }

        pnlErrors.Visible = false;
        gridSharedProperties.Visible = true;
        gridSharedProperties.Invalidate();
        btnTest.Enabled = true;
      }
      catch (Exception ex)
      {
        // These exceptions are rethrown; any other one is treated as a parse error in possibly
        // unfinished input.
        if (
          ex is OutOfMemoryException || ex is System.Threading.ThreadAbortException ||
          ex is StackOverflowException)
        {
          throw;
        }

        // Should do nothing specific with the error since the condition might not be finished
        mSharedPropertyList.Clear();
        mError = ex;
        txtErrors.Text = mError.Message;
        // Only a SyntaxException carries a position, so the link is enabled only then.
        if (mError is SyntaxException)
          lnkGoToError.Enabled = true;
        else
          lnkGoToError.Enabled = false;

        gridSharedProperties.Visible = false;
        pnlErrors.Visible = true;

        btnTest.Enabled = false;
      }

      // In virtual mode the grid stores no data; RowCount decides how many rows it requests
      // through CellValueNeeded, and it is zero after a failed parse.
      gridSharedProperties.RowCount = mSharedPropertyList.Count;
    }


    #region Grid managment

    /// <summary>
    /// Discards the working copy, so the list keeps its values from before the edit.
    /// </summary>
    private void gridSharedProperties_CancelRowEdit(object sender, QuestionEventArgs e)
    {
      mEditingValue = null;
      mEditingRowIndex = -1;
    }

    /// <summary>
    /// Supplies each cell from the working copy when the row is the one being edited, and from the
    /// list otherwise. Requests past the end of the list get no value.
    /// </summary>
    private void gridSharedProperties_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
    {
      if (e.RowIndex >= mSharedPropertyList.Count)
        return;

      ConditionSharedPropertyInfo property;
      if (e.RowIndex == mEditingRowIndex)
        property = mEditingValue;
      else
        property = mSharedPropertyList[e.RowIndex];

      DataGridViewColumn column = gridSharedProperties.Columns[e.ColumnIndex];
      if (column == colName)
      {
        e.Value = property.Name;
      }
      else if (column == colValueType)
      {
        e.Value = property.ValueType;
      }
      else if (column == colValue)
      {
        e.Value = property.Value;
      }
    }

    private void gridSharedProperties_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
    {
      // The first push during an edit clones the row; later pushes reuse that copy.
      if (e.RowIndex < mSharedPropertyList.Count)
      {
        if (mEditingValue == null)
          mEditingValue = mSharedPropertyList[e.RowIndex].Clone();
        mEditingRowIndex = e.RowIndex;
      }

      DataGridViewColumn column = gridSharedProperties.Columns[e.ColumnIndex];
      if (column == colValueType)
      {
        mEditingValue.ValueType = (ConditionSharedPropertyType)e.Value;

        // Redraws the cell from the working copy.
        gridSharedProperties.UpdateCellValue(colValueType.Index, e.RowIndex);
      }
      else if (column == colValue)
      {
        // Exceptions from assigning the text are swallowed, except the ones listed, so a value the
        // setter rejects does not end the edit. The cell is then refreshed so it shows what the
        // copy actually holds.
        try
        {
          mEditingValue.Value = (string)e.Value;
          	} catch (Exception ex)
        {
          if (ex as StackOverflowException != null || ex as System.NullReferenceException != null || ex as OutOfMemoryException != null || ex as System.Threading.ThreadAbortException != null)
            throw;
        }
        gridSharedProperties.UpdateCellValue(colValue.Index, e.RowIndex);
      }
    }

    /// <summary>
    /// Commits the working copy into the list only when it belongs to the row being validated.
    /// </summary>
    private void gridSharedProperties_RowValidated(object sender, DataGridViewCellEventArgs e)
    {
      if (mEditingValue != null && e.RowIndex < mSharedPropertyList.Count && e.RowIndex == mEditingRowIndex)
      {
        // Replace the item
        mSharedPropertyList[e.RowIndex] = mEditingValue;
        mEditingValue = null;
        mEditingRowIndex = -1;
      }
      else
      {
        if (gridSharedProperties.ContainsFocus)
        {
          // No editing style change was made, we can clear up our editing variables
          mEditingValue = null;
          mEditingRowIndex = -1;
        }
      }
    }

    /// <summary>
    /// Column is used as a character offset into the text box; a position outside the text leaves
    /// the caret where it is.
    /// </summary>
    private void lnkGoToError_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      SyntaxException syntaxError = mError as SyntaxException;
      if (syntaxError != null)
      {
        int pos = syntaxError.Position.Column;
        if (pos >= 0 && pos < txtCondition.TextLength)
        {
          txtCondition.Select(pos, 0);
          txtCondition.Focus();
        }
      }
    }

    #endregion

    /// <summary>
    /// Values come from mSharedPropertyList, not from an unvalidated working copy.
    /// InvalidOperationException from evaluation is shown in the result label; other exceptions are
    /// not caught here.
    /// </summary>
    private void btnTest_Click(object sender, EventArgs e)
    {
      Hashtable context = new Hashtable();
      foreach (ConditionSharedPropertyInfo property in mSharedPropertyList)
      {
        context[property.Name] = property.RealValue;
      }

      if (mExpression != null)
      {
        EvaluationContext ctx = new EvaluationContext(context);
        try
        {
          lblResult.Text = mExpression.Evaluate(ctx).IsTrue.ToString();
        }
        catch (InvalidOperationException ex)
        {
          lblResult.Text = string.Format(CultureInfo.CurrentCulture, Resources.Condition_TestResult_ErrorFormat, ex.Message);
        }
      }
      else
      {
        lblResult.Text = Resources.Condition_TestResult_NoExpression;
      }
    }

    /// <summary>
    /// The title-bar help button shows quick help for the active control.
    /// </summary>
    protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
    {
      HelpUtility.HandleQuickHelp(this, this.ActiveControl);

      // Don't do any more help processing
      e.Cancel = true;
    }

    /// <summary>
    /// A help request, such as F1, opens the condition tester topic, and marking it handled stops
    /// it from going further.
    /// </summary>
    protected override void OnHelpRequested(HelpEventArgs e)
    {
      HelpUtility.ShowHelpTopic(HelpTopic.ConditionTester);
      e.Handled = true;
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

    /// <summary>
    /// Designer setup: creates controls, applies localized layout from resources, puts the grid in
    /// virtual mode and wires the text and grid event handlers.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConditionForm));
      DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
      txtCondition = new TextBox();
      gridSharedProperties = new DataGridView();
      colName = new DataGridViewTextBoxColumn();
      colValueType = new DataGridViewComboBoxColumn();
      colValue = new DataGridViewTextBoxColumn();
      label1 = new Label();
      label2 = new Label();
      txtErrors = new TextBox();
      lnkGoToError = new LinkLabel();
      pnlErrors = new Panel();
      btnTest = new Button();
      label3 = new Label();
      btnOK = new Button();
      btnCancel = new Button();
      lblResult = new Label();
      ((System.ComponentModel.ISupportInitialize)gridSharedProperties).BeginInit();
      pnlErrors.SuspendLayout();
      SuspendLayout();
      // 
      // txtCondition
      // 
      resources.ApplyResources(txtCondition, "txtCondition");
      txtCondition.Name = "txtCondition";
      txtCondition.TextChanged += new EventHandler(txtCondition_TextChanged);
      // 
      // gridSharedProperties
      // 
      gridSharedProperties.AllowUserToAddRows = false;
      gridSharedProperties.AllowUserToDeleteRows = false;
      resources.ApplyResources(gridSharedProperties, "gridSharedProperties");
      gridSharedProperties.BorderStyle = BorderStyle.Fixed3D;
      headerStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
      headerStyle.BackColor = System.Drawing.SystemColors.Control;
      headerStyle.Font = new System.Drawing.Font("Tahoma", 8.25F);
      headerStyle.ForeColor = System.Drawing.SystemColors.WindowText;
      headerStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      headerStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      headerStyle.WrapMode = DataGridViewTriState.False;
      gridSharedProperties.ColumnHeadersDefaultCellStyle = headerStyle;
      gridSharedProperties.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      gridSharedProperties.Columns.AddRange(new DataGridViewColumn[] { colName, colValueType, colValue });
      gridSharedProperties.EditMode = DataGridViewEditMode.EditOnEnter;
      gridSharedProperties.Name = "gridSharedProperties";
      gridSharedProperties.VirtualMode = true;
      gridSharedProperties.CancelRowEdit += new QuestionEventHandler(gridSharedProperties_CancelRowEdit);
      gridSharedProperties.CellValueNeeded += new DataGridViewCellValueEventHandler(gridSharedProperties_CellValueNeeded);
      gridSharedProperties.RowValidated += new DataGridViewCellEventHandler(gridSharedProperties_RowValidated);
      gridSharedProperties.CellValuePushed += new DataGridViewCellValueEventHandler(gridSharedProperties_CellValuePushed);
      // 
      // colName
      // 
      resources.ApplyResources(colName, "colName");
      colName.Name = "colName";
      colName.ReadOnly = true;
      // 
      // colValueType
      // 
      resources.ApplyResources(colValueType, "colValueType");
      colValueType.Name = "colValueType";
      // 
      // colValue
      // 
      colValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
      resources.ApplyResources(colValue, "colValue");
      colValue.Name = "colValue";
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      // 
      // txtErrors
      // 
      resources.ApplyResources(txtErrors, "txtErrors");
      txtErrors.Name = "txtErrors";
      txtErrors.ReadOnly = true;
      // 
      // lnkGoToError
      // 
      resources.ApplyResources(lnkGoToError, "lnkGoToError");
      lnkGoToError.Name = "lnkGoToError";
      lnkGoToError.TabStop = true;
      lnkGoToError.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkGoToError_LinkClicked);
      // 
      // pnlErrors
      // 
      resources.ApplyResources(pnlErrors, "pnlErrors");
      pnlErrors.Controls.Add(txtErrors);
      pnlErrors.Controls.Add(lnkGoToError);
      pnlErrors.Name = "pnlErrors";
      // 
      // btnTest
      // 
      resources.ApplyResources(btnTest, "btnTest");
      btnTest.Name = "btnTest";
      btnTest.UseVisualStyleBackColor = true;
      btnTest.Click += new EventHandler(btnTest_Click);
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.Name = "label3";
      // 
      // btnOK
      // 
      resources.ApplyResources(btnOK, "btnOK");
      btnOK.DialogResult = DialogResult.OK;
      btnOK.Name = "btnOK";
      btnOK.UseVisualStyleBackColor = true;
      // 
      // btnCancel
      // 
      resources.ApplyResources(btnCancel, "btnCancel");
      btnCancel.DialogResult = DialogResult.Cancel;
      btnCancel.Name = "btnCancel";
      btnCancel.UseVisualStyleBackColor = true;
      // 
      // lblResult
      // 
      resources.ApplyResources(lblResult, "lblResult");
      lblResult.Name = "lblResult";
      // 
      // ConditionForm
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Dpi;
      Controls.Add(lblResult);
      Controls.Add(btnCancel);
      Controls.Add(btnOK);
      Controls.Add(label3);
      Controls.Add(btnTest);
      Controls.Add(label2);
      Controls.Add(label1);
      Controls.Add(txtCondition);
      Controls.Add(gridSharedProperties);
      Controls.Add(pnlErrors);
      HelpButton = true;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "ConditionForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)gridSharedProperties).EndInit();
      pnlErrors.ResumeLayout(false);
      pnlErrors.PerformLayout();
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion
  }
}
