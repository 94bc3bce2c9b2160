namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls {
    partial class UpdateComparisonControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateComparisonControl));
            this.picIsTest = new System.Windows.Forms.PictureBox();
            this.lblCurrentLanguage = new System.Windows.Forms.Label();
            this.txtCustomData = new System.Windows.Forms.TextBox();
            this.txtVersionsToUpdate = new System.Windows.Forms.TextBox();
            this.lblAllVersionsSelected = new System.Windows.Forms.Label();
            this.lblSpecificVersionsSelected = new System.Windows.Forms.Label();
            this.lblIsTest = new System.Windows.Forms.Label();
            this.lblNoTest = new System.Windows.Forms.Label();
            this.pnlTesting = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pnlAccessMode = new System.Windows.Forms.Panel();
            this.lblAccessModeApp = new System.Windows.Forms.Label();
            this.lblAccessModeVersion = new System.Windows.Forms.Label();
            this.pnlOverrideElevation = new System.Windows.Forms.Panel();
            this.lblElevationClientSetting = new System.Windows.Forms.Label();
            this.lblElevationSimple = new System.Windows.Forms.Label();
            this.lblElevationService = new System.Windows.Forms.Label();
            this.lblElevationUac = new System.Windows.Forms.Label();
            this.pnlChaining = new System.Windows.Forms.Panel();
            this.lblAllowChaining = new System.Windows.Forms.Label();
            this.lblDisableChaining = new System.Windows.Forms.Label();
            this.lblAccessModeNone = new System.Windows.Forms.Label();
            this.cboCurrentLanguage = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.PopupSafeComboBox();
            this.txtSummary = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.RichSummaryViewer();
            ((System.ComponentModel.ISupportInitialize)(this.picIsTest)).BeginInit();
            this.pnlTesting.SuspendLayout();
            this.panel2.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnlAccessMode.SuspendLayout();
            this.pnlOverrideElevation.SuspendLayout();
            this.pnlChaining.SuspendLayout();
            this.SuspendLayout();
            // 
            // picIsTest
            // 
            this.picIsTest.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.TestAnnotation;
            resources.ApplyResources(this.picIsTest, "picIsTest");
            this.picIsTest.Name = "picIsTest";
            this.picIsTest.TabStop = false;
            // 
            // lblCurrentLanguage
            // 
            resources.ApplyResources(this.lblCurrentLanguage, "lblCurrentLanguage");
            this.lblCurrentLanguage.BackColor = System.Drawing.Color.Transparent;
            this.lblCurrentLanguage.Name = "lblCurrentLanguage";
            // 
            // txtCustomData
            // 
            resources.ApplyResources(this.txtCustomData, "txtCustomData");
            this.txtCustomData.Name = "txtCustomData";
            this.txtCustomData.ReadOnly = true;
            this.txtCustomData.Move += new System.EventHandler(this.reportedControl_Move);
            // 
            // txtVersionsToUpdate
            // 
            resources.ApplyResources(this.txtVersionsToUpdate, "txtVersionsToUpdate");
            this.txtVersionsToUpdate.Name = "txtVersionsToUpdate";
            this.txtVersionsToUpdate.ReadOnly = true;
            // 
            // lblAllVersionsSelected
            // 
            resources.ApplyResources(this.lblAllVersionsSelected, "lblAllVersionsSelected");
            this.lblAllVersionsSelected.Name = "lblAllVersionsSelected";
            this.lblAllVersionsSelected.Move += new System.EventHandler(this.reportedControl_Move);
            // 
            // lblSpecificVersionsSelected
            // 
            resources.ApplyResources(this.lblSpecificVersionsSelected, "lblSpecificVersionsSelected");
            this.lblSpecificVersionsSelected.Name = "lblSpecificVersionsSelected";
            // 
            // lblIsTest
            // 
            resources.ApplyResources(this.lblIsTest, "lblIsTest");
            this.lblIsTest.Name = "lblIsTest";
            // 
            // lblNoTest
            // 
            resources.ApplyResources(this.lblNoTest, "lblNoTest");
            this.lblNoTest.Name = "lblNoTest";
            // 
            // pnlTesting
            // 
            resources.ApplyResources(this.pnlTesting, "pnlTesting");
            this.pnlTesting.Controls.Add(this.lblNoTest);
            this.pnlTesting.Controls.Add(this.lblIsTest);
            this.pnlTesting.Controls.Add(this.picIsTest);
            this.pnlTesting.Name = "pnlTesting";
            this.pnlTesting.Move += new System.EventHandler(this.reportedControl_Move);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.txtVersionsToUpdate);
            this.panel2.Controls.Add(this.lblAllVersionsSelected);
            this.panel2.Controls.Add(this.lblSpecificVersionsSelected);
            this.panel2.Name = "panel2";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.lblCurrentLanguage);
            this.flowLayoutPanel1.Controls.Add(this.cboCurrentLanguage);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.pnlAccessMode, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.pnlOverrideElevation, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.pnlChaining, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnlTesting, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtCustomData, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.txtSummary, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // pnlAccessMode
            // 
            resources.ApplyResources(this.pnlAccessMode, "pnlAccessMode");
            this.pnlAccessMode.Controls.Add(this.lblAccessModeNone);
            this.pnlAccessMode.Controls.Add(this.lblAccessModeApp);
            this.pnlAccessMode.Controls.Add(this.lblAccessModeVersion);
            this.pnlAccessMode.Name = "pnlAccessMode";
            // 
            // lblAccessModeApp
            // 
            resources.ApplyResources(this.lblAccessModeApp, "lblAccessModeApp");
            this.lblAccessModeApp.Name = "lblAccessModeApp";
            // 
            // lblAccessModeVersion
            // 
            resources.ApplyResources(this.lblAccessModeVersion, "lblAccessModeVersion");
            this.lblAccessModeVersion.Name = "lblAccessModeVersion";
            // 
            // pnlOverrideElevation
            // 
            resources.ApplyResources(this.pnlOverrideElevation, "pnlOverrideElevation");
            this.pnlOverrideElevation.Controls.Add(this.lblElevationClientSetting);
            this.pnlOverrideElevation.Controls.Add(this.lblElevationSimple);
            this.pnlOverrideElevation.Controls.Add(this.lblElevationService);
            this.pnlOverrideElevation.Controls.Add(this.lblElevationUac);
            this.pnlOverrideElevation.Name = "pnlOverrideElevation";
            // 
            // lblElevationClientSetting
            // 
            resources.ApplyResources(this.lblElevationClientSetting, "lblElevationClientSetting");
            this.lblElevationClientSetting.Name = "lblElevationClientSetting";
            // 
            // lblElevationSimple
            // 
            resources.ApplyResources(this.lblElevationSimple, "lblElevationSimple");
            this.lblElevationSimple.Name = "lblElevationSimple";
            // 
            // lblElevationService
            // 
            resources.ApplyResources(this.lblElevationService, "lblElevationService");
            this.lblElevationService.Name = "lblElevationService";
            // 
            // lblElevationUac
            // 
            resources.ApplyResources(this.lblElevationUac, "lblElevationUac");
            this.lblElevationUac.Name = "lblElevationUac";
            // 
            // pnlChaining
            // 
            resources.ApplyResources(this.pnlChaining, "pnlChaining");
            this.pnlChaining.Controls.Add(this.lblAllowChaining);
            this.pnlChaining.Controls.Add(this.lblDisableChaining);
            this.pnlChaining.Name = "pnlChaining";
            // 
            // lblAllowChaining
            // 
            resources.ApplyResources(this.lblAllowChaining, "lblAllowChaining");
            this.lblAllowChaining.Name = "lblAllowChaining";
            // 
            // lblDisableChaining
            // 
            resources.ApplyResources(this.lblDisableChaining, "lblDisableChaining");
            this.lblDisableChaining.Name = "lblDisableChaining";
            // 
            // lblAccessModeNone
            // 
            resources.ApplyResources(this.lblAccessModeNone, "lblAccessModeNone");
            this.lblAccessModeNone.Name = "lblAccessModeNone";
            // 
            // cboCurrentLanguage
            // 
            resources.ApplyResources(this.cboCurrentLanguage, "cboCurrentLanguage");
            this.cboCurrentLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCurrentLanguage.FormattingEnabled = true;
            this.cboCurrentLanguage.Name = "cboCurrentLanguage";
            this.cboCurrentLanguage.SelectedIndexChanged += new System.EventHandler(this.cboCurrentLanguage_SelectedIndexChanged);
            // 
            // txtSummary
            // 
            resources.ApplyResources(this.txtSummary, "txtSummary");
            this.txtSummary.Name = "txtSummary";
            this.txtSummary.Move += new System.EventHandler(this.reportedControl_Move);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "UpdateComparisonControl";
            ((System.ComponentModel.ISupportInitialize)(this.picIsTest)).EndInit();
            this.pnlTesting.ResumeLayout(false);
            this.pnlTesting.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnlAccessMode.ResumeLayout(false);
            this.pnlAccessMode.PerformLayout();
            this.pnlOverrideElevation.ResumeLayout(false);
            this.pnlOverrideElevation.PerformLayout();
            this.pnlChaining.ResumeLayout(false);
            this.pnlChaining.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox picIsTest;
        private PopupSafeComboBox cboCurrentLanguage;
        private System.Windows.Forms.Label lblCurrentLanguage;
        private System.Windows.Forms.TextBox txtCustomData;
        private RichSummaryViewer txtSummary;
        private System.Windows.Forms.TextBox txtVersionsToUpdate;
        private System.Windows.Forms.Label lblAllVersionsSelected;
        private System.Windows.Forms.Label lblSpecificVersionsSelected;
        private System.Windows.Forms.Label lblIsTest;
        private System.Windows.Forms.Panel pnlTesting;
        private System.Windows.Forms.Label lblNoTest;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel pnlChaining;
        private System.Windows.Forms.Label lblAllowChaining;
        private System.Windows.Forms.Label lblDisableChaining;
        private System.Windows.Forms.Panel pnlOverrideElevation;
        private System.Windows.Forms.Label lblElevationClientSetting;
        private System.Windows.Forms.Label lblElevationSimple;
        private System.Windows.Forms.Label lblElevationUac;
        private System.Windows.Forms.Label lblElevationService;
        private System.Windows.Forms.Panel pnlAccessMode;
        private System.Windows.Forms.Label lblAccessModeApp;
        private System.Windows.Forms.Label lblAccessModeVersion;
        private System.Windows.Forms.Label lblAccessModeNone;
    }
}
