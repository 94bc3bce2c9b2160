namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    partial class RunActionListActionBuilderEditor
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunActionListActionBuilderEditor));
            this.label1 = new System.Windows.Forms.Label();
            this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.cboListName = new System.Windows.Forms.ComboBox();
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
            // picHelp
            // 
            resources.ApplyResources(this.picHelp, "picHelp");
            this.picHelp.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picHelp.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.Properties.Resources.Help;
            this.picHelp.Name = "picHelp";
            this.picHelp.TabStop = false;
            this.picHelp.Click += new System.EventHandler(this.picHelp_Click);
            // 
            // cboListName
            // 
            resources.ApplyResources(this.cboListName, "cboListName");
            this.cboListName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboListName.FormattingEnabled = true;
            this.cboListName.Name = "cboListName";
            // 
            // RunActionListActionBuilderEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.cboListName);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.ActionDescription);
            this.Controls.Add(this.label1);
            this.MinimumSize = new System.Drawing.Size(300, 84);
            this.Name = "RunActionListActionBuilderEditor";
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label ActionDescription;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.ToolStripMenuItem cmdAddFile;
        private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;
        private System.Windows.Forms.PictureBox picHelp;
        private System.Windows.Forms.ComboBox cboListName;

    }
}
