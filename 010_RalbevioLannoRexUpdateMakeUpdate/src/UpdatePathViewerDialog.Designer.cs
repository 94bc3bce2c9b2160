namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	partial class UpdatePathViewerDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdatePathViewerDialog));
			this.panel1 = new System.Windows.Forms.Panel();
			this.updatePathDisplay = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdatePathDisplay();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lblInfo = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.updatePathDisplay);
			this.panel1.Controls.Add(this.panel2);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// updatePathDisplay
			// 
			resources.ApplyResources(this.updatePathDisplay, "updatePathDisplay");
			this.updatePathDisplay.HideSkippedUpdates = false;
			this.updatePathDisplay.MinimumSize = new System.Drawing.Size(0, 32);
			this.updatePathDisplay.Name = "updatePathDisplay";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lblInfo);
			this.panel2.Controls.Add(this.btnClose);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// lblInfo
			// 
			resources.ApplyResources(this.lblInfo, "lblInfo");
			this.lblInfo.Name = "lblInfo";
			// 
			// btnClose
			// 
			resources.ApplyResources(this.btnClose, "btnClose");
			this.btnClose.Name = "btnClose";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// UpdatePathViewerDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdatePathViewerDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnClose;
		private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdatePathDisplay updatePathDisplay;
		private System.Windows.Forms.Label lblInfo;
	}
}
