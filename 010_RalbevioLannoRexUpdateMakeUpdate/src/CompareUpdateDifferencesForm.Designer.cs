namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    partial class CompareUpdateDifferencesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareUpdateDifferencesForm));
            this.lblSize = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblCreated = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblVersions = new System.Windows.Forms.Label();
            this.lblSummary = new System.Windows.Forms.Label();
            this.lblCustomData = new System.Windows.Forms.Label();
            this.lblIsTest = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.picVersionsChanged = new System.Windows.Forms.PictureBox();
            this.picSummaryChanged = new System.Windows.Forms.PictureBox();
            this.picCustomDataChanged = new System.Windows.Forms.PictureBox();
            this.picIsTestChanged = new System.Windows.Forms.PictureBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.lblLocationA = new System.Windows.Forms.Label();
            this.lblLocationB = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.picAllowChainingChanged = new System.Windows.Forms.PictureBox();
            this.picOverrideElevationChanged = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.lblOverrideElevation = new System.Windows.Forms.Label();
            this.lblAllowChaining = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.pnlHeader = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.header = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.GradientHeaderControl();
            this.cmpA = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateComparisonControl();
            this.cmpB = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.UpdateComparisonControl();
            this.picAccessMode = new System.Windows.Forms.PictureBox();
            this.lblAccessMode = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picVersionsChanged)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSummaryChanged)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCustomDataChanged)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIsTestChanged)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAllowChainingChanged)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picOverrideElevationChanged)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picAccessMode)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSize
            // 
            resources.ApplyResources(this.lblSize, "lblSize");
            this.lblSize.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lblSize.Name = "lblSize";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // lblCreated
            // 
            resources.ApplyResources(this.lblCreated, "lblCreated");
            this.lblCreated.ForeColor = System.Drawing.SystemColors.Highlight;
            this.lblCreated.Name = "lblCreated";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblVersions
            // 
            resources.ApplyResources(this.lblVersions, "lblVersions");
            this.lblVersions.Name = "lblVersions";
            // 
            // lblSummary
            // 
            resources.ApplyResources(this.lblSummary, "lblSummary");
            this.lblSummary.Name = "lblSummary";
            // 
            // lblCustomData
            // 
            resources.ApplyResources(this.lblCustomData, "lblCustomData");
            this.lblCustomData.Name = "lblCustomData";
            // 
            // lblIsTest
            // 
            resources.ApplyResources(this.lblIsTest, "lblIsTest");
            this.lblIsTest.Name = "lblIsTest";
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // picVersionsChanged
            // 
            this.picVersionsChanged.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ChangedImage;
            resources.ApplyResources(this.picVersionsChanged, "picVersionsChanged");
            this.picVersionsChanged.Name = "picVersionsChanged";
            this.picVersionsChanged.TabStop = false;
            // 
            // picSummaryChanged
            // 
            this.picSummaryChanged.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ChangedImage;
            resources.ApplyResources(this.picSummaryChanged, "picSummaryChanged");
            this.picSummaryChanged.Name = "picSummaryChanged";
            this.picSummaryChanged.TabStop = false;
            this.toolTip.SetToolTip(this.picSummaryChanged, resources.GetString("picSummaryChanged.ToolTip"));
            // 
            // picCustomDataChanged
            // 
            this.picCustomDataChanged.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ChangedImage;
            resources.ApplyResources(this.picCustomDataChanged, "picCustomDataChanged");
            this.picCustomDataChanged.Name = "picCustomDataChanged";
            this.picCustomDataChanged.TabStop = false;
            this.toolTip.SetToolTip(this.picCustomDataChanged, resources.GetString("picCustomDataChanged.ToolTip"));
            // 
            // picIsTestChanged
            // 
            this.picIsTestChanged.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ChangedImage;
            resources.ApplyResources(this.picIsTestChanged, "picIsTestChanged");
            this.picIsTestChanged.Name = "picIsTestChanged";
            this.picIsTestChanged.TabStop = false;
            this.toolTip.SetToolTip(this.picIsTestChanged, resources.GetString("picIsTestChanged.ToolTip"));
            // 
            // label9
            // 
            this.label9.BackColor = System.Drawing.SystemColors.ActiveBorder;
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.label10.Name = "label10";
            // 
            // lblLocationA
            // 
            resources.ApplyResources(this.lblLocationA, "lblLocationA");
            this.lblLocationA.AutoEllipsis = true;
            this.lblLocationA.Name = "lblLocationA";
            this.lblLocationA.UseMnemonic = false;
            // 
            // lblLocationB
            // 
            this.lblLocationB.AutoEllipsis = true;
            resources.ApplyResources(this.lblLocationB, "lblLocationB");
            this.lblLocationB.Name = "lblLocationB";
            // 
            // picAllowChainingChanged
            // 
            this.picAllowChainingChanged.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ChangedImage;
            resources.ApplyResources(this.picAllowChainingChanged, "picAllowChainingChanged");
            this.picAllowChainingChanged.Name = "picAllowChainingChanged";
            this.picAllowChainingChanged.TabStop = false;
            this.toolTip.SetToolTip(this.picAllowChainingChanged, resources.GetString("picAllowChainingChanged.ToolTip"));
            // 
            // picOverrideElevationChanged
            // 
            this.picOverrideElevationChanged.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ChangedImage;
            resources.ApplyResources(this.picOverrideElevationChanged, "picOverrideElevationChanged");
            this.picOverrideElevationChanged.Name = "picOverrideElevationChanged";
            this.picOverrideElevationChanged.TabStop = false;
            this.toolTip.SetToolTip(this.picOverrideElevationChanged, resources.GetString("picOverrideElevationChanged.ToolTip"));
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label10, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 4, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.picAccessMode);
            this.panel2.Controls.Add(this.lblAccessMode);
            this.panel2.Controls.Add(this.picOverrideElevationChanged);
            this.panel2.Controls.Add(this.lblOverrideElevation);
            this.panel2.Controls.Add(this.picAllowChainingChanged);
            this.panel2.Controls.Add(this.lblAllowChaining);
            this.panel2.Controls.Add(this.picVersionsChanged);
            this.panel2.Controls.Add(this.lblVersions);
            this.panel2.Controls.Add(this.picSummaryChanged);
            this.panel2.Controls.Add(this.picIsTestChanged);
            this.panel2.Controls.Add(this.lblSummary);
            this.panel2.Controls.Add(this.picCustomDataChanged);
            this.panel2.Controls.Add(this.lblIsTest);
            this.panel2.Controls.Add(this.lblCustomData);
            this.panel2.Name = "panel2";
            // 
            // lblOverrideElevation
            // 
            resources.ApplyResources(this.lblOverrideElevation, "lblOverrideElevation");
            this.lblOverrideElevation.Name = "lblOverrideElevation";
            // 
            // lblAllowChaining
            // 
            resources.ApplyResources(this.lblAllowChaining, "lblAllowChaining");
            this.lblAllowChaining.Name = "lblAllowChaining";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.lblLocationA, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.cmpA, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.label2.Name = "label2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.lblLocationB, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.cmpB, 0, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // pnlHeader
            // 
            resources.ApplyResources(this.pnlHeader, "pnlHeader");
            this.pnlHeader.BackColor = System.Drawing.SystemColors.Window;
            this.pnlHeader.Controls.Add(this.lblSize, 1, 2);
            this.pnlHeader.Controls.Add(this.label3, 0, 2);
            this.pnlHeader.Controls.Add(this.lblCreated, 1, 1);
            this.pnlHeader.Controls.Add(this.label1, 0, 1);
            this.pnlHeader.Controls.Add(this.header, 1, 0);
            this.pnlHeader.ForeColor = System.Drawing.SystemColors.WindowText;
            this.pnlHeader.Name = "pnlHeader";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.pnlHeader, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanel5.Controls.Add(this.btnClose, 0, 2);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // header
            // 
            resources.ApplyResources(this.header, "header");
            this.pnlHeader.SetColumnSpan(this.header, 2);
            this.header.LeftMargin = 80;
            this.header.LeftText = "Version";
            this.header.Name = "header";
            // 
            // cmpA
            // 
            resources.ApplyResources(this.cmpA, "cmpA");
            this.cmpA.Name = "cmpA";
            this.cmpA.SelectedCulture = null;
            this.cmpA.SelectedCultureChanged += new System.EventHandler(this.cmpA_SelectedCultureChanged);
            this.cmpA.ControlPositionsChanged += new System.EventHandler(this.cmpA_ControlPositionsChanged);
            this.cmpA.Move += new System.EventHandler(this.cmpA_Move);
            // 
            // cmpB
            // 
            resources.ApplyResources(this.cmpB, "cmpB");
            this.cmpB.Name = "cmpB";
            this.cmpB.SelectedCulture = null;
            this.cmpB.SelectedCultureChanged += new System.EventHandler(this.cmpB_SelectedCultureChanged);
            // 
            // picAccessMode
            // 
            this.picAccessMode.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ChangedImage;
            resources.ApplyResources(this.picAccessMode, "picAccessMode");
            this.picAccessMode.Name = "picAccessMode";
            this.picAccessMode.TabStop = false;
            this.toolTip.SetToolTip(this.picAccessMode, resources.GetString("picAccessMode.ToolTip"));
            // 
            // lblAccessMode
            // 
            resources.ApplyResources(this.lblAccessMode, "lblAccessMode");
            this.lblAccessMode.Name = "lblAccessMode";
            // 
            // CompareUpdateDifferencesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel5);
            this.Controls.Add(this.label9);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CompareUpdateDifferencesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.picVersionsChanged)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSummaryChanged)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picCustomDataChanged)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picIsTestChanged)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picAllowChainingChanged)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picOverrideElevationChanged)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picAccessMode)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblSize;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblCreated;
        private System.Windows.Forms.Label label1;
        private Controls.GradientHeaderControl header;
        private System.Windows.Forms.Label lblVersions;
        private System.Windows.Forms.Label lblSummary;
        private System.Windows.Forms.Label lblCustomData;
        private System.Windows.Forms.Label lblIsTest;
        private Controls.UpdateComparisonControl cmpA;
        private Controls.UpdateComparisonControl cmpB;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.PictureBox picVersionsChanged;
        private System.Windows.Forms.PictureBox picSummaryChanged;
        private System.Windows.Forms.PictureBox picCustomDataChanged;
        private System.Windows.Forms.PictureBox picIsTestChanged;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label lblLocationA;
        private System.Windows.Forms.Label lblLocationB;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TableLayoutPanel pnlHeader;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.PictureBox picAllowChainingChanged;
        private System.Windows.Forms.Label lblAllowChaining;
        private System.Windows.Forms.PictureBox picOverrideElevationChanged;
        private System.Windows.Forms.Label lblOverrideElevation;
        private System.Windows.Forms.PictureBox picAccessMode;
        private System.Windows.Forms.Label lblAccessMode;
    }
}
