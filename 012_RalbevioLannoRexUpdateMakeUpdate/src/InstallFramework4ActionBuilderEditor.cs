/*
 * Edits an InstallFramework4ActionBuilder's action in the make-update form. BindAction links text
 * boxes and check boxes to action properties through the base class helpers, and UnbindAction
 * removes the same bindings. The installer-source and UI-mode radio buttons are not data-bound.
 * BindAction sets them from the action, and their CheckedChanged handlers write the selection back
 * and invalidate the builder. Returns are early when no builder or action is attached, so the
 * editor can exist empty.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine;
using WinForms = System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Provides methods for working with the <see cref="InstallFramework4ActionBuilder"/> in the <see cref="MakeUpdateForm"/>.
	/// </summary>
	[PreserveVisibleNames]
	internal class InstallFramework4ActionBuilderEditor : ActionBuilderEditor
	{
		#region Fields
		//*** BEGIN Code

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label ActionDescription;
		private System.Windows.Forms.TextBox txtDescription;
		private System.Windows.Forms.ToolStripMenuItem cmdAddFile;
		private System.Windows.Forms.ToolStripMenuItem cmdRemoveFile;
		private ExpansionTextBox txtRestartPrompt;
		private System.Windows.Forms.PictureBox picHelp;
		private System.Windows.Forms.CheckBox chkPromptToRestart;
		private System.Windows.Forms.Panel pnlMessage;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// The three installer-source buttons share groupBox1, so checking one clears the others.
		/// </summary>
		private RadioButton rdoWebInstaller;
		private RadioButton rdoFullInstaller;
		private RadioButton rdoDownloadInstaller;
		private ToolTip toolTip;
		private TextBox txtInstallerLocation;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		/// <summary>
		/// The UI-mode buttons share groupBox2, which keeps them a separate choice from the
		/// installer source.
		/// </summary>
		private RadioButton rdoAutomaticUI;
		private RadioButton rdoIntegratedUI;
		private RadioButton rdoFullUI;
		private CheckBox chkStoreRestartNeeded;
		private ExpansionTextBox txtRestartNeededSharedProperty;

		//*** END Code
		#endregion

		#region Constructors
		//*** BEGIN Code

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public InstallFramework4ActionBuilderEditor()
		{
			InitializeComponent();
		}

		//*** END Code
		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			//*** BEGIN Code

			if (disposing)
			{
				// components owns the ToolTip, so disposing it releases the tooltip too.
				if (components != null)
					components.Dispose();
			}

			//*** END Code

			base.Dispose(disposing);
		}

		#endregion

		#region Help

		/// <summary>
		/// Returns <see cref="EditorHelpTopic.InstallFramework4ActionEditor"/>.
		/// </summary>
		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.InstallFramework4ActionEditor; }
		}

		#endregion

		#region Builder

		/// <summary>
		/// Hides the base property with a typed view; a null base Builder stays null, which the
		/// null checks below rely on.
		/// </summary>
		private new InstallFramework4ActionBuilder Builder
		{
			get { return (InstallFramework4ActionBuilder)base.Builder; }
		}

		#endregion

		#region Binding

		/// <summary>
		/// Binds the <see cref="InstallFramework4ActionBuilder"/> to the <see cref="ActionBuilderEditor"/> using bindings where possible.
		/// </summary>
		protected override void BindAction()
		{
			//*** BEGIN Code

			base.BindAction();

			// The base bindings are already in place by now; without an action every control below
			// stays unbound.
			if ((Builder == null) || (Builder.Action == null))
				return;

			//***
			//*** Description

			this.AddDescriptionBinding(this.txtDescription);

			//***
			//*** Installer source

			ActionBuilderEditor.AddControlOnlyBinding(this.txtInstallerLocation, "Enabled", this.rdoDownloadInstaller, "Checked");

			// Any source type other than the two tested ones shows as the web installer.
			if (Builder.Action.InstallerSourceType == InstallerSourceType.FullInstaller)
				this.rdoFullInstaller.Checked = true;
			else if (Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
				this.rdoDownloadInstaller.Checked = true;
			else 
				this.rdoWebInstaller.Checked = true;

			// The file name stays bound whatever source type is chosen, so switching sources keeps
			// the text.
			this.AddActionBinding(this.txtInstallerLocation, "Text", "InstallerFileName");

			//***
			//*** UI Mode

			if (Builder.Action.UIMode == FrameworkInstallerUIMode.FullUI)
				this.rdoFullUI.Checked = true;
			else if (Builder.Action.UIMode == FrameworkInstallerUIMode.AutomaticUI)
				this.rdoAutomaticUI.Checked = true;
			else
				this.rdoIntegratedUI.Checked = true;

			//***
			//*** Message

			ActionBuilderEditor.AddControlOnlyBinding(this.pnlMessage, "Enabled", this.chkPromptToRestart, "Checked");

			// Both restart-prompt bindings are separate from the pnlMessage Enabled link above.
			this.AddActionBinding(this.chkPromptToRestart, "Checked", "PromptToRestart");
			this.AddActionBinding(this.txtRestartPrompt, "Text", "RestartPrompt");

			//***
			//*** Restart needed shared property

			ActionBuilderEditor.AddControlOnlyBinding(this.txtRestartNeededSharedProperty, "Enabled", this.chkStoreRestartNeeded, "Checked");

			this.AddActionBinding(this.chkStoreRestartNeeded, "Checked", "StoreRestartNeededInSharedProperty");
			this.AddActionBinding(this.txtRestartNeededSharedProperty, "Text", "RestartNeededSharedPropertyName");

			//*** END Code
		}

		private void rdoInstaller_CheckedChanged(object sender, EventArgs e)
		{
			// Handlers can fire before an action is bound, for example while the form is laid out,
			// so they do nothing then.
			if ((Builder != null) && (Builder.Action != null))
			{
				InstallerSourceType type;
				// Reads the buttons in priority order: full, then downloaded, and web when neither
				// is checked, even if no button is checked.
				if (this.rdoFullInstaller.Checked)
					type = InstallerSourceType.FullInstaller;
				else if (this.rdoDownloadInstaller.Checked)
					type = InstallerSourceType.DownloadedInstaller;
				else
					type = InstallerSourceType.WebInstaller;

				// Only a real change invalidates the builder. When BindAction checks the button
				// that matches the action, type equals InstallerSourceType, so nothing is marked
				// changed.
				if (type != Builder.Action.InstallerSourceType)
				{
					Builder.Action.InstallerSourceType = type;
					Builder.Invalidate();
				}
			}
		}

		private void rdoUI_CheckedChanged(object sender, EventArgs e)
		{
			if ((Builder != null) && (Builder.Action != null))
			{
				FrameworkInstallerUIMode mode;
				// Mirrors the installer logic: full, then automatic, and integrated as the
				// fallback.
				if (this.rdoFullUI.Checked)
					mode = FrameworkInstallerUIMode.FullUI;
				else if (this.rdoAutomaticUI.Checked)
					mode = FrameworkInstallerUIMode.AutomaticUI;
				else
					mode = FrameworkInstallerUIMode.IntegratedUI;

				// Skips Invalidate when the mode already matches, such as when BindAction itself
				// sets the button.
				if (mode != Builder.Action.UIMode)
				{
					Builder.Action.UIMode = mode;
					Builder.Invalidate();
				}
			}
		}


		/// <summary>
		/// Unbinds all controls.
		/// </summary>
		protected override void UnbindAction()
		{
			//*** BEGIN Code

			base.UnbindAction();

			// Removes each binding that BindAction added, matched by control and property; the
			// radio buttons need none.
			this.RemoveDescriptionBinding(this.txtDescription);

			// txtInstallerLocation has two bindings, Enabled and Text, and both must go.
			this.RemoveBinding(this.txtInstallerLocation, "Enabled");
			this.RemoveBinding(this.txtInstallerLocation, "Text");

			this.RemoveBinding(this.pnlMessage, "Enabled");

			this.RemoveBinding(this.chkPromptToRestart, "Checked");
			this.RemoveBinding(this.txtRestartPrompt, "Text");

			// txtRestartNeededSharedProperty likewise loses both its Enabled and its Text binding.
			this.RemoveBinding(this.txtRestartNeededSharedProperty, "Enabled");

			this.RemoveBinding(this.chkStoreRestartNeeded, "Checked");
			this.RemoveBinding(this.txtRestartNeededSharedProperty, "Text");

			//*** END Code
		}

		/// <summary>
		/// Opens the help topic that HelpTopic returns for this editor.
		/// </summary>
		private void picHelp_Click(object sender, EventArgs e)
		{
			//*** BEGIN Code

			this.ShowHelp();

			//*** END Code
		}

		//*** END Code
		#endregion

		#region Controls
		//*** BEGIN Code

		private void InstallFramework4ActionBuilderEditor_Load(object sender, EventArgs e)
		{

		}
		//*** END Code
		#endregion

		#region InitializeComponent

		private void InitializeComponent()
        {
			//*** BEGIN Code

			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallFramework4ActionBuilderEditor));
			this.label1 = new System.Windows.Forms.Label();
			this.cmdAddFile = new System.Windows.Forms.ToolStripMenuItem();
			this.cmdRemoveFile = new System.Windows.Forms.ToolStripMenuItem();
			this.ActionDescription = new System.Windows.Forms.Label();
			this.txtDescription = new System.Windows.Forms.TextBox();
			this.txtRestartPrompt = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
			this.picHelp = new System.Windows.Forms.PictureBox();
			this.chkPromptToRestart = new System.Windows.Forms.CheckBox();
			this.pnlMessage = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.rdoWebInstaller = new System.Windows.Forms.RadioButton();
			this.rdoFullInstaller = new System.Windows.Forms.RadioButton();
			this.rdoDownloadInstaller = new System.Windows.Forms.RadioButton();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.rdoFullUI = new System.Windows.Forms.RadioButton();
			this.rdoIntegratedUI = new System.Windows.Forms.RadioButton();
			this.rdoAutomaticUI = new System.Windows.Forms.RadioButton();
			this.chkStoreRestartNeeded = new System.Windows.Forms.CheckBox();
			this.txtInstallerLocation = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.txtRestartNeededSharedProperty = new Ralbevio.LannoRex.Update.MakeUpdate.ExpansionTextBox();
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).BeginInit();
			this.pnlMessage.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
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
			// txtRestartPrompt
			// 
			resources.ApplyResources(this.txtRestartPrompt, "txtRestartPrompt");
			this.txtRestartPrompt.Name = "txtRestartPrompt";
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
			// chkPromptToRestart
			// 
			resources.ApplyResources(this.chkPromptToRestart, "chkPromptToRestart");
			this.chkPromptToRestart.Name = "chkPromptToRestart";
			this.toolTip.SetToolTip(this.chkPromptToRestart, resources.GetString("chkPromptToRestart.ToolTip"));
			this.chkPromptToRestart.UseVisualStyleBackColor = true;
			// 
			// pnlMessage
			// 
			resources.ApplyResources(this.pnlMessage, "pnlMessage");
			this.pnlMessage.Controls.Add(this.label1);
			this.pnlMessage.Controls.Add(this.txtRestartPrompt);
			this.pnlMessage.Name = "pnlMessage";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// rdoWebInstaller
			// 
			resources.ApplyResources(this.rdoWebInstaller, "rdoWebInstaller");
			this.rdoWebInstaller.Name = "rdoWebInstaller";
			this.rdoWebInstaller.TabStop = true;
			this.toolTip.SetToolTip(this.rdoWebInstaller, resources.GetString("rdoWebInstaller.ToolTip"));
			this.rdoWebInstaller.UseVisualStyleBackColor = true;
			this.rdoWebInstaller.CheckedChanged += new System.EventHandler(this.rdoInstaller_CheckedChanged);
			// 
			// rdoFullInstaller
			// 
			resources.ApplyResources(this.rdoFullInstaller, "rdoFullInstaller");
			this.rdoFullInstaller.Name = "rdoFullInstaller";
			this.rdoFullInstaller.TabStop = true;
			this.toolTip.SetToolTip(this.rdoFullInstaller, resources.GetString("rdoFullInstaller.ToolTip"));
			this.rdoFullInstaller.UseVisualStyleBackColor = true;
			this.rdoFullInstaller.CheckedChanged += new System.EventHandler(this.rdoInstaller_CheckedChanged);
			// 
			// rdoDownloadInstaller
			// 
			resources.ApplyResources(this.rdoDownloadInstaller, "rdoDownloadInstaller");
			this.rdoDownloadInstaller.Name = "rdoDownloadInstaller";
			this.rdoDownloadInstaller.TabStop = true;
			this.toolTip.SetToolTip(this.rdoDownloadInstaller, resources.GetString("rdoDownloadInstaller.ToolTip"));
			this.rdoDownloadInstaller.UseVisualStyleBackColor = true;
			this.rdoDownloadInstaller.CheckedChanged += new System.EventHandler(this.rdoInstaller_CheckedChanged);
			// 
			// rdoFullUI
			// 
			resources.ApplyResources(this.rdoFullUI, "rdoFullUI");
			this.rdoFullUI.Name = "rdoFullUI";
			this.rdoFullUI.TabStop = true;
			this.toolTip.SetToolTip(this.rdoFullUI, resources.GetString("rdoFullUI.ToolTip"));
			this.rdoFullUI.UseVisualStyleBackColor = true;
			this.rdoFullUI.CheckedChanged += new System.EventHandler(this.rdoUI_CheckedChanged);
			// 
			// rdoIntegratedUI
			// 
			resources.ApplyResources(this.rdoIntegratedUI, "rdoIntegratedUI");
			this.rdoIntegratedUI.Name = "rdoIntegratedUI";
			this.rdoIntegratedUI.TabStop = true;
			this.toolTip.SetToolTip(this.rdoIntegratedUI, resources.GetString("rdoIntegratedUI.ToolTip"));
			this.rdoIntegratedUI.UseVisualStyleBackColor = true;
			this.rdoIntegratedUI.CheckedChanged += new System.EventHandler(this.rdoUI_CheckedChanged);
			// 
			// rdoAutomaticUI
			// 
			resources.ApplyResources(this.rdoAutomaticUI, "rdoAutomaticUI");
			this.rdoAutomaticUI.Name = "rdoAutomaticUI";
			this.rdoAutomaticUI.TabStop = true;
			this.toolTip.SetToolTip(this.rdoAutomaticUI, resources.GetString("rdoAutomaticUI.ToolTip"));
			this.rdoAutomaticUI.UseVisualStyleBackColor = true;
			this.rdoAutomaticUI.CheckedChanged += new System.EventHandler(this.rdoUI_CheckedChanged);
			// 
			// chkStoreRestartNeeded
			// 
			resources.ApplyResources(this.chkStoreRestartNeeded, "chkStoreRestartNeeded");
			this.chkStoreRestartNeeded.Name = "chkStoreRestartNeeded";
			this.toolTip.SetToolTip(this.chkStoreRestartNeeded, resources.GetString("chkStoreRestartNeeded.ToolTip"));
			this.chkStoreRestartNeeded.UseVisualStyleBackColor = true;
			// 
			// txtInstallerLocation
			// 
			resources.ApplyResources(this.txtInstallerLocation, "txtInstallerLocation");
			this.txtInstallerLocation.Name = "txtInstallerLocation";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.txtInstallerLocation);
			this.groupBox1.Controls.Add(this.rdoDownloadInstaller);
			this.groupBox1.Controls.Add(this.rdoFullInstaller);
			this.groupBox1.Controls.Add(this.rdoWebInstaller);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.rdoAutomaticUI);
			this.groupBox2.Controls.Add(this.rdoIntegratedUI);
			this.groupBox2.Controls.Add(this.rdoFullUI);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// txtRestartNeededSharedProperty
			// 
			resources.ApplyResources(this.txtRestartNeededSharedProperty, "txtRestartNeededSharedProperty");
			this.txtRestartNeededSharedProperty.Name = "txtRestartNeededSharedProperty";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.picHelp);
			this.Controls.Add(this.chkStoreRestartNeeded);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtDescription);
			this.Controls.Add(this.txtRestartNeededSharedProperty);
			this.Controls.Add(this.ActionDescription);
			this.Controls.Add(this.chkPromptToRestart);
			this.Controls.Add(this.pnlMessage);
			this.MinimumSize = new System.Drawing.Size(423, 426);
			this.Name = "InstallFramework4ActionBuilderEditor";
			this.Load += new System.EventHandler(this.InstallFramework4ActionBuilderEditor_Load);
			((System.ComponentModel.ISupportInitialize)(this.picHelp)).EndInit();
			this.pnlMessage.ResumeLayout(false);
			this.pnlMessage.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

		//*** END Code
		#endregion
	}
}
