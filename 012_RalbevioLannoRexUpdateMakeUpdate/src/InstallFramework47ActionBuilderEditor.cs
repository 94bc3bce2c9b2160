/*
 * Edits one install-framework action held by the builder. BindAction pushes the action's values
 * into the controls: simple properties use action bindings, and enable states follow a checkbox or
 * radio button through control-only bindings. The two radio groups are set by hand, and their
 * CheckedChanged handlers write the chosen enum back to the action. UnbindAction removes the same
 * bindings that BindAction adds, so the editor can be re-bound to another action.
 */
using System;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine.Core.Design;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.Engine.Frameworks;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[PreserveVisibleNames]
	internal partial class InstallFramework47ActionBuilderEditor : ActionBuilderEditor
	{
		public InstallFramework47ActionBuilderEditor()
		{
			InitializeComponent();
		}

		protected override EditorHelpTopic HelpTopic
		{
			get { return EditorHelpTopic.InstallFramework4ActionEditor; }
		}

		/// <summary>
		/// Casts the base builder. A builder of another type throws InvalidCastException, and null
		/// stays null.
		/// </summary>
		private InstallFramework47ActionBuilder Builder
		{
			get { return (InstallFramework47ActionBuilder)base.Builder; }
		}

		protected override void BindAction()
		{
			base.BindAction();

			// With no builder or action there is nothing to show, so the controls are left
			// unbound.
			if ((Builder == null) || (Builder.Action == null))
				return;

			AddDescriptionBinding(txtDescription);

			// Control-only binding: the location box is enabled only while the download option is
			// checked, and nothing is stored on the action.
			AddControlOnlyBinding(txtInstallerLocation, "Enabled", rdoDownloadInstaller, "Checked");

			// Three radio buttons map onto one enum value, so they are set by hand rather than
			// bound. Any value other than FullInstaller or DownloadedInstaller shows as the Web installer.
			if (Builder.Action.InstallerSourceType == InstallerSourceType.FullInstaller)
				rdoFullInstaller.Checked = true;
			else if (Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
				rdoDownloadInstaller.Checked = true;
			else
				rdoWebInstaller.Checked = true;
			AddActionBinding(txtInstallerLocation, "Text", "InstallerFileName");


			// Any UI mode other than FullUI or AutomaticUI shows as the integrated option.
			if (Builder.Action.UIMode == FrameworkInstallerUIMode.FullUI)
				rdoFullUI.Checked = true;
			else if (Builder.Action.UIMode == FrameworkInstallerUIMode.AutomaticUI)
				rdoAutomaticUI.Checked = true;
			else
				rdoIntegratedUI.Checked = true;

			AddControlOnlyBinding(pnlMessage, "Enabled", chkPromptToRestart, "Checked");
			AddActionBinding(chkPromptToRestart, "Checked", "PromptToRestart");
			AddActionBinding(txtRestartPrompt, "Text", "RestartPrompt");
			AddControlOnlyBinding(txtRestartNeededSharedProperty, "Enabled", chkStoreRestartNeeded, "Checked");
			AddActionBinding(chkStoreRestartNeeded, "Checked", "StoreRestartNeededInSharedProperty");
			AddActionBinding(txtRestartNeededSharedProperty, "Text", "RestartNeededSharedPropertyName");
		}

		private void rdoInstaller_CheckedChanged(object sender, EventArgs e)
		{
			if ((Builder != null) && (Builder.Action != null))
			{
				InstallerSourceType sourceType;
				// The first checked button wins. If none is checked, the result falls back to
				// WebInstaller.
				if (rdoFullInstaller.Checked)
					sourceType = InstallerSourceType.FullInstaller;
				else if (rdoDownloadInstaller.Checked)
					sourceType = InstallerSourceType.DownloadedInstaller;
				else
					sourceType = InstallerSourceType.WebInstaller;

				// Setting Checked in BindAction raises this handler. One click also raises it
				// twice, once for the uncheck and once for the check. The comparison makes every
				// call that matches the current value skip both the write and Invalidate.
				if (sourceType != Builder.Action.InstallerSourceType)
				{
					Builder.Action.InstallerSourceType = sourceType;
					Builder.Invalidate();
				}
			}
		}

		private void rdoUI_CheckedChanged(object sender, EventArgs e)
		{
			if ((Builder != null) && (Builder.Action != null))
			{
				FrameworkInstallerUIMode mode;
				if (rdoFullUI.Checked)
					mode = FrameworkInstallerUIMode.FullUI;
				else if (rdoAutomaticUI.Checked)
					mode = FrameworkInstallerUIMode.AutomaticUI;
				else
					mode = FrameworkInstallerUIMode.IntegratedUI;

				if (mode != Builder.Action.UIMode)
				{
					Builder.Action.UIMode = mode;
					Builder.Invalidate();
				}
			}
		}

		/// <summary>
		/// Radio buttons are set by hand, not bound, so they have no bindings to remove here.
		/// </summary>
		protected override void UnbindAction()
		{
			base.UnbindAction();
			RemoveDescriptionBinding(txtDescription);
			RemoveBinding(txtInstallerLocation, "Enabled");
			RemoveBinding(txtInstallerLocation, "Text");
			RemoveBinding(pnlMessage, "Enabled");
			RemoveBinding(chkPromptToRestart, "Checked");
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
