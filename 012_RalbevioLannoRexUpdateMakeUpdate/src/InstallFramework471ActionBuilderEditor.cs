using System;
using System.ComponentModel;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update;
using Ralbevio.LannoRex.Update.Engine;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Builds the UI for the InstallFramework471ActionBuilderEditor.
	/// </summary>
	[PreserveVisibleNames]
	internal partial class InstallFramework471ActionBuilderEditor : ActionBuilderEditor
	{
		#region INITIALIZATION

		/// <summary>
		/// Initializes a new instance of InstallFramework471ActionBuilderEditor.
		/// </summary>
		public InstallFramework471ActionBuilderEditor()
		{
			// This constructor calls a Designer
			// utility function that sets up all the controls
			// on the dialog.
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the editor.
		/// </summary>
		/// <param name="disposing">Whether the object is being disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// Dispose all allocated constructs in the designer code
			if (disposing)
			{
				// The components container can be null if InitializeComponent never ran.
				if (components != null) components.Dispose();
			}
			// Base disposal runs last, after the designer components are released.
			base.Dispose(disposing);
		}

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Returns the help topic for this editor.
		/// </summary>
		/// <value>The <see cref="EditorHelpTopic"/> to display upon help request.</value>
		protected override EditorHelpTopic HelpTopic
		{
			// This editor reuses the general framework 4 help topic rather than one of its own.
			get { return EditorHelpTopic.InstallFramework4ActionEditor; }
		}

		/// <summary>
		/// Returns the builder associated with this editor.
		/// </summary>
		/// <value>The <see cref="InstallFramework471ActionBuilder"/> instance associated with this control.</value>
		private InstallFramework471ActionBuilder Builder
		{
			// The cast assumes the base builder is always this action's builder type. Any other
			// type throws InvalidCastException here instead of returning null.
			get { return (InstallFramework471ActionBuilder) base.Builder; }
		}

		#endregion

		#region DATA BINDING

		/// <summary>
		/// Binds the editor to the action for editing.
		/// </summary>
		protected override void BindAction()
		{
			// Bind base controls first
			base.BindAction();

			// Bail out if no builder is set yet
			if (Builder == null || Builder.Action == null) return;
		
			// Description
			AddDescriptionBinding(txtDescription);

			// Binding on enabled so we can disable the text box if we're not allowing downloading
			ActionBuilderEditor.AddControlOnlyBinding(txtInstallerLocation, "Enabled", 
				rdoDownloadInstaller, "Checked");

			// Figure out what radio button should be checked based upon the choice they've made
			if (Builder.Action.InstallerSourceType == InstallerSourceType.FullInstaller)
			{
				// Check the full installer
				rdoFullInstaller.Checked = true;
			}
			else if (Builder.Action.InstallerSourceType == InstallerSourceType.DownloadedInstaller)
			{
				rdoDownloadInstaller.Checked = true;
			}
			else
			{
				// Any source type other than the two tested above, including future enum values,
				// shows as the Web installer option.
				rdoWebInstaller.Checked = true;
			}

			// Bind the installer location
			AddActionBinding(txtInstallerLocation, "Text", "InstallerFileName");

			// Determine which radio button should be checked based upon the mode that's set
			if (Builder.Action.UIMode == FrameworkInstallerUIMode.FullUI)
			{
				rdoFullUI.Checked = true;
			}
			else if (Builder.Action.UIMode == FrameworkInstallerUIMode.AutomaticUI)
			{
				rdoAutomaticUI.Checked = true;
			}
			else
			{
				// Quiet, and any other mode, selects the integrated progress option.
				rdoIntegratedUI.Checked = true;
			}

			// Enabled property on the message so we can disable it when we don't prompt to restart
			ActionBuilderEditor.AddControlOnlyBinding(pnlMessage, "Enabled", chkPromptToRestart, "Checked");

			// Control bindings for whether to prompt the user to restart
			AddActionBinding(chkPromptToRestart, "Checked", "PromptToRestart");
			// The prompt text stays bound even while the panel is disabled, so the text is kept
			// when prompting is switched off.
			AddActionBinding(txtRestartPrompt, "Text", "RestartPrompt");

			// Bindings for the shared properties
			ActionBuilderEditor.AddControlOnlyBinding(txtRestartNeededSharedProperty, "Enabled",
				chkStoreRestartNeeded, "Checked");
			AddActionBinding(chkStoreRestartNeeded, "Checked", "StoreRestartNeededInSharedProperty");
			// The property name is kept even when storing is unchecked, because only the Enabled
			// state follows the checkbox.
			AddActionBinding(txtRestartNeededSharedProperty, "Text", "RestartNeededSharedPropertyName");
		}

		/// <summary>
		/// Called when the checked status of one of the installer radio buttons is changed.
		/// </summary>
		private void rdoInstaller_CheckedChanged(object sender, EventArgs e)
		{
			// Bail out if we're not fully initialized
			if (Builder == null || Builder.Action == null) return;

			// Every branch below assigns this, so the compiler's definite-assignment check holds
			// without a default.
			InstallerSourceType sourceType;

			// Determine our source type first
			if (rdoFullInstaller.Checked)
			{
				sourceType = InstallerSourceType.FullInstaller;
			}
			else if (rdoDownloadInstaller.Checked)
			{
				sourceType = InstallerSourceType.DownloadedInstaller;
			}
			else
			{
				// Web installer is the fall-through case. If no installer button is checked at
				// all, Web installer is still stored.
				sourceType = InstallerSourceType.WebInstaller;
			}

			// Set and mark as dirty if the source type has changed
			if (sourceType != Builder.Action.InstallerSourceType)
			{
				// Changing Checked in BindAction raises this handler. Because the action already
				// holds that value, the comparison stops the editor from marking the builder dirty
				// just by opening. Only a real user change reaches Invalidate.
				Builder.Action.InstallerSourceType = sourceType;
				Builder.Invalidate();
			}
		}

		/// <summary>
		/// Called when the checked status of the User Interface radio buttons is changed.
		/// </summary>
		private void rdoUI_CheckedChanged(object sender, EventArgs e)
		{
			// Bail out if we're not fully initialized
			if (Builder == null || Builder.Action == null) return;

			FrameworkInstallerUIMode mode;

			// Determine our mode first
			if (rdoFullUI.Checked)
			{
				mode = FrameworkInstallerUIMode.FullUI;
			}
			else if (rdoAutomaticUI.Checked)
			{
				mode = FrameworkInstallerUIMode.AutomaticUI;
			}
			else
			{
				// The integrated progress option is the fall-through case, so it maps to Quiet.
				// Any button that is neither full nor passive ends up here.
				mode = FrameworkInstallerUIMode.IntegratedUI;
			}

			// Set and mark as dirty if the mode has changed
			if (mode != Builder.Action.UIMode)
			{
				// The same guard as the installer handler applies here. Rebinding with the stored
				// mode leaves the builder clean, and only a different mode invalidates it.
				Builder.Action.UIMode = mode;
				Builder.Invalidate();
			}
		}

		/// <summary>
		/// Removes the bindings from the editor.
		/// </summary>
		protected override void UnbindAction()
		{
			// Call base first
			base.UnbindAction();

			//
			// This very simple function is symmetrical
			// with the BindAction() function above.
			//
			// All the function is supposed to do is 
			// eliminate the binding set up on the controls
			// in BindAction().
			//

			// Description
			RemoveDescriptionBinding(txtDescription);

			// Installer location
			RemoveBinding(txtInstallerLocation, "Enabled");
			// Both the Enabled and Text bindings were added to this box in BindAction. Both must
			// be removed here, or a later rebind would add a duplicate binding.
			RemoveBinding(txtInstallerLocation, "Text");

			// Message to prompt to restart
			RemoveBinding(pnlMessage, "Enabled");
			RemoveBinding(chkPromptToRestart, "Checked");
			RemoveBinding(txtRestartPrompt, "Text");

			// Restart needed
			RemoveBinding(txtRestartNeededSharedProperty, "Enabled");
			RemoveBinding(chkStoreRestartNeeded, "Checked");
			// The removal order mirrors BindAction. Each RemoveBinding call must name the same
			// control and property that was bound.
			RemoveBinding(txtRestartNeededSharedProperty, "Text");
		}

		#endregion

		/// <summary>
		/// Displays the help content.
		/// </summary>
		private void picHelp_Click(object sender, EventArgs e)
		{
			// ShowHelp uses the HelpTopic overridden above.
			ShowHelp();
		}
	}
}
