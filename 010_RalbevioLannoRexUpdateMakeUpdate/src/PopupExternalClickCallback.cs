/*
 * Callback that receives the popup, the screen click point and the handle of the clicked window,
 * and returns a bool.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	internal delegate bool PopupExternalClickCallback(Control popupControl, Point screenClickLocation, IntPtr targetWindowHandle);
}
