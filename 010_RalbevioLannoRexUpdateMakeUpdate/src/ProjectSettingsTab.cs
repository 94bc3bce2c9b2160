/*
 * Tabs of the project settings view, numbered 0 to 7. The enum and each member carry PreserveName
 * from the engine namespace.
 */
using Ralbevio.LannoRex.Update.Engine;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	[PreserveName]
	internal enum ProjectSettingsTab
	{
		[PreserveName]
		LocalPublish = 0,
		[PreserveName]
		UpdateWindow = 1,
		[PreserveName]
		Publishing = 2,
		[PreserveName]
		Security = 3,
		[PreserveName]
		Localization = 4,
		[PreserveName]
		CustomActions = 5,
		[PreserveName]
		Build = 6,
		[PreserveName]
		General = 7
	}
}
