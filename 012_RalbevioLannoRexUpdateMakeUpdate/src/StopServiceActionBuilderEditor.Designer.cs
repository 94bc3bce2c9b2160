namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	partial class StopServiceActionBuilderEditor
	{
		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StopServiceActionBuilderEditor));
			this.label1 = new System.Windows.Forms.Label();
			this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
			this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.txtServiceName = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cboTimeoutAction = new System.Windows.Forms.ComboBox();
			this.txtTimeout = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// cmdAddFile
			// 
			this.cmdAddFile.Name = "cmdAddFile";
			resources.ApplyResources(this.cmdAddFile, "cmdAddFile");
			// 
			// cmdRemoveFile
			// 
			this.cmdRemoveFile.Name = "cmdRemoveFile";
			resources.ApplyResources(this.cmdRemoveFile, "cmdRemoveFile");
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
			// txtServiceName
			// 
			resources.ApplyResources(this.txtServiceName, "txtServiceName");
			this.txtServiceName.Name = "txtServiceName";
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
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// cboTimeoutAction
			// 
			this.cboTimeoutAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboTimeoutAction.FormattingEnabled = true;
			resources.ApplyResources(this.cboTimeoutAction, "cboTimeoutAction");
			this.cboTimeoutAction.Name = "cboTimeoutAction";
			// 
			// txtTimeout
			// 
			resources.ApplyResources(this.txtTimeout, "txtTimeout");
			this.txtTimeout.Name = "txtTimeout";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// StopServiceActionBuilderEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cboTimeoutAction);
			this.Controls.Add(this.txtTimeout);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.picHelp);
			this.Controls.Add(this.txtServiceName);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.ActionDescription);
			this.Controls.Add(this.label1);
			this.MinimumSize = new System.Drawing.Size(300, 171);
			this.Name = "StopServiceActionBuilderEditor";
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label ActionDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ToolStripMenuItem cmdAddFile;
		private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;
		private ExpansionTextBox txtServiceName;
		private System.Windows.Forms.PictureBox picHelp;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox cboTimeoutAction;
		private System.Windows.Forms.TextBox txtTimeout;
		private System.Windows.Forms.Label label3;

	}
}
