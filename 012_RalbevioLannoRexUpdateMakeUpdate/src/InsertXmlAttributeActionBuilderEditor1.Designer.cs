namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	partial class InsertXmlAttributeActionBuilderEditor
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null; 
		private System.Windows.Forms.Label label3;
		private ExpansionTextBox txtNewName;
		private ExpansionTextBox txtNewValue;
		private System.Windows.Forms.Label label4;
		private ExpansionTextBox txtNamespaceUri;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertXmlAttributeActionBuilderEditor));
			this.label3 = new System.Windows.Forms.Label();
			this.txtNewName = new ExpansionTextBox();
			this.txtNewValue = new ExpansionTextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtNamespaceUri = new ExpansionTextBox();
			((System.ComponentModel.ISupportInitialize)(this.gridNamespaceMappings)).BeginInit();
			this.SuspendLayout();
			//
			// lblXPath
			//
			resources.ApplyResources(this.lblXPath, "lblXPath");
			//
			// lblMultipleNodeBehavior
			//
			resources.ApplyResources(this.lblMultipleNodeBehavior, "lblMultipleNodeBehavior");
			//
			// cboMultipleNodeBehavior
			//
			resources.ApplyResources(this.cboMultipleNodeBehavior, "cboMultipleNodeBehavior");
			//
			// lblNamespaceMappings
			//
			resources.ApplyResources(this.lblNamespaceMappings, "lblNamespaceMappings");
			//
			// gridNamespaceMappings
			//
			resources.ApplyResources(this.gridNamespaceMappings, "gridNamespaceMappings");
			//
			// label3
			//
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			//
			// txtNewName
			//
			resources.ApplyResources(this.txtNewName, "txtNewName");
			this.txtNewName.Name = "txtNewName";
			//
			// txtNewValue
			//
			resources.ApplyResources(this.txtNewValue, "txtNewValue");
			this.txtNewValue.Name = "txtNewValue";
			//
			// label4
			//
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			//
			// txtNamespaceUri
			//
			resources.ApplyResources(this.txtNamespaceUri, "txtNamespaceUri");
			this.txtNamespaceUri.Name = "txtNamespaceUri";
			//
			// InsertXmlAttributeActionBuilderEditor
			//
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.label4);
			this.Controls.Add(this.txtNamespaceUri);
			this.Controls.Add(this.txtNewValue);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtNewName);
			this.MinimumSize = new System.Drawing.Size(354, 380);
			this.Name = "InsertXmlAttributeActionBuilderEditor";
			this.Controls.SetChildIndex(this.cboMultipleNodeBehavior, 0);
			this.Controls.SetChildIndex(this.lblMultipleNodeBehavior, 0);
			this.Controls.SetChildIndex(this.lblNamespaceMappings, 0);
			this.Controls.SetChildIndex(this.gridNamespaceMappings, 0);
			this.Controls.SetChildIndex(this.label2, 0);
			this.Controls.SetChildIndex(this.txtNewName, 0);
			this.Controls.SetChildIndex(this.label3, 0);
			this.Controls.SetChildIndex(this.lblXPath, 0);
			this.Controls.SetChildIndex(this.txtNewValue, 0);
			this.Controls.SetChildIndex(this.txtNamespaceUri, 0);
			this.Controls.SetChildIndex(this.label4, 0);
			((System.ComponentModel.ISupportInitialize)(this.gridNamespaceMappings)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
