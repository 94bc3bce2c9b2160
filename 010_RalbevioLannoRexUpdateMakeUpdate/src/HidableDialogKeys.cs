/*
 * String keys naming dialogs the user can choose to hide. The value of each constant equals its
 * own name.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal static class HidableDialogKeys
	{
		public const string NewProjectHelp = "NewProjectHelp";
		public const string EditDirectorHelp = "EditDirectorHelp";
		public const string LimitedOrTrialOption = "LimitedOrTrialOption";
		public const string NewFromControllerHelp = "NewFromControllerHelp";
	}
}
