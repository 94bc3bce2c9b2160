using MSDN.Html.Editor;
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
   partial class BuildSettingsPage
   {
      private System.ComponentModel.IContainer components = null;

      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            saveToProject();
            uninitialize();

            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BuildSettingsPage));
         this.label10 = new System.Windows.Forms.Label();
         this.txtCustomData = new System.Windows.Forms.TextBox();
         this.label7 = new System.Windows.Forms.Label();
         this.btnEditVersionsToUpdate = new System.Windows.Forms.Button();
         this.txtVersionsToUpdate = new System.Windows.Forms.TextBox();
         this.rdoSpecificVersions = new System.Windows.Forms.RadioButton();
         this.rdoAllVersions = new System.Windows.Forms.RadioButton();
         this.label5 = new System.Windows.Forms.Label();
         this.lnlEditVersionSettings = new System.Windows.Forms.LinkLabel();
         this.txtAutoVersion = new System.Windows.Forms.TextBox();
         this.label4 = new System.Windows.Forms.Label();
         this.txtVersion = new System.Windows.Forms.TextBox();
         this.label2 = new System.Windows.Forms.Label();
         this.pnlAutoVersion = new System.Windows.Forms.Panel();
         this.pnlManualVersion = new System.Windows.Forms.Panel();
         this.lnkEditVersionSettings2 = new System.Windows.Forms.LinkLabel();
         this.lblManualVersion = new System.Windows.Forms.Label();
         this.miniHelpControl1 = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
         this.miniHelpControl2 = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
         this.miniHelpControl3 = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
         this.miniHelpControl4 = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
         this.cboCurrentLanguage = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.PopupSafeComboBox();
         this.lblCurrentLanguage = new System.Windows.Forms.Label();
         this.btnLanguages = new System.Windows.Forms.Button();
         this.toolTip = new System.Windows.Forms.ToolTip(this.components);
         this.panel1 = new System.Windows.Forms.Panel();
         this.richSummary = new MSDN.Html.Editor.HtmlEditorControl();
         this.panel2 = new System.Windows.Forms.Panel();
         this.rdoLastVersion = new System.Windows.Forms.RadioButton();
         this.panel3 = new System.Windows.Forms.Panel();
         this.panel4 = new System.Windows.Forms.Panel();
         this.pnlExtraOptions = new System.Windows.Forms.Panel();
         this.miniHelpControl5 = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl();
         this.lblServiceElevationWarning = new System.Windows.Forms.Label();
         this.rdoForceElevationService = new System.Windows.Forms.RadioButton();
         this.rdoForceElevationUac = new System.Windows.Forms.RadioButton();
         this.rdoForceElevationNoElevation = new System.Windows.Forms.RadioButton();
         this.rdoForceElevationClientSetting = new System.Windows.Forms.RadioButton();
         this.label1 = new System.Windows.Forms.Label();
         this.expExtraOptions = new Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.ExpanderControl();
         this.pnlAutoVersion.SuspendLayout();
         this.pnlManualVersion.SuspendLayout();
         this.panel1.SuspendLayout();
         this.panel2.SuspendLayout();
         this.panel3.SuspendLayout();
         this.panel4.SuspendLayout();
         this.pnlExtraOptions.SuspendLayout();
         this.SuspendLayout();
         // 
         // label10
         // 
         resources.ApplyResources(this.label10, "label10");
         this.label10.Name = "label10";
         // 
         // txtCustomData
         // 
         this.txtCustomData.AcceptsReturn = true;
         resources.ApplyResources(this.txtCustomData, "txtCustomData");
         this.txtCustomData.Name = "txtCustomData";
         this.txtCustomData.TextChanged += new System.EventHandler(this.txtCustomData_TextChanged);
         // 
         // label7
         // 
         resources.ApplyResources(this.label7, "label7");
         this.label7.Name = "label7";
         // 
         // btnEditVersionsToUpdate
         // 
         resources.ApplyResources(this.btnEditVersionsToUpdate, "btnEditVersionsToUpdate");
         this.btnEditVersionsToUpdate.Name = "btnEditVersionsToUpdate";
         this.btnEditVersionsToUpdate.UseVisualStyleBackColor = true;
         this.btnEditVersionsToUpdate.Click += new System.EventHandler(this.btnEditVersionsToUpdate_Click);
         // 
         // txtVersionsToUpdate
         // 
         resources.ApplyResources(this.txtVersionsToUpdate, "txtVersionsToUpdate");
         this.txtVersionsToUpdate.Name = "txtVersionsToUpdate";
         this.txtVersionsToUpdate.ReadOnly = true;
         this.txtVersionsToUpdate.TextChanged += new System.EventHandler(this.txtVersionsToUpdate_TextChanged);
         // 
         // rdoSpecificVersions
         // 
         resources.ApplyResources(this.rdoSpecificVersions, "rdoSpecificVersions");
         this.rdoSpecificVersions.Name = "rdoSpecificVersions";
         this.rdoSpecificVersions.UseVisualStyleBackColor = true;
         this.rdoSpecificVersions.CheckedChanged += new System.EventHandler(this.rdoSpecificVersions_CheckedChanged);
         // 
         // rdoAllVersions
         // 
         resources.ApplyResources(this.rdoAllVersions, "rdoAllVersions");
         this.rdoAllVersions.Checked = true;
         this.rdoAllVersions.Name = "rdoAllVersions";
         this.rdoAllVersions.TabStop = true;
         this.rdoAllVersions.UseVisualStyleBackColor = true;
         this.rdoAllVersions.CheckedChanged += new System.EventHandler(this.rdoAllVersions_CheckedChanged);
         // 
         // label5
         // 
         resources.ApplyResources(this.label5, "label5");
         this.label5.Name = "label5";
         // 
         // lnlEditVersionSettings
         // 
         resources.ApplyResources(this.lnlEditVersionSettings, "lnlEditVersionSettings");
         this.lnlEditVersionSettings.Name = "lnlEditVersionSettings";
         this.lnlEditVersionSettings.TabStop = true;
         this.lnlEditVersionSettings.UseCompatibleTextRendering = true;
         this.lnlEditVersionSettings.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnlEditVersionSettings_LinkClicked);
         // 
         // txtAutoVersion
         // 
         resources.ApplyResources(this.txtAutoVersion, "txtAutoVersion");
         this.txtAutoVersion.Name = "txtAutoVersion";
         this.txtAutoVersion.ReadOnly = true;
         // 
         // label4
         // 
         resources.ApplyResources(this.label4, "label4");
         this.label4.Name = "label4";
         // 
         // txtVersion
         // 
         resources.ApplyResources(this.txtVersion, "txtVersion");
         this.txtVersion.Name = "txtVersion";
         this.txtVersion.TextChanged += new System.EventHandler(this.txtVersion_TextChanged);
         // 
         // label2
         // 
         resources.ApplyResources(this.label2, "label2");
         this.label2.Name = "label2";
         // 
         // pnlAutoVersion
         // 
         resources.ApplyResources(this.pnlAutoVersion, "pnlAutoVersion");
         this.pnlAutoVersion.Controls.Add(this.txtAutoVersion);
         this.pnlAutoVersion.Controls.Add(this.lnlEditVersionSettings);
         this.pnlAutoVersion.Controls.Add(this.label4);
         this.pnlAutoVersion.Name = "pnlAutoVersion";
         // 
         // pnlManualVersion
         // 
         resources.ApplyResources(this.pnlManualVersion, "pnlManualVersion");
         this.pnlManualVersion.Controls.Add(this.lnkEditVersionSettings2);
         this.pnlManualVersion.Controls.Add(this.lblManualVersion);
         this.pnlManualVersion.Name = "pnlManualVersion";
         // 
         // lnkEditVersionSettings2
         // 
         resources.ApplyResources(this.lnkEditVersionSettings2, "lnkEditVersionSettings2");
         this.lnkEditVersionSettings2.Name = "lnkEditVersionSettings2";
         this.lnkEditVersionSettings2.TabStop = true;
         this.lnkEditVersionSettings2.UseCompatibleTextRendering = true;
         this.lnkEditVersionSettings2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnlEditVersionSettings_LinkClicked);
         // 
         // lblManualVersion
         // 
         resources.ApplyResources(this.lblManualVersion, "lblManualVersion");
         this.lblManualVersion.Name = "lblManualVersion";
         // 
         // miniHelpControl1
         // 
         this.miniHelpControl1.HelpText = "The update version identifies the software version that results from running this" +
    " update. This version is visible when the update is discovered by your software"
    + ".";
         resources.ApplyResources(this.miniHelpControl1, "miniHelpControl1");
         this.miniHelpControl1.Name = "miniHelpControl1";
         // 
         // miniHelpControl2
         // 
         this.miniHelpControl2.HelpText = resources.GetString("miniHelpControl2.HelpText");
         resources.ApplyResources(this.miniHelpControl2, "miniHelpControl2");
         this.miniHelpControl2.Name = "miniHelpControl2";
         // 
         // miniHelpControl3
         // 
         this.miniHelpControl3.HelpText = resources.GetString("miniHelpControl3.HelpText");
         resources.ApplyResources(this.miniHelpControl3, "miniHelpControl3");
         this.miniHelpControl3.Name = "miniHelpControl3";
         // 
         // miniHelpControl4
         // 
         resources.ApplyResources(this.miniHelpControl4, "miniHelpControl4");
         this.miniHelpControl4.HelpText = resources.GetString("miniHelpControl4.HelpText");
         this.miniHelpControl4.Name = "miniHelpControl4";
         // 
         // cboCurrentLanguage
         // 
         resources.ApplyResources(this.cboCurrentLanguage, "cboCurrentLanguage");
         this.cboCurrentLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cboCurrentLanguage.FormattingEnabled = true;
         this.cboCurrentLanguage.Name = "cboCurrentLanguage";
         this.cboCurrentLanguage.SelectedIndexChanged += new System.EventHandler(this.cboCurrentLanguage_SelectedIndexChanged);
         // 
         // lblCurrentLanguage
         // 
         resources.ApplyResources(this.lblCurrentLanguage, "lblCurrentLanguage");
         this.lblCurrentLanguage.BackColor = System.Drawing.Color.Transparent;
         this.lblCurrentLanguage.Name = "lblCurrentLanguage";
         // 
         // btnLanguages
         // 
         resources.ApplyResources(this.btnLanguages, "btnLanguages");
         this.btnLanguages.Name = "btnLanguages";
         this.btnLanguages.UseVisualStyleBackColor = true;
         this.btnLanguages.Click += new System.EventHandler(this.btnLanguages_Click);
         // 
         // panel1
         // 
         resources.ApplyResources(this.panel1, "panel1");
         this.panel1.Controls.Add(this.richSummary);
         this.panel1.Name = "panel1";
         // 
         // richSummary
         // 
         resources.ApplyResources(this.richSummary, "richSummary");
         this.richSummary.BackColor = System.Drawing.SystemColors.Window;
         this.richSummary.InnerText = null;
         this.richSummary.Name = "richSummary";
         this.richSummary.ToolbarVisible = false;
         this.richSummary.UsingRichText = false;
         this.richSummary.Enter += new System.EventHandler(this.richSummary_Enter);
         // 
         // panel2
         // 
         resources.ApplyResources(this.panel2, "panel2");
         this.panel2.Controls.Add(this.txtCustomData);
         this.panel2.Name = "panel2";
         // 
         // rdoLastVersion
         // 
         resources.ApplyResources(this.rdoLastVersion, "rdoLastVersion");
         this.rdoLastVersion.Name = "rdoLastVersion";
         this.rdoLastVersion.UseVisualStyleBackColor = true;
         this.rdoLastVersion.CheckedChanged += new System.EventHandler(this.rdoLastVersion_CheckedChanged);
         // 
         // panel3
         // 
         this.panel3.Controls.Add(this.panel4);
         this.panel3.Controls.Add(this.pnlExtraOptions);
         resources.ApplyResources(this.panel3, "panel3");
         this.panel3.Name = "panel3";
         // 
         // panel4
         // 
         this.panel4.Controls.Add(this.panel1);
         this.panel4.Controls.Add(this.btnLanguages);
         this.panel4.Controls.Add(this.label7);
         this.panel4.Controls.Add(this.cboCurrentLanguage);
         this.panel4.Controls.Add(this.miniHelpControl3);
         this.panel4.Controls.Add(this.lblCurrentLanguage);
         resources.ApplyResources(this.panel4, "panel4");
         this.panel4.Name = "panel4";
         // 
         // pnlExtraOptions
         // 
         this.pnlExtraOptions.Controls.Add(this.miniHelpControl5);
         this.pnlExtraOptions.Controls.Add(this.lblServiceElevationWarning);
         this.pnlExtraOptions.Controls.Add(this.rdoForceElevationService);
         this.pnlExtraOptions.Controls.Add(this.rdoForceElevationUac);
         this.pnlExtraOptions.Controls.Add(this.rdoForceElevationNoElevation);
         this.pnlExtraOptions.Controls.Add(this.rdoForceElevationClientSetting);
         this.pnlExtraOptions.Controls.Add(this.label1);
         this.pnlExtraOptions.Controls.Add(this.panel2);
         this.pnlExtraOptions.Controls.Add(this.miniHelpControl4);
         this.pnlExtraOptions.Controls.Add(this.label10);
         resources.ApplyResources(this.pnlExtraOptions, "pnlExtraOptions");
         this.pnlExtraOptions.Name = "pnlExtraOptions";
         // 
         // miniHelpControl5
         // 
         this.miniHelpControl5.HelpText = "By specifying an elevation type here, you can override whatever behavior is speci" +
    "fied in the Update Controller in your application, and force a particular elevat" +
    "ion mode for this update.";
         resources.ApplyResources(this.miniHelpControl5, "miniHelpControl5");
         this.miniHelpControl5.Name = "miniHelpControl5";
         // 
         // lblServiceElevationWarning
         // 
         resources.ApplyResources(this.lblServiceElevationWarning, "lblServiceElevationWarning");
         this.lblServiceElevationWarning.Name = "lblServiceElevationWarning";
         // 
         // rdoForceElevationService
         // 
         resources.ApplyResources(this.rdoForceElevationService, "rdoForceElevationService");
         this.rdoForceElevationService.Name = "rdoForceElevationService";
         this.rdoForceElevationService.UseVisualStyleBackColor = true;
         this.rdoForceElevationService.CheckedChanged += new System.EventHandler(this.rdoForceElevationService_CheckedChanged);
         // 
         // rdoForceElevationUac
         // 
         resources.ApplyResources(this.rdoForceElevationUac, "rdoForceElevationUac");
         this.rdoForceElevationUac.Name = "rdoForceElevationUac";
         this.rdoForceElevationUac.UseVisualStyleBackColor = true;
         this.rdoForceElevationUac.CheckedChanged += new System.EventHandler(this.rdoForceElevationUac_CheckedChanged);
         // 
         // rdoForceElevationNoElevation
         // 
         resources.ApplyResources(this.rdoForceElevationNoElevation, "rdoForceElevationNoElevation");
         this.rdoForceElevationNoElevation.Name = "rdoForceElevationNoElevation";
         this.rdoForceElevationNoElevation.UseVisualStyleBackColor = true;
         this.rdoForceElevationNoElevation.CheckedChanged += new System.EventHandler(this.rdoForceElevationNoElevation_CheckedChanged);
         // 
         // rdoForceElevationClientSetting
         // 
         resources.ApplyResources(this.rdoForceElevationClientSetting, "rdoForceElevationClientSetting");
         this.rdoForceElevationClientSetting.Checked = true;
         this.rdoForceElevationClientSetting.Name = "rdoForceElevationClientSetting";
         this.rdoForceElevationClientSetting.TabStop = true;
         this.rdoForceElevationClientSetting.UseVisualStyleBackColor = true;
         this.rdoForceElevationClientSetting.CheckedChanged += new System.EventHandler(this.rdoForceElevationClientSetting_CheckedChanged);
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.Name = "label1";
         // 
         // expExtraOptions
         // 
         this.expExtraOptions.CollapsedText = "More";
         this.expExtraOptions.ExpandedText = "Less";
         resources.ApplyResources(this.expExtraOptions, "expExtraOptions");
         this.expExtraOptions.Name = "expExtraOptions";
         this.expExtraOptions.Reverse = true;
         this.expExtraOptions.ExpandedChanged += new System.EventHandler(this.expExtraOptions_ExpandedChanged);
         // 
         // BuildSettingsPage
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.CanMoveToNextPage = true;
         this.CanMoveToPreviousPage = false;
         this.Controls.Add(this.expExtraOptions);
         this.Controls.Add(this.rdoLastVersion);
         this.Controls.Add(this.miniHelpControl2);
         this.Controls.Add(this.miniHelpControl1);
         this.Controls.Add(this.btnEditVersionsToUpdate);
         this.Controls.Add(this.txtVersionsToUpdate);
         this.Controls.Add(this.rdoSpecificVersions);
         this.Controls.Add(this.rdoAllVersions);
         this.Controls.Add(this.label5);
         this.Controls.Add(this.txtVersion);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.pnlAutoVersion);
         this.Controls.Add(this.pnlManualVersion);
         this.Controls.Add(this.panel3);
         this.DescriptionText = "Enter information about the update you are creating.";
         this.MainText = "Configure the Update";
         this.Name = "BuildSettingsPage";
         this.pnlAutoVersion.ResumeLayout(false);
         this.pnlAutoVersion.PerformLayout();
         this.pnlManualVersion.ResumeLayout(false);
         this.pnlManualVersion.PerformLayout();
         this.panel1.ResumeLayout(false);
         this.panel2.ResumeLayout(false);
         this.panel2.PerformLayout();
         this.panel3.ResumeLayout(false);
         this.panel4.ResumeLayout(false);
         this.panel4.PerformLayout();
         this.pnlExtraOptions.ResumeLayout(false);
         this.pnlExtraOptions.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      private System.Windows.Forms.Label label10;
      private System.Windows.Forms.TextBox txtCustomData;
      private System.Windows.Forms.Label label7;
      private System.Windows.Forms.Button btnEditVersionsToUpdate;
      private System.Windows.Forms.TextBox txtVersionsToUpdate;
      private System.Windows.Forms.RadioButton rdoSpecificVersions;
      private System.Windows.Forms.RadioButton rdoAllVersions;
      private System.Windows.Forms.Label label5;
      private System.Windows.Forms.LinkLabel lnlEditVersionSettings;
      private System.Windows.Forms.TextBox txtAutoVersion;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.TextBox txtVersion;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.Panel pnlAutoVersion;
      private System.Windows.Forms.Label lblManualVersion;
      private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl miniHelpControl1;
      private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl miniHelpControl2;
      private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl miniHelpControl3;
      private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.MiniHelpControl miniHelpControl4;
      private Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls.PopupSafeComboBox cboCurrentLanguage;
      private System.Windows.Forms.Label lblCurrentLanguage;
      private System.Windows.Forms.Button btnLanguages;
      private System.Windows.Forms.Panel pnlManualVersion;
      private System.Windows.Forms.LinkLabel lnkEditVersionSettings2;
      private System.Windows.Forms.ToolTip toolTip;
      System.Windows.Forms.Panel panel1;
      System.Windows.Forms.Panel panel2;
      System.Windows.Forms.RadioButton rdoLastVersion;
      System.Windows.Forms.Panel panel3;
      System.Windows.Forms.Panel panel4;
      System.Windows.Forms.Panel pnlExtraOptions;
      private Controls.MiniHelpControl miniHelpControl5;
      private System.Windows.Forms.Label lblServiceElevationWarning;
      private System.Windows.Forms.RadioButton rdoForceElevationService;
      private System.Windows.Forms.RadioButton rdoForceElevationUac;
      private System.Windows.Forms.RadioButton rdoForceElevationNoElevation;
      private System.Windows.Forms.RadioButton rdoForceElevationClientSetting;
      private System.Windows.Forms.Label label1;
      private Controls.ExpanderControl expExtraOptions;
      private HtmlEditorControl richSummary;
   }
}
