using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	partial class DynamicActionBuilderEditor
    {
	    private global::System.ComponentModel.IContainer components;

	    /// <summary>
	    /// 必要なデザイナ変数です。
	    /// </summary>
	    private global::System.Windows.Forms.Label ActionDescription;
	    private global::System.Windows.Forms.TextBox txtDescription;
	    private global::System.Windows.Forms.PictureBox picHelp;
	    private ComboBoxToolTipManager directoryToolTipManager;
	    private System.Windows.Forms.Label label4;
	    private System.Windows.Forms.ComboBox cboLanguage;
	    private System.Windows.Forms.Button btnReferences;
	    private System.Windows.Forms.Label label5;
	    private System.Windows.Forms.ComboBox cboTargetFramework;
	    private System.Windows.Forms.Button btnBuild;
	    private ActiproSoftware.SyntaxEditor.SyntaxEditor editor;
	    private System.Windows.Forms.CheckBox chkEnableDebug;
	    private System.Windows.Forms.ToolTip toolTip;
	
	    /// <summary>
	    /// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
	    /// コード エディタで変更しないでください。
	    /// </summary>
	    private void InitializeComponent()
	    {
		    this.components = new System.ComponentModel.Container();
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DynamicActionBuilderEditor));
		    ActiproSoftware.SyntaxEditor.Document document1 = new ActiproSoftware.SyntaxEditor.Document();
		    this.ActionDescription = new System.Windows.Forms.Label();
		    this.txtDescription = new System.Windows.Forms.TextBox();
		    this.picHelp = new System.Windows.Forms.PictureBox();
		    this.directoryToolTipManager = new Ralbevio.LannoRex.Update.MakeUpdate.ComboBoxToolTipManager();
		    this.label4 = new System.Windows.Forms.Label();
		    this.cboLanguage = new System.Windows.Forms.ComboBox();
		    this.btnReferences = new System.Windows.Forms.Button();
		    this.label5 = new System.Windows.Forms.Label();
		    this.cboTargetFramework = new System.Windows.Forms.ComboBox();
		    this.btnBuild = new System.Windows.Forms.Button();
		    this.editor = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
		    this.chkEnableDebug = new System.Windows.Forms.CheckBox();
		    this.toolTip = new System.Windows.Forms.ToolTip(this.components);
		    ((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
		    this.SuspendLayout();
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
		    // directoryToolTipManager
		    // 
		    this.directoryToolTipManager.ComboBox = null;
		    // 
		    // label4
		    // 
		    resources.ApplyResources(this.label4, "label4");
		    this.label4.Name = "label4";
		    // 
		    // cboLanguage
		    // 
		    this.cboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    this.cboLanguage.FormattingEnabled = true;
		    this.cboLanguage.Items.AddRange(new object[] {
            resources.GetString("cboLanguage.Items"),
            resources.GetString("cboLanguage.Items1")});
		    resources.ApplyResources(this.cboLanguage, "cboLanguage");
		    this.cboLanguage.Name = "cboLanguage";
		    this.toolTip.SetToolTip(this.cboLanguage, resources.GetString("cboLanguage.ToolTip"));
		    this.cboLanguage.SelectedIndexChanged += new System.EventHandler(this.cboLanguage_SelectedIndexChanged);
		    // 
		    // btnReferences
		    // 
		    resources.ApplyResources(this.btnReferences, "btnReferences");
		    this.btnReferences.Name = "btnReferences";
		    this.toolTip.SetToolTip(this.btnReferences, resources.GetString("btnReferences.ToolTip"));
		    this.btnReferences.UseVisualStyleBackColor = true;
		    this.btnReferences.Click += new System.EventHandler(this.btnReferences_Click);
		    // 
		    // label5
		    // 
		    resources.ApplyResources(this.label5, "label5");
		    this.label5.Name = "label5";
		    // 
		    // cboTargetFramework
		    // 
		    resources.ApplyResources(this.cboTargetFramework, "cboTargetFramework");
		    this.cboTargetFramework.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		    this.cboTargetFramework.FormattingEnabled = true;
		    this.cboTargetFramework.Name = "cboTargetFramework";
		    this.toolTip.SetToolTip(this.cboTargetFramework, resources.GetString("cboTargetFramework.ToolTip"));
		    this.cboTargetFramework.SelectedIndexChanged += new System.EventHandler(this.cboTargetFramework_SelectedIndexChanged);
		    // 
		    // btnBuild
		    // 
		    resources.ApplyResources(this.btnBuild, "btnBuild");
		    this.btnBuild.Name = "btnBuild";
		    this.toolTip.SetToolTip(this.btnBuild, resources.GetString("btnBuild.ToolTip"));
		    this.btnBuild.UseVisualStyleBackColor = true;
		    this.btnBuild.Click += new System.EventHandler(this.btnBuild_Click);
		    // 
		    // editor
		    // 
		    this.editor.AllowDrop = true;
		    resources.ApplyResources(this.editor, "editor");
		    this.editor.BracketHighlightingVisible = true;
		    this.editor.Document = document1;
		    this.editor.IndicatorMarginVisible = false;
		    this.editor.LineNumberMarginVisible = true;
		    this.editor.Name = "editor";
		    this.editor.DocumentTextChanged += new ActiproSoftware.SyntaxEditor.DocumentModificationEventHandler(this.editor_DocumentTextChanged);
		    // 
		    // chkEnableDebug
		    // 
		    resources.ApplyResources(this.chkEnableDebug, "chkEnableDebug");
		    this.chkEnableDebug.Name = "chkEnableDebug";
		    this.toolTip.SetToolTip(this.chkEnableDebug, resources.GetString("chkEnableDebug.ToolTip"));
		    this.chkEnableDebug.UseVisualStyleBackColor = true;
		    this.chkEnableDebug.CheckedChanged += new System.EventHandler(this.chkEnableDebug_CheckedChanged);
		    // 
		    // $this
		    // 
		    resources.ApplyResources(this, "$this");
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
		    this.Controls.Add(this.chkEnableDebug);
		    this.Controls.Add(this.editor);
		    this.Controls.Add(this.btnBuild);
		    this.Controls.Add(this.cboTargetFramework);
		    this.Controls.Add(this.label5);
		    this.Controls.Add(this.btnReferences);
		    this.Controls.Add(this.cboLanguage);
		    this.Controls.Add(this.label4);
		    this.Controls.Add(this.picHelp);
		    this.Controls.Add(this.txtDescription);
		    this.Controls.Add(this.ActionDescription);
		    this.MinimumSize = new System.Drawing.Size(486, 164);
		    this.Name = "DynamicActionBuilderEditor";
		    ((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
		    this.ResumeLayout(false);
		    this.PerformLayout();

	    }
    }
}
