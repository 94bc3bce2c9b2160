namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	partial class ManageCompareLocationsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageCompareLocationsForm));
			this.lstA = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateDirectoryList();
			this.contextMenuA = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmResetA = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmRemoveA = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmCopyAToB = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmShowDifferencesA = new System.Windows.Forms.ToolStripMenuItem();
			this.lstB = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateDirectoryList();
			this.contextMenuB = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmResetB = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmRemoveB = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmCopyBToA = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmShowDifferencesB = new System.Windows.Forms.ToolStripMenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.hlpUpdateListA = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
			this.lblLocationA = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel4 = new System.Windows.Forms.Panel();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.hlpUpdateListB = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
			this.lblLocationB = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btnCopyBToA = new System.Windows.Forms.Button();
			this.btnCopyAToB = new System.Windows.Forms.Button();
			this.btnResetA = new System.Windows.Forms.Button();
			this.btnRemoveA = new System.Windows.Forms.Button();
			this.btnRemoveB = new System.Windows.Forms.Button();
			this.btnResetB = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnPublish = new System.Windows.Forms.Button();
			this.btnSwitchLocations = new System.Windows.Forms.Button();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.pnlLoginA = new System.Windows.Forms.Panel();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.btnLoginA = new System.Windows.Forms.Button();
			this.panel6 = new System.Windows.Forms.Panel();
			this.chkStoreCredentialsA = new System.Windows.Forms.CheckBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtPasswordA = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtUserNameA = new System.Windows.Forms.TextBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.label5 = new System.Windows.Forms.Label();
			this.pnlLoginB = new System.Windows.Forms.Panel();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.btnLoginB = new System.Windows.Forms.Button();
			this.panel8 = new System.Windows.Forms.Panel();
			this.chkStoreCredentialsB = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.txtPasswordB = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.txtUserNameB = new System.Windows.Forms.TextBox();
			this.pictureBox4 = new System.Windows.Forms.PictureBox();
			this.label8 = new System.Windows.Forms.Label();
			this.pnlRepairA = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.btnRepairDirectoryA = new System.Windows.Forms.Button();
			this.lblCorruptedLocationA = new System.Windows.Forms.Label();
			this.pictureBox5 = new System.Windows.Forms.PictureBox();
			this.pnlRepairB = new System.Windows.Forms.Panel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.btnRepairDirectoryB = new System.Windows.Forms.Button();
			this.pictureBox6 = new System.Windows.Forms.PictureBox();
			this.lblCorruptedLocationB = new System.Windows.Forms.Label();
			this.lnkCompare = new System.Windows.Forms.LinkLabel();
			this.pnlA = new System.Windows.Forms.Panel();
			this.pnlB = new System.Windows.Forms.Panel();
			this.contextMenuA.SuspendLayout();
			this.contextMenuB.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel3.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel2.SuspendLayout();
			this.panel4.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.pnlLoginA.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.panel6.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			this.pnlLoginB.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			this.panel8.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
			this.pnlRepairA.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
			this.pnlRepairB.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
			this.pnlA.SuspendLayout();
			this.pnlB.SuspendLayout();
			this.SuspendLayout();
			// 
			// lstA
			// 
			this.lstA.ContextMenuStrip = this.contextMenuA;
			resources.ApplyResources(this.lstA, "lstA");
			this.lstA.FormattingEnabled = true;
			this.lstA.ListIdImage = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.AListImage;
			this.lstA.Name = "lstA";
			this.lstA.PairedList = this.lstB;
			this.lstA.ShowDifferentUpdates = true;
			this.lstA.StatusImageChanged += new System.EventHandler(this.lstA_StatusImageChanged);
			this.lstA.StatusTextChanged += new System.EventHandler(this.lstA_StatusTextChanged);
			this.lstA.ErrorChanged += new System.EventHandler(this.lstA_ErrorChanged);
			this.lstA.DirectoryCheckCompleted += new System.EventHandler(this.lstA_DirectoryCheckCompleted);
			this.lstA.SelectedIndexChanged += new System.EventHandler(this.lstA_SelectedIndexChanged);
			// 
			// contextMenuA
			// 
			this.contextMenuA.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsmResetA,
			this.tsmRemoveA,
			this.toolStripMenuItem1,
			this.tsmCopyAToB,
			this.toolStripMenuItem2,
			this.tsmShowDifferencesA});
			this.contextMenuA.Name = "contextMenuA";
			resources.ApplyResources(this.contextMenuA, "contextMenuA");
			// 
			// tsmResetA
			// 
			this.tsmResetA.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Edit_UndoHS;
			this.tsmResetA.Name = "tsmResetA";
			resources.ApplyResources(this.tsmResetA, "tsmResetA");
			this.tsmResetA.Click += new System.EventHandler(this.btnResetA_Click);
			// 
			// tsmRemoveA
			// 
			this.tsmRemoveA.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Delete2;
			this.tsmRemoveA.Name = "tsmRemoveA";
			resources.ApplyResources(this.tsmRemoveA, "tsmRemoveA");
			this.tsmRemoveA.Click += new System.EventHandler(this.btnRemoveA_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// tsmCopyAToB
			// 
			this.tsmCopyAToB.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.RoundArrowRight;
			this.tsmCopyAToB.Name = "tsmCopyAToB";
			resources.ApplyResources(this.tsmCopyAToB, "tsmCopyAToB");
			this.tsmCopyAToB.Click += new System.EventHandler(this.btnCopyAToB_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// tsmShowDifferencesA
			// 
			this.tsmShowDifferencesA.Name = "tsmShowDifferencesA";
			resources.ApplyResources(this.tsmShowDifferencesA, "tsmShowDifferencesA");
			this.tsmShowDifferencesA.Click += new System.EventHandler(this.tsmShowDifferences_Click);
			// 
			// lstB
			// 
			this.lstB.ContextMenuStrip = this.contextMenuB;
			resources.ApplyResources(this.lstB, "lstB");
			this.lstB.FormattingEnabled = true;
			this.lstB.ListIdImage = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.BListImage;
			this.lstB.Name = "lstB";
			this.lstB.PairedList = this.lstA;
			this.lstB.ShowDifferentUpdates = true;
			this.lstB.StatusImageChanged += new System.EventHandler(this.lstB_StatusImageChanged);
			this.lstB.StatusTextChanged += new System.EventHandler(this.lstB_StatusTextChanged);
			this.lstB.ErrorChanged += new System.EventHandler(this.lstB_ErrorChanged);
			this.lstB.DirectoryCheckCompleted += new System.EventHandler(this.lstB_DirectoryCheckCompleted);
			this.lstB.SelectedIndexChanged += new System.EventHandler(this.lstB_SelectedIndexChanged);
			// 
			// contextMenuB
			// 
			this.contextMenuB.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsmResetB,
			this.tsmRemoveB,
			this.toolStripSeparator1,
			this.tsmCopyBToA,
			this.toolStripSeparator2,
			this.tsmShowDifferencesB});
			this.contextMenuB.Name = "contextMenuA";
			resources.ApplyResources(this.contextMenuB, "contextMenuB");
			// 
			// tsmResetB
			// 
			this.tsmResetB.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Edit_UndoHS;
			this.tsmResetB.Name = "tsmResetB";
			resources.ApplyResources(this.tsmResetB, "tsmResetB");
			this.tsmResetB.Click += new System.EventHandler(this.btnResetB_Click);
			// 
			// tsmRemoveB
			// 
			this.tsmRemoveB.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Delete2;
			this.tsmRemoveB.Name = "tsmRemoveB";
			resources.ApplyResources(this.tsmRemoveB, "tsmRemoveB");
			this.tsmRemoveB.Click += new System.EventHandler(this.btnRemoveB_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// tsmCopyBToA
			// 
			this.tsmCopyBToA.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.RoundArrowLeft;
			this.tsmCopyBToA.Name = "tsmCopyBToA";
			resources.ApplyResources(this.tsmCopyBToA, "tsmCopyBToA");
			this.tsmCopyBToA.Click += new System.EventHandler(this.btnCopyBToA_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// tsmShowDifferencesB
			// 
			this.tsmShowDifferencesB.Name = "tsmShowDifferencesB";
			resources.ApplyResources(this.tsmShowDifferencesB, "tsmShowDifferencesB");
			this.tsmShowDifferencesB.Click += new System.EventHandler(this.tsmShowDifferences_Click);
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.panel1.Controls.Add(this.panel3);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.SystemColors.Window;
			this.panel3.Controls.Add(this.pictureBox1);
			this.panel3.Controls.Add(this.hlpUpdateListA);
			this.panel3.Controls.Add(this.lblLocationA);
			this.panel3.Controls.Add(this.label1);
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.ForeColor = System.Drawing.SystemColors.WindowText;
			this.panel3.Name = "panel3";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.AListImage;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// hlpUpdateListA
			// 
			this.hlpUpdateListA.FadeImage = false;
			resources.ApplyResources(this.hlpUpdateListA, "hlpUpdateListA");
			this.hlpUpdateListA.Name = "hlpUpdateListA";
			this.hlpUpdateListA.ShowImageInTooltip = false;
			this.hlpUpdateListA.UseDefaultImage = false;
			// 
			// lblLocationA
			// 
			resources.ApplyResources(this.lblLocationA, "lblLocationA");
			this.lblLocationA.AutoEllipsis = true;
			this.lblLocationA.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblLocationA.Name = "lblLocationA";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.panel2.Controls.Add(this.panel4);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// panel4
			// 
			this.panel4.BackColor = System.Drawing.SystemColors.Window;
			this.panel4.Controls.Add(this.pictureBox2);
			this.panel4.Controls.Add(this.hlpUpdateListB);
			this.panel4.Controls.Add(this.lblLocationB);
			this.panel4.Controls.Add(this.label3);
			resources.ApplyResources(this.panel4, "panel4");
			this.panel4.ForeColor = System.Drawing.SystemColors.WindowText;
			this.panel4.Name = "panel4";
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.BListImage;
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// hlpUpdateListB
			// 
			this.hlpUpdateListB.FadeImage = false;
			resources.ApplyResources(this.hlpUpdateListB, "hlpUpdateListB");
			this.hlpUpdateListB.Name = "hlpUpdateListB";
			this.hlpUpdateListB.ShowImageInTooltip = false;
			this.hlpUpdateListB.UseDefaultImage = false;
			// 
			// lblLocationB
			// 
			resources.ApplyResources(this.lblLocationB, "lblLocationB");
			this.lblLocationB.AutoEllipsis = true;
			this.lblLocationB.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblLocationB.Name = "lblLocationB";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// btnCopyBToA
			// 
			resources.ApplyResources(this.btnCopyBToA, "btnCopyBToA");
			this.btnCopyBToA.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.RoundArrowLeft;
			this.btnCopyBToA.Name = "btnCopyBToA";
			this.btnCopyBToA.UseVisualStyleBackColor = true;
			this.btnCopyBToA.Click += new System.EventHandler(this.btnCopyBToA_Click);
			// 
			// btnCopyAToB
			// 
			resources.ApplyResources(this.btnCopyAToB, "btnCopyAToB");
			this.btnCopyAToB.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.RoundArrowRight;
			this.btnCopyAToB.Name = "btnCopyAToB";
			this.btnCopyAToB.UseVisualStyleBackColor = true;
			this.btnCopyAToB.Click += new System.EventHandler(this.btnCopyAToB_Click);
			// 
			// btnResetA
			// 
			resources.ApplyResources(this.btnResetA, "btnResetA");
			this.btnResetA.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Edit_UndoHS;
			this.btnResetA.Name = "btnResetA";
			this.btnResetA.UseVisualStyleBackColor = true;
			this.btnResetA.Click += new System.EventHandler(this.btnResetA_Click);
			// 
			// btnRemoveA
			// 
			resources.ApplyResources(this.btnRemoveA, "btnRemoveA");
			this.btnRemoveA.Name = "btnRemoveA";
			this.btnRemoveA.UseVisualStyleBackColor = true;
			this.btnRemoveA.Click += new System.EventHandler(this.btnRemoveA_Click);
			// 
			// btnRemoveB
			// 
			resources.ApplyResources(this.btnRemoveB, "btnRemoveB");
			this.btnRemoveB.Name = "btnRemoveB";
			this.btnRemoveB.UseVisualStyleBackColor = true;
			this.btnRemoveB.Click += new System.EventHandler(this.btnRemoveB_Click);
			// 
			// btnResetB
			// 
			resources.ApplyResources(this.btnResetB, "btnResetB");
			this.btnResetB.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Edit_UndoHS;
			this.btnResetB.Name = "btnResetB";
			this.btnResetB.UseVisualStyleBackColor = true;
			this.btnResetB.Click += new System.EventHandler(this.btnResetB_Click);
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnPublish
			// 
			resources.ApplyResources(this.btnPublish, "btnPublish");
			this.btnPublish.Name = "btnPublish";
			this.btnPublish.UseVisualStyleBackColor = true;
			this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
			// 
			// btnSwitchLocations
			// 
			resources.ApplyResources(this.btnSwitchLocations, "btnSwitchLocations");
			this.btnSwitchLocations.Name = "btnSwitchLocations";
			this.btnSwitchLocations.UseVisualStyleBackColor = true;
			this.btnSwitchLocations.Click += new System.EventHandler(this.btnSwitchLocations_Click);
			// 
			// pnlLoginA
			// 
			this.pnlLoginA.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.pnlLoginA.Controls.Add(this.tableLayoutPanel3);
			resources.ApplyResources(this.pnlLoginA, "pnlLoginA");
			this.pnlLoginA.Name = "pnlLoginA";
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this.btnLoginA, 1, 2);
			this.tableLayoutPanel3.Controls.Add(this.panel6, 1, 1);
			this.tableLayoutPanel3.Controls.Add(this.pictureBox3, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.label5, 1, 0);
			this.tableLayoutPanel3.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// btnLoginA
			// 
			resources.ApplyResources(this.btnLoginA, "btnLoginA");
			this.btnLoginA.Name = "btnLoginA";
			this.btnLoginA.UseVisualStyleBackColor = true;
			this.btnLoginA.Click += new System.EventHandler(this.btnLoginA_Click);
			// 
			// panel6
			// 
			resources.ApplyResources(this.panel6, "panel6");
			this.panel6.Controls.Add(this.chkStoreCredentialsA);
			this.panel6.Controls.Add(this.label4);
			this.panel6.Controls.Add(this.txtPasswordA);
			this.panel6.Controls.Add(this.label2);
			this.panel6.Controls.Add(this.txtUserNameA);
			this.panel6.Name = "panel6";
			// 
			// chkStoreCredentialsA
			// 
			resources.ApplyResources(this.chkStoreCredentialsA, "chkStoreCredentialsA");
			this.chkStoreCredentialsA.Name = "chkStoreCredentialsA";
			this.chkStoreCredentialsA.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// txtPasswordA
			// 
			resources.ApplyResources(this.txtPasswordA, "txtPasswordA");
			this.txtPasswordA.Name = "txtPasswordA";
			this.txtPasswordA.TextChanged += new System.EventHandler(this.txtPasswordA_TextChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// txtUserNameA
			// 
			resources.ApplyResources(this.txtUserNameA, "txtUserNameA");
			this.txtUserNameA.Name = "txtUserNameA";
			// 
			// pictureBox3
			// 
			this.pictureBox3.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Key32;
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// pnlLoginB
			// 
			this.pnlLoginB.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.pnlLoginB.Controls.Add(this.tableLayoutPanel4);
			resources.ApplyResources(this.pnlLoginB, "pnlLoginB");
			this.pnlLoginB.Name = "pnlLoginB";
			// 
			// tableLayoutPanel4
			// 
			this.tableLayoutPanel4.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
			this.tableLayoutPanel4.Controls.Add(this.btnLoginB, 1, 2);
			this.tableLayoutPanel4.Controls.Add(this.panel8, 1, 1);
			this.tableLayoutPanel4.Controls.Add(this.pictureBox4, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this.label8, 1, 0);
			this.tableLayoutPanel4.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			// 
			// btnLoginB
			// 
			resources.ApplyResources(this.btnLoginB, "btnLoginB");
			this.btnLoginB.Name = "btnLoginB";
			this.btnLoginB.UseVisualStyleBackColor = true;
			this.btnLoginB.Click += new System.EventHandler(this.btnLoginB_Click);
			// 
			// panel8
			// 
			resources.ApplyResources(this.panel8, "panel8");
			this.panel8.Controls.Add(this.chkStoreCredentialsB);
			this.panel8.Controls.Add(this.label6);
			this.panel8.Controls.Add(this.txtPasswordB);
			this.panel8.Controls.Add(this.label7);
			this.panel8.Controls.Add(this.txtUserNameB);
			this.panel8.Name = "panel8";
			// 
			// chkStoreCredentialsB
			// 
			resources.ApplyResources(this.chkStoreCredentialsB, "chkStoreCredentialsB");
			this.chkStoreCredentialsB.Name = "chkStoreCredentialsB";
			this.chkStoreCredentialsB.UseVisualStyleBackColor = true;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// txtPasswordB
			// 
			resources.ApplyResources(this.txtPasswordB, "txtPasswordB");
			this.txtPasswordB.Name = "txtPasswordB";
			this.txtPasswordB.TextChanged += new System.EventHandler(this.txtPasswordB_TextChanged);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// txtUserNameB
			// 
			resources.ApplyResources(this.txtUserNameB, "txtUserNameB");
			this.txtUserNameB.Name = "txtUserNameB";
			// 
			// pictureBox4
			// 
			this.pictureBox4.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Key32;
			resources.ApplyResources(this.pictureBox4, "pictureBox4");
			this.pictureBox4.Name = "pictureBox4";
			this.pictureBox4.TabStop = false;
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// pnlRepairA
			// 
			this.pnlRepairA.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.pnlRepairA.Controls.Add(this.tableLayoutPanel1);
			resources.ApplyResources(this.pnlRepairA, "pnlRepairA");
			this.pnlRepairA.Name = "pnlRepairA";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.btnRepairDirectoryA, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblCorruptedLocationA, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.pictureBox5, 0, 0);
			this.tableLayoutPanel1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// btnRepairDirectoryA
			// 
			resources.ApplyResources(this.btnRepairDirectoryA, "btnRepairDirectoryA");
			this.btnRepairDirectoryA.Name = "btnRepairDirectoryA";
			this.btnRepairDirectoryA.UseVisualStyleBackColor = true;
			this.btnRepairDirectoryA.Click += new System.EventHandler(this.btnRepairDirectoryA_Click);
			// 
			// lblCorruptedLocationA
			// 
			resources.ApplyResources(this.lblCorruptedLocationA, "lblCorruptedLocationA");
			this.lblCorruptedLocationA.Name = "lblCorruptedLocationA";
			// 
			// pictureBox5
			// 
			this.pictureBox5.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Error32;
			resources.ApplyResources(this.pictureBox5, "pictureBox5");
			this.pictureBox5.Name = "pictureBox5";
			this.pictureBox5.TabStop = false;
			// 
			// pnlRepairB
			// 
			this.pnlRepairB.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.pnlRepairB.Controls.Add(this.tableLayoutPanel2);
			resources.ApplyResources(this.pnlRepairB, "pnlRepairB");
			this.pnlRepairB.Name = "pnlRepairB";
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.btnRepairDirectoryB, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.pictureBox6, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.lblCorruptedLocationB, 1, 0);
			this.tableLayoutPanel2.ForeColor = System.Drawing.SystemColors.WindowText;
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// btnRepairDirectoryB
			// 
			resources.ApplyResources(this.btnRepairDirectoryB, "btnRepairDirectoryB");
			this.btnRepairDirectoryB.Name = "btnRepairDirectoryB";
			this.btnRepairDirectoryB.UseVisualStyleBackColor = true;
			this.btnRepairDirectoryB.Click += new System.EventHandler(this.btnRepairDirectoryB_Click);
			// 
			// pictureBox6
			// 
			this.pictureBox6.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Error32;
			resources.ApplyResources(this.pictureBox6, "pictureBox6");
			this.pictureBox6.Name = "pictureBox6";
			this.pictureBox6.TabStop = false;
			// 
			// lblCorruptedLocationB
			// 
			resources.ApplyResources(this.lblCorruptedLocationB, "lblCorruptedLocationB");
			this.lblCorruptedLocationB.Name = "lblCorruptedLocationB";
			// 
			// lnkCompare
			// 
			resources.ApplyResources(this.lnkCompare, "lnkCompare");
			this.lnkCompare.Name = "lnkCompare";
			this.lnkCompare.TabStop = true;
			this.lnkCompare.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCompare_LinkClicked);
			// 
			// pnlA
			// 
			this.pnlA.Controls.Add(this.lstA);
			resources.ApplyResources(this.pnlA, "pnlA");
			this.pnlA.Name = "pnlA";
			// 
			// pnlB
			// 
			this.pnlB.Controls.Add(this.lstB);
			resources.ApplyResources(this.pnlB, "pnlB");
			this.pnlB.Name = "pnlB";
			// 
			// ManageCompareLocationsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.lnkCompare);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnPublish);
			this.Controls.Add(this.btnSwitchLocations);
			this.Controls.Add(this.btnRemoveB);
			this.Controls.Add(this.btnResetB);
			this.Controls.Add(this.btnRemoveA);
			this.Controls.Add(this.btnResetA);
			this.Controls.Add(this.btnCopyAToB);
			this.Controls.Add(this.btnCopyBToA);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.pnlRepairA);
			this.Controls.Add(this.pnlB);
			this.Controls.Add(this.pnlLoginA);
			this.Controls.Add(this.pnlA);
			this.Controls.Add(this.pnlLoginB);
			this.Controls.Add(this.pnlRepairB);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ManageCompareLocationsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.contextMenuA.ResumeLayout(false);
			this.contextMenuB.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.panel4.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.pnlLoginA.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.panel6.ResumeLayout(false);
			this.panel6.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			this.pnlLoginB.ResumeLayout(false);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.panel8.ResumeLayout(false);
			this.panel8.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
			this.pnlRepairA.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
			this.pnlRepairB.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
			this.pnlA.ResumeLayout(false);
			this.pnlB.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateDirectoryList lstA;
		private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateDirectoryList lstB;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel3;
		private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl hlpUpdateListA;
		private System.Windows.Forms.Label lblLocationA;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.PictureBox pictureBox2;
		private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl hlpUpdateListB;
		private System.Windows.Forms.Label lblLocationB;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button btnCopyBToA;
		private System.Windows.Forms.Button btnCopyAToB;
		private System.Windows.Forms.Button btnResetA;
		private System.Windows.Forms.Button btnRemoveA;
		private System.Windows.Forms.Button btnRemoveB;
		private System.Windows.Forms.Button btnResetB;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnPublish;
		private System.Windows.Forms.Button btnSwitchLocations;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.Panel pnlLoginA;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.CheckBox chkStoreCredentialsA;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtPasswordA;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtUserNameA;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.Button btnLoginA;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Panel pnlLoginB;
		private System.Windows.Forms.Panel panel8;
		private System.Windows.Forms.CheckBox chkStoreCredentialsB;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtPasswordB;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox txtUserNameB;
		private System.Windows.Forms.PictureBox pictureBox4;
		private System.Windows.Forms.Button btnLoginB;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Panel pnlRepairA;
		private System.Windows.Forms.PictureBox pictureBox5;
		private System.Windows.Forms.Button btnRepairDirectoryA;
		private System.Windows.Forms.Label lblCorruptedLocationA;
		private System.Windows.Forms.Panel pnlRepairB;
		private System.Windows.Forms.PictureBox pictureBox6;
		private System.Windows.Forms.Button btnRepairDirectoryB;
		private System.Windows.Forms.Label lblCorruptedLocationB;
		private System.Windows.Forms.LinkLabel lnkCompare;
		private System.Windows.Forms.ContextMenuStrip contextMenuA;
		private System.Windows.Forms.ToolStripMenuItem tsmResetA;
		private System.Windows.Forms.ToolStripMenuItem tsmRemoveA;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem tsmCopyAToB;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem tsmShowDifferencesA;
		private System.Windows.Forms.ContextMenuStrip contextMenuB;
		private System.Windows.Forms.ToolStripMenuItem tsmResetB;
		private System.Windows.Forms.ToolStripMenuItem tsmRemoveB;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem tsmCopyBToA;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem tsmShowDifferencesB;
		private System.Windows.Forms.Panel pnlA;
		private System.Windows.Forms.Panel pnlB;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
	}
}
