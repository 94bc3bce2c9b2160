namespace Ralbevio.LannoRex.Update.MakeUpdate
{
  partial class SqlDbBeginTransactionActionBuilderEditor
  {
    /// <summary> 
    /// Variabile di progettazione necessaria.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Pulire le risorse in uso.
    /// </summary>
    /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Codice generato da Progettazione componenti

    /// <summary> 
    /// Metodo necessario per il supporto della finestra di progettazione. Non modificare
    /// il contenuto del metodo con l'editor di codice.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlDbBeginTransactionActionBuilderEditor));
      this.ActionDescription = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.cboIsolationLevel = new System.Windows.Forms.ComboBox();
      this.txtTransactionSharedProperty = new ExpansionTextBox();
      this.label2 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
      this.SuspendLayout();
      // 
      // txtDescription
      // 
      resources.ApplyResources(this.txtDescription, "txtDescription");
      // 
      // picHelp
      // 
      resources.ApplyResources(this.picHelp, "picHelp");
      // 
      // lblSharedProperty
      // 
      resources.ApplyResources(this.lblSharedProperty, "lblSharedProperty");
      // 
      // cboSharedProperty
      // 
      resources.ApplyResources(this.cboSharedProperty, "cboSharedProperty");
      // 
      // ActionDescription
      // 
      resources.ApplyResources(this.ActionDescription, "ActionDescription");
      this.ActionDescription.Name = "ActionDescription";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // cboIsolationLevel
      // 
      this.cboIsolationLevel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cboIsolationLevel.FormattingEnabled = true;
      resources.ApplyResources(this.cboIsolationLevel, "cboIsolationLevel");
      this.cboIsolationLevel.Name = "cboIsolationLevel";
      // 
      // txtTransactionSharedProperty
      // 
      resources.ApplyResources(this.txtTransactionSharedProperty, "txtTransactionSharedProperty");
      this.txtTransactionSharedProperty.Name = "txtTransactionSharedProperty";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // SqlDbBeginTransactionActionBuilderEditor
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.txtTransactionSharedProperty);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.cboIsolationLevel);
      this.MinimumSize = new System.Drawing.Size(328, 164);
      this.Name = "SqlDbBeginTransactionActionBuilderEditor";
      this.Controls.SetChildIndex(this.cboIsolationLevel, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.picHelp, 0);
      this.Controls.SetChildIndex(this.txtDescription, 0);
      this.Controls.SetChildIndex(this.lblSharedProperty, 0);
      this.Controls.SetChildIndex(this.cboSharedProperty, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this.txtTransactionSharedProperty, 0);
      ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    private System.Windows.Forms.Label ActionDescription;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.ComboBox cboIsolationLevel;
    private ExpansionTextBox txtTransactionSharedProperty;
    private System.Windows.Forms.Label label2;
  }
}
