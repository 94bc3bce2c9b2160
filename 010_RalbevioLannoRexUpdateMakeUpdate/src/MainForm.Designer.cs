using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    partial class MainForm
    {
        #region Private Fields

        private System.Windows.Forms.ContextMenuStrip startMenuStrip;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripDropDownButton buildDropDownButton;
        private System.Windows.Forms.ToolStripMenuItem publishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem pubishtestToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem buildToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewPackageContentsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewPublicKeyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportKeyPairToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importKeyPairToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem publishLocationToolStripMenuItem;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar asyncProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel asyncProgressLabel;
        private System.Windows.Forms.ToolStripMenuItem cmdSettings;
        private System.Windows.Forms.ToolStripMenuItem sToolStripMenuItem;
        private ActionListProjectPane actionListProjectPane;
        private CustomUpdaterProjectPane customUpdaterProjectPane;
        private MicrosoftInstallerProjectPane msiProjectPane;
        private System.Windows.Forms.ToolStripMenuItem tsmHelpContents;
        private System.Windows.Forms.ToolStripMenuItem tsmHelpSearch;
        private System.Windows.Forms.ToolStripMenuItem tsmSupport;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripMenuItem tsmAbout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripMenuItem tsmApiReference;
        private System.Windows.Forms.ToolStripMenuItem tsmLogViewer;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator21;
        private MenuStrip menuStrip1;
        private ToolStrip tsBuildManage;
        private ToolStripMenuItem tsmEdit;
        private ToolStripMenuItem cutToolStripMenuItem;
        private ToolStripMenuItem copyToolStripMenuItem;
        private ToolStripMenuItem pasteToolStripMenuItem;
        private ToolStripMenuItem toolStripMenuItem2;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem includeActionToolStripMenuItem;
        private ToolStripMenuItem tsmProject;
        private ToolStripMenuItem tsmProjectCreateUpdate;
        private ToolStripMenuItem tsmProjectManageUpdates;
        private ToolStripMenuItem tsmProjectSettings;
        private ToolStripMenuItem tsmTools;
        private ToolStripMenuItem tsmHelp;
        private ToolStripButton tsbCreateUpdate;
        private ToolStripButton tsbManageUpdates;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem tsmProjectCopySettings;
        private ToolStripMenuItem tsmToolsServiceUtility;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem tsmCopyTesterSetting;
        private ToolStripStatusLabel sslLatestPublished;
        private ToolStripMenuItem tsmCheckForUpdates;

        #endregion

        #region Controls

        private StartPane startPane;

        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private ToolStripButton tsb_CloseProject;
        private ToolStripSplitButton tsLogoutButton;
        private ToolStripStatusLabel tsLoginLabel;
        private ToolStripMenuItem tsmCloseProject;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mUpdateController != null)
                {
                    mUpdateController.Dispose();
                    mUpdateController = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.startMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            tsLogoutButton = new System.Windows.Forms.ToolStripSplitButton();
            this.tsmLogViewer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator21 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewPackageContentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewPublicKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportKeyPairToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importKeyPairToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.buildDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.buildToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.publishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pubishtestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.publishLocationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.tsLoginLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.sslLatestPublished = new System.Windows.Forms.ToolStripStatusLabel();
            this.asyncProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.asyncProgressLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsmHelpContents = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmHelpSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmApiReference = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmSupport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.sToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.menuStrip1 = new MenuStrip();
            this.tsmEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.includeActionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmProject = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmProjectCreateUpdate = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmProjectManageUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmProjectSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmCloseProject = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmProjectCopySettings = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmTools = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmToolsServiceUtility = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmCopyTesterSetting = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmCheckForUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.tsBuildManage = new ToolStrip();
            this.tsbCreateUpdate = new System.Windows.Forms.ToolStripButton();
            this.tsbManageUpdates = new System.Windows.Forms.ToolStripButton();
            this.tsb_CloseProject = new System.Windows.Forms.ToolStripButton();
            this.startPane = new StartPane();
            this.actionListProjectPane = new ActionListProjectPane();
            this.msiProjectPane = new MicrosoftInstallerProjectPane();
            this.customUpdaterProjectPane = new CustomUpdaterProjectPane();
            this.statusStrip1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.tsBuildManage.SuspendLayout();
            this.SuspendLayout();
            // 
            // startMenuStrip
            // 
            this.startMenuStrip.Name = "startMenuStrip";
            this.startMenuStrip.OwnerItem = tsLogoutButton;
            resources.ApplyResources(this.startMenuStrip, "startMenuStrip");
            // 
            // tsLogoutButton
            // 
            this.tsLogoutButton.DropDown = this.startMenuStrip;
            this.tsLogoutButton.DropDownButtonWidth = 0;
            resources.ApplyResources(this.tsLogoutButton, "tsLogoutButton");
            this.tsLogoutButton.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ftp_disconnect16;
            this.tsLogoutButton.Name = "tsLogoutButton";
            this.tsLogoutButton.ButtonClick += tsLogoutButton_ButtonClick;
            // 
            // tsmLogViewer
            // 
            this.tsmLogViewer.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.LannoRexUpdateLogViewer;
            this.tsmLogViewer.Name = "tsmLogViewer";
            resources.ApplyResources(this.tsmLogViewer, "tsmLogViewer");
            this.tsmLogViewer.Click += new System.EventHandler(this.tsmLogViewer_Click);
            // 
            // toolStripSeparator21
            // 
            this.toolStripSeparator21.Name = "toolStripSeparator21";
            resources.ApplyResources(this.toolStripSeparator21, "toolStripSeparator21");
            // 
            // cmdSettings
            // 
            this.cmdSettings.Name = "cmdSettings";
            resources.ApplyResources(this.cmdSettings, "cmdSettings");
            this.cmdSettings.Click += new System.EventHandler(this.cmdSettings_Click);
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.otheroptions;
            resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
    this.viewPackageContentsToolStripMenuItem,
    this.viewPublicKeyToolStripMenuItem,
    this.exportKeyPairToolStripMenuItem,
    this.importKeyPairToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            resources.ApplyResources(this.toolsToolStripMenuItem, "toolsToolStripMenuItem");
            // 
            // viewPackageContentsToolStripMenuItem
            // 
            this.viewPackageContentsToolStripMenuItem.Name = "viewPackageContentsToolStripMenuItem";
            resources.ApplyResources(this.viewPackageContentsToolStripMenuItem, "viewPackageContentsToolStripMenuItem");
            // 
            // viewPublicKeyToolStripMenuItem
            // 
            this.viewPublicKeyToolStripMenuItem.Name = "viewPublicKeyToolStripMenuItem";
            resources.ApplyResources(this.viewPublicKeyToolStripMenuItem, "viewPublicKeyToolStripMenuItem");
            // 
            // exportKeyPairToolStripMenuItem
            // 
            this.exportKeyPairToolStripMenuItem.Name = "exportKeyPairToolStripMenuItem";
            resources.ApplyResources(this.exportKeyPairToolStripMenuItem, "exportKeyPairToolStripMenuItem");
            // 
            // importKeyPairToolStripMenuItem
            // 
            this.importKeyPairToolStripMenuItem.Name = "importKeyPairToolStripMenuItem";
            resources.ApplyResources(this.importKeyPairToolStripMenuItem, "importKeyPairToolStripMenuItem");
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            resources.ApplyResources(this.aboutToolStripMenuItem, "aboutToolStripMenuItem");
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            // 
            // buildDropDownButton
            // 
            this.buildDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.buildDropDownButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
    this.buildToolStripMenuItem,
    this.publishToolStripMenuItem,
    this.pubishtestToolStripMenuItem,
    this.publishLocationToolStripMenuItem});
            resources.ApplyResources(this.buildDropDownButton, "buildDropDownButton");
            this.buildDropDownButton.Name = "buildDropDownButton";
            // 
            // buildToolStripMenuItem
            // 
            this.buildToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.buildToolStripMenuItem.Name = "buildToolStripMenuItem";
            resources.ApplyResources(this.buildToolStripMenuItem, "buildToolStripMenuItem");
            // 
            // publishToolStripMenuItem
            // 
            this.publishToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.publishToolStripMenuItem.Name = "publishToolStripMenuItem";
            resources.ApplyResources(this.publishToolStripMenuItem, "publishToolStripMenuItem");
            // 
            // pubishtestToolStripMenuItem
            // 
            this.pubishtestToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.pubishtestToolStripMenuItem.Name = "pubishtestToolStripMenuItem";
            resources.ApplyResources(this.pubishtestToolStripMenuItem, "pubishtestToolStripMenuItem");
            // 
            // publishLocationToolStripMenuItem
            // 
            this.publishLocationToolStripMenuItem.Name = "publishLocationToolStripMenuItem";
            resources.ApplyResources(this.publishLocationToolStripMenuItem, "publishLocationToolStripMenuItem");
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            tsLoginLabel,
            tsLogoutButton,
            this.sslLatestPublished});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            // 
            // tsLoginLabel
            // 
            this.tsLoginLabel.Name = "tsLoginLabel";
            resources.ApplyResources(this.tsLoginLabel, "tsLoginLabel");
            // 
            // sslLatestPublished
            // 
            this.sslLatestPublished.Name = "sslLatestPublished";
            resources.ApplyResources(sslLatestPublished, "sslLatestPublished");
            sslLatestPublished.Spring = true;
            // 
            // asyncProgressBar
            // 
            this.asyncProgressBar.Name = "asyncProgressBar";
            resources.ApplyResources(this.asyncProgressBar, "asyncProgressBar");
            // 
            // asyncProgressLabel
            // 
            this.asyncProgressLabel.Margin = new System.Windows.Forms.Padding(10, 3, 0, 2);
            this.asyncProgressLabel.Name = "asyncProgressLabel";
            resources.ApplyResources(this.asyncProgressLabel, "asyncProgressLabel");
            // 
            // tsmHelpContents
            // 
            this.tsmHelpContents.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.Book_angleHS;
            this.tsmHelpContents.Name = "tsmHelpContents";
            resources.ApplyResources(this.tsmHelpContents, "tsmHelpContents");
            this.tsmHelpContents.Click += new System.EventHandler(this.tsmHelpContents_Click);
            // 
            // tsmHelpSearch
            // 
            this.tsmHelpSearch.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.SearchDocumentation;
            this.tsmHelpSearch.Name = "tsmHelpSearch";
            resources.ApplyResources(this.tsmHelpSearch, "tsmHelpSearch");
            this.tsmHelpSearch.Click += new System.EventHandler(this.tsmHelpSearch_Click);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            resources.ApplyResources(this.toolStripSeparator16, "toolStripSeparator16");
            // 
            // tsmApiReference
            // 
            this.tsmApiReference.Name = "tsmApiReference";
            resources.ApplyResources(this.tsmApiReference, "tsmApiReference");
            this.tsmApiReference.Click += new System.EventHandler(this.tsmApiReference_Click);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            resources.ApplyResources(this.toolStripSeparator13, "toolStripSeparator13");
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            resources.ApplyResources(this.toolStripSeparator15, "toolStripSeparator15");
            // 
            // tsmSupport
            // 
            this.tsmSupport.Name = "tsmSupport";
            resources.ApplyResources(this.tsmSupport, "tsmSupport");
            this.tsmSupport.Click += new System.EventHandler(this.tsmSupport_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            resources.ApplyResources(this.toolStripSeparator12, "toolStripSeparator12");
            // 
            // tsmAbout
            // 
            this.tsmAbout.Name = "tsmAbout";
            resources.ApplyResources(this.tsmAbout, "tsmAbout");
            this.tsmAbout.Click += new System.EventHandler(this.tsmAbout_Click);
            // 
            // sToolStripMenuItem
            // 
            this.sToolStripMenuItem.Name = "sToolStripMenuItem";
            resources.ApplyResources(this.sToolStripMenuItem, "sToolStripMenuItem");
            // 
            // folderBrowserDialog
            // 
            resources.ApplyResources(this.folderBrowserDialog, "folderBrowserDialog");
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] {
            this.tsmEdit,
            this.tsmProject,
            this.tsmTools,
            this.tsmHelp});
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            // 
            // tsmEdit
            // 
            this.tsmEdit.DropDownItems.AddRange(new ToolStripItem[] {
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripMenuItem2,
            this.toolStripMenuItem1,
            this.includeActionToolStripMenuItem});
            this.tsmEdit.Name = "tsmEdit";
            resources.ApplyResources(this.tsmEdit, "tsmEdit");
            // 
            // cutToolStripMenuItem
            // 
            resources.ApplyResources(this.cutToolStripMenuItem, "cutToolStripMenuItem");
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            // 
            // copyToolStripMenuItem
            // 
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            // 
            // pasteToolStripMenuItem
            // 
            resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
            this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            // 
            // toolStripMenuItem2
            // 
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // includeActionToolStripMenuItem
            // 
            resources.ApplyResources(this.includeActionToolStripMenuItem, "includeActionToolStripMenuItem");
            this.includeActionToolStripMenuItem.Name = "includeActionToolStripMenuItem";
            // 
            // tsmProject
            // 
            this.tsmProject.DropDownItems.AddRange(new ToolStripItem[] {
            this.tsmProjectCreateUpdate,
            this.tsmProjectManageUpdates,
            this.tsmProjectSettings,
            this.tsmCloseProject,
            this.toolStripMenuItem3,
            this.tsmProjectCopySettings});
            this.tsmProject.Name = "tsmProject";
            resources.ApplyResources(this.tsmProject, "tsmProject");
            // 
            // tsmProjectCreateUpdate
            // 
            resources.ApplyResources(this.tsmProjectCreateUpdate, "tsmProjectCreateUpdate");
            this.tsmProjectCreateUpdate.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.BuildUpdate_16;
            this.tsmProjectCreateUpdate.Name = "tsmProjectCreateUpdate";
            this.tsmProjectCreateUpdate.Click += new System.EventHandler(this.tsmProjectCreateUpdate_Click);
            // 
            // tsmProjectManageUpdates
            // 
            resources.ApplyResources(this.tsmProjectManageUpdates, "tsmProjectManageUpdates");
            this.tsmProjectManageUpdates.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ClosedPackage_16;
            this.tsmProjectManageUpdates.Name = "tsmProjectManageUpdates";
            this.tsmProjectManageUpdates.Click += new System.EventHandler(this.tsmProjectManageUpdates_Click);
            // 
            // tsmProjectSettings
            // 
            resources.ApplyResources(this.tsmProjectSettings, "tsmProjectSettings");
            this.tsmProjectSettings.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.PropertiesHS;
            this.tsmProjectSettings.Name = "tsmProjectSettings";
            this.tsmProjectSettings.Click += new System.EventHandler(this.tsmProjectSettings_Click);
            // 
            // tsmCloseProject
            // 
            resources.ApplyResources(this.tsmCloseProject, "tsmCloseProject");
            this.tsmCloseProject.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.CloseImage;
            this.tsmCloseProject.Name = "tsmCloseProject";
            this.tsmCloseProject.Click += new System.EventHandler(this.cmdCloseProject_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            // 
            // tsmProjectCopySettings
            // 
            resources.ApplyResources(this.tsmProjectCopySettings, "tsmProjectCopySettings");
            this.tsmProjectCopySettings.Name = "tsmProjectCopySettings";
            this.tsmProjectCopySettings.Click += new System.EventHandler(this.tsmProjectCopySettings_Click);
            // 
            // tsmTools
            // 
            this.tsmTools.DropDownItems.AddRange(new ToolStripItem[] {
            this.tsmLogViewer,
            this.tsmToolsServiceUtility,
            this.toolStripSeparator5,
            this.tsmCopyTesterSetting,
            this.toolStripSeparator21,
            this.cmdSettings});
            this.tsmTools.Name = "tsmTools";
            resources.ApplyResources(this.tsmTools, "tsmTools");
            // 
            // tsmToolsServiceUtility
            // 
            this.tsmToolsServiceUtility.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ServiceRegistrationUtilty;
            this.tsmToolsServiceUtility.Name = "tsmToolsServiceUtility";
            resources.ApplyResources(this.tsmToolsServiceUtility, "tsmToolsServiceUtility");
            this.tsmToolsServiceUtility.Click += new System.EventHandler(this.tsmToolsServiceUtility_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // tsmCopyTesterSetting
            // 
            this.tsmCopyTesterSetting.Name = "tsmCopyTesterSetting";
            resources.ApplyResources(this.tsmCopyTesterSetting, "tsmCopyTesterSetting");
            this.tsmCopyTesterSetting.Click += new System.EventHandler(this.tsmCopyTesterSetting_Click);
            // 
            // tsmHelp
            // 
            this.tsmHelp.DropDownItems.AddRange(new ToolStripItem[] {
            this.tsmHelpContents,
            this.tsmHelpSearch,
            this.toolStripSeparator16,
            this.tsmApiReference,
            this.toolStripSeparator13,
            this.tsmSupport,
            this.tsmCheckForUpdates,
            this.toolStripSeparator15,
            this.toolStripSeparator12,
            this.tsmAbout});
            this.tsmHelp.Name = "tsmHelp";
            resources.ApplyResources(this.tsmHelp, "tsmHelp");
            // 
            // tsmCheckForUpdates
            // 
            this.tsmCheckForUpdates.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsmCheckForUpdates.Name = "tsmCheckForUpdates";
            resources.ApplyResources(this.tsmCheckForUpdates, "tsmCheckForUpdates");
            this.tsmCheckForUpdates.Click += new System.EventHandler(this.tsmCheckForUpdates_Click);
            // 
            // tsBuildManage
            // 
            this.tsBuildManage.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsBuildManage.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.tsBuildManage.Items.AddRange(new ToolStripItem[] {
            this.tsbCreateUpdate,
            this.tsbManageUpdates,
            this.tsb_CloseProject});
            resources.ApplyResources(this.tsBuildManage, "tsBuildManage");
            this.tsBuildManage.Name = "tsBuildManage";
            // 
            // tsbCreateUpdate
            // 
            resources.ApplyResources(this.tsbCreateUpdate, "tsbCreateUpdate");
            this.tsbCreateUpdate.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.BuildUpdate_32;
            this.tsbCreateUpdate.Name = "tsbCreateUpdate";
            this.tsbCreateUpdate.Click += new System.EventHandler(this.tsmProjectCreateUpdate_Click);
            // 
            // tsbManageUpdates
            // 
            resources.ApplyResources(this.tsbManageUpdates, "tsbManageUpdates");
            this.tsbManageUpdates.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.ClosedPackage_32;
            this.tsbManageUpdates.Name = "tsbManageUpdates";
            this.tsbManageUpdates.Click += new System.EventHandler(this.tsmProjectManageUpdates_Click);
            // 
            // tsb_CloseProject
            // 
            this.tsb_CloseProject.Alignment = ToolStripItemAlignment.Right;
            resources.ApplyResources(this.tsb_CloseProject, "tsb_CloseProject");
            this.tsb_CloseProject.Image = global::Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.CloseImage;
            this.tsb_CloseProject.Name = "tsb_CloseProject";
            this.tsb_CloseProject.Click += new System.EventHandler(this.cmdCloseProject_Click);
            // 
            // startPane
            // 
            this.startPane.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.startPane, "startPane");
            this.startPane.ForeColor = System.Drawing.SystemColors.WindowText;
            this.startPane.Name = "startPane";
            this.startPane.LoggedIn += startPane_LoggedIn;
            this.startPane.ProjectOpening += new System.ComponentModel.CancelEventHandler(this.startPane_ProjectOpening);
            this.startPane.ProjectOpened += new System.EventHandler<ProjectOpenedEventArgs>(this.startPane_ProjectOpened);
            this.startPane.ProjectLoadFailed += new System.EventHandler<ProjectLoadFailedEventArgs>(this.startPane_ProjectLoadFailed);
            // 
            // actionListProjectPane
            // 
            resources.ApplyResources(this.actionListProjectPane, "actionListProjectPane");
            this.actionListProjectPane.Name = "actionListProjectPane";
            this.actionListProjectPane.Project = null;
            this.actionListProjectPane.ReadOnly = false;
            // 
            // msiProjectPane
            // 
            resources.ApplyResources(this.msiProjectPane, "msiProjectPane");
            this.msiProjectPane.Name = "msiProjectPane";
            this.msiProjectPane.Project = null;
            this.msiProjectPane.ReadOnly = false;
            // 
            // customUpdaterProjectPane
            // 
            resources.ApplyResources(this.customUpdaterProjectPane, "customUpdaterProjectPane");
            this.customUpdaterProjectPane.Name = "customUpdaterProjectPane";
            this.customUpdaterProjectPane.Project = null;
            this.customUpdaterProjectPane.ReadOnly = false;
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.startPane);
            this.Controls.Add(this.actionListProjectPane);
            this.Controls.Add(this.msiProjectPane);
            this.Controls.Add(this.customUpdaterProjectPane);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tsBuildManage);
            this.Controls.Add(this.menuStrip1);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tsBuildManage.ResumeLayout(false);
            this.tsBuildManage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion 
    }
}
