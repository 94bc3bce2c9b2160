/*
 * Reasons a popup closed: it lost focus, a key was pressed, or close was called explicitly.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal enum PopupCloseReason
	{
		LostFocus = 0,
		Keyboard = 1,
		CloseCalled = 2
	}
}
