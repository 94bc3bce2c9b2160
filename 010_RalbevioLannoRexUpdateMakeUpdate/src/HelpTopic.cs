/*
 * Help topics the user interface can open, one for each wizard page, editor, tab, form or feature.
 * Values run without gaps from 0 to 23.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal enum HelpTopic
	{
		/// <summary>
		/// These values are plain integers, so inserting a member in the middle shifts every later
		/// value.
		/// </summary>
		NewProjectWizard = 0,
		WizardSettingsActionList = 1,
		WizardSettingsWindowsInstaller = 2,
		WizardSettingsCustomUpdater = 3,
		WizardSynchronize = 4,
		WizardFinishSynchronization = 5,
		UpdateDashboard = 6,
		TargetListEditor = 7,
		SummaryTextEditor = 8,
		ProjectProperties = 9,
		ActionListTab = 10,
		WindowsInstallerTab = 11,
		CustomUpdaterTab = 12,
		PastUpdatesTab = 13,
		CustomActionsForm = 14,
		LicenseForm = 15,
		OptionsForm = 16,
		CredentialsForm = 17,
		Menus = 18,
		UacLauncher = 19,
		CustomUpdateUI = 20,
		ConditionTester = 21,
		BuildWizard = 22,
		EditBuildScript = 23
	}
}
