using System;
using System.Windows.Forms;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	// --------------------------------------------------------		
	internal partial class CommentActionBuilderEditor : ActionBuilderEditor
	{
		
		// --------------------------------------------------------		
		// IContainer
		// --------------------------------------------------------		
		#region IContainer
		// Required designer variable.
		private System.ComponentModel.IContainer components;
		#endregion
		
		// --------------------------------------------------------		
		// controls
		// --------------------------------------------------------		
		#region controls
		private System.Windows.Forms.Label ActionDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ToolStripMenuItem cmdAddFile;
		private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;
		private System.Windows.Forms.PictureBox picHelp;
		#endregion

		// --------------------------------------------------------		
		// Windows Form Designer generated code
		// --------------------------------------------------------		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommentActionBuilderEditor));
			this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
			this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.picHelp = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
			this.SuspendLayout();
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
			// CommentActionBuilderEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.picHelp);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.ActionDescription);
			this.MinimumSize = new System.Drawing.Size(300, 40);
			this.Name = "CommentActionBuilderEditor";
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
