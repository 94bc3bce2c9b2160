/*
 * Edits an action that installs the .NET Framework through a panel of controls. BindAction copies
 * the action's installer source and UI mode into two radio groups and ties the other fields to the
 * action or to sibling controls with bindings. The two CheckedChanged handlers write radio choices
 * back to the action. UnbindAction must drop every binding BindAction added, matched by control
 * and property name, so the two methods need to be changed together.
 */
using System;
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal partial class InstallFramework462ActionBuilderEditor : ActionBuilderEditor
	{
		public InstallFramework462ActionBuilderEditor()
		{
			InitializeComponent();
		}

		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.InstallFramework4ActionEditor; }
		}

		/// <summary>
		/// Hides the base Builder with a typed view; the cast throws if the base holds a builder of
		/// a different type.
		/// </summary>
		private new InstallFramework462ActionBuilder Builder
		{
			get { return (InstallFramework462ActionBuilder)base.Builder; }
		}

		protected override void BindAction()
		{
			base.BindAction();

			// With no builder or action there is nothing to show, so the controls are left
			// unbound.
			if ((Builder == null) || (Builder.Action == null))
			{
				return;
			}

			this.AddDescriptionBinding(this.txtDescription);

			// The location box is enabled only while the download option is checked; this binding
			// links two controls and does not touch the action.
			AddControlOnlyBinding(this.txtInstallerLocation, "Enabled", this.rdoDownloadInstaller, "Checked");
			// Setting Checked here raises the CheckedChanged handlers, but they read back the same
			// value, so no Invalidate follows. Any unmatched enum value selects the Web installer.
			if (Builder.Action.InstallerSourceType == InstallerSourceType.FullInstaller)
			{
				this.rdoFullInstaller.Checked = true;
			}
			else if (Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
			{
				this.rdoDownloadInstaller.Checked = true;
			}
			else
			{
				this.rdoWebInstaller.Checked = true;
			}
			AddActionBinding(this.txtInstallerLocation, "Text", "InstallerFileName");

			// Any UI mode other than FullUI or AutomaticUI selects the integrated option.
			if (Builder.Action.UIMode == FrameworkInstallerUIMode.FullUI)
			{
				this.rdoFullUI.Checked = true;
			}
			else if (Builder.Action.UIMode == FrameworkInstallerUIMode.AutomaticUI)
			{
				this.rdoAutomaticUI.Checked = true;
			}
			else
			{
				this.rdoIntegratedUI.Checked = true;
			}

			AddControlOnlyBinding(this.pnlMessage, "Enabled", this.chkPromptToRestart, "Checked");
			AddActionBinding(chkPromptToRestart, "Checked", "PromptToRestart");
			AddActionBinding(txtRestartPrompt, "Text", "RestartPrompt");

			AddControlOnlyBinding(txtRestartNeededSharedProperty, "Enabled", chkStoreRestartNeeded, "Checked");
			AddActionBinding(chkStoreRestartNeeded, "Checked", "StoreRestartNeededInSharedProperty");
			AddActionBinding(txtRestartNeededSharedProperty, "Text", "RestartNeededSharedPropertyName");
		}

		private void rdoInstaller_CheckedChanged(object sender, EventArgs e)
		{
			if ((Builder == null) || (Builder.Action == null))
			{
				return;
			}

			InstallerSourceType value;
			if (this.rdoFullInstaller.Checked)
			{
				value = InstallerSourceType.FullInstaller;
			}
			else if (this.rdoDownloadInstaller.Checked)
			{
				value = InstallerSourceType.DownloadedInstaller;
			}
			else
			{
				value = InstallerSourceType.WebInstaller;
			}

			// One click can raise CheckedChanged on more than one button in the group; this
			// comparison makes the repeated calls do nothing.
			if (value != Builder.Action.InstallerSourceType)
			{
				Builder.Action.InstallerSourceType = value;
				Builder.Invalidate();
			}
		}

		private void rdoUI_CheckedChanged(object sender, EventArgs e)
		{
			if ((Builder == null) || (Builder.Action == null))
			{
				return;
			}

			FrameworkInstallerUIMode value;
			if (this.rdoFullUI.Checked)
			{
				value = FrameworkInstallerUIMode.FullUI;
			}
			else if (this.rdoAutomaticUI.Checked)
			{
				value = FrameworkInstallerUIMode.AutomaticUI;
			}
			else
			{
				value = FrameworkInstallerUIMode.IntegratedUI;
			}

			// Writes and invalidates only on a real change, as in the installer handler above.
			if (value != Builder.Action.UIMode)
			{
				Builder.Action.UIMode = value;
				Builder.Invalidate();
			}
		}

		protected override void UnbindAction()
		{
			base.UnbindAction();
			this.RemoveDescriptionBinding(this.txtDescription);
			RemoveBinding(this.txtInstallerLocation, "Enabled");
			RemoveBinding(this.txtInstallerLocation, "Text");
			RemoveBinding(this.pnlMessage, "Enabled");
			RemoveBinding(this.chkPromptToRestart, "Checked");
			RemoveBinding(txtRestartPrompt, "Text");
			RemoveBinding(txtRestartNeededSharedProperty, "Enabled");
			RemoveBinding(chkStoreRestartNeeded, "Checked");
			RemoveBinding(txtRestartNeededSharedProperty, "Text");
		}

		private void picHelp_Click(object sender, EventArgs e)
		{
			ShowHelp();
		}
	}
}
