namespace Ralbevio.LannoRex.Update.MakeUpdate
{
    using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

    partial class RestartWindowsActionBuilderEditor
    {

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label ActionDescription;
        private System.Windows.Forms.TextBox txtDescription;
        private System.Windows.Forms.ToolStripMenuItem cmdAddFile;
        private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;
        private ExpansionTextBox txtMessage;
        private System.Windows.Forms.PictureBox picHelp;
        private System.Windows.Forms.CheckBox chkPrompt;
        private System.Windows.Forms.Panel pnlMessage;
        private System.Windows.Forms.CheckBox chkAbortIfFailed;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// Initializes the control.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RestartWindowsActionBuilderEditor));
            this.label1 = new System.Windows.Forms.Label();
            this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
            this.ActionDescription = new System.Windows.Forms.Label();
            this.txtDescription = new System.Windows.Forms.TextBox();
            this.txtMessage = new ExpansionTextBox();
            this.picHelp = new System.Windows.Forms.PictureBox();
            this.chkPrompt = new System.Windows.Forms.CheckBox();
            this.pnlMessage = new System.Windows.Forms.Panel();
            this.chkAbortIfFailed = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
            this.pnlMessage.SuspendLayout();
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
            // txtMessage
            // 
            resources.ApplyResources(this.txtMessage, "txtMessage");
            this.txtMessage.Name = "txtMessage";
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
            // chkPrompt
            // 
            resources.ApplyResources(this.chkPrompt, "chkPrompt");
            this.chkPrompt.Name = "chkPrompt";
            this.chkPrompt.UseVisualStyleBackColor = true;
            this.chkPrompt.CheckedChanged += new System.EventHandler(this.chkPrompt_CheckedChanged);
            // 
            // pnlMessage
            // 
            resources.ApplyResources(this.pnlMessage, "pnlMessage");
            this.pnlMessage.Controls.Add(this.label1);
            this.pnlMessage.Controls.Add(this.txtMessage);
            this.pnlMessage.Name = "pnlMessage";
            // 
            // chkAbortIfFailed
            // 
            resources.ApplyResources(this.chkAbortIfFailed, "chkAbortIfFailed");
            this.chkAbortIfFailed.Name = "chkAbortIfFailed";
            this.chkAbortIfFailed.UseVisualStyleBackColor = true;
            this.chkAbortIfFailed.CheckedChanged += new System.EventHandler(this.chkAbortIfFailed_CheckedChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // RestartWindowsActionBuilderEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.chkAbortIfFailed);
            this.Controls.Add(this.picHelp);
            this.Controls.Add(this.chkPrompt);
            this.Controls.Add(this.txtDescription);
            this.Controls.Add(this.ActionDescription);
            this.Controls.Add(this.pnlMessage);
            this.MinimumSize = new System.Drawing.Size(300, 174);
            this.Name = "RestartWindowsActionBuilderEditor";
            ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
            this.pnlMessage.ResumeLayout(false);
            this.pnlMessage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
