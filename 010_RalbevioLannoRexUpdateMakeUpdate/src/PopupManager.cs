using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Watches the mouse clicks of the application; a click outside a registered popup control goes
	/// to the popup's callback, and is swallowed when the callback returns true.
	/// </summary>
	internal static class PopupManager
	{
		private static readonly Dictionary<Control, PopupExternalClickCallback> mPopups = new Dictionary<Control, PopupExternalClickCallback>();
		private static readonly ClickFilter mFilter = new ClickFilter();

		public static void SetPopupControl(Control popupControl, PopupExternalClickCallback callback)
		{
			if (mPopups.Count == 0)
				Application.AddMessageFilter(mFilter);
			mPopups[popupControl] = callback;
		}

		public static void RemovePopupControl(Control popupControl)
		{
			if (mPopups.Remove(popupControl) && mPopups.Count == 0)
				Application.RemoveMessageFilter(mFilter);
		}

		private class ClickFilter : IMessageFilter
		{
			public bool PreFilterMessage(ref Message m)
			{
				switch (m.Msg)
				{
					case 0x0201: case 0x0204: case 0x0207: // WM_L/R/MBUTTONDOWN
					case 0x00A1: case 0x00A4: case 0x00A7: // WM_NCL/R/MBUTTONDOWN
						break;
					default:
						return false;
				}
				Control target = Control.FromHandle(m.HWnd);
				foreach (KeyValuePair<Control, PopupExternalClickCallback> popup in new List<KeyValuePair<Control, PopupExternalClickCallback>>(mPopups))
				{
					if (target != null && (target == popup.Key || popup.Key.Contains(target)))
						continue;
					if (popup.Value(popup.Key, Control.MousePosition, m.HWnd))
						return true;
				}
				return false;
			}
		}
	}
}
