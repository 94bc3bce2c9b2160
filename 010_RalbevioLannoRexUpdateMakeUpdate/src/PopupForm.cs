/*
 * Shows a borderless, top-most form with no taskbar entry next to a screen rectangle, and closes
 * it when the user clicks outside it, presses Escape or switches to another application, unless
 * Locked is set. ShowPopup places the form below the origin (or above it if there is no room), or
 * centred on it, and keeps it inside the screen work area. It then sets the default close reason,
 * passes its click callback to PopupManager and shows the form with the given owner. Each close
 * path records its reason before calling Close. ensureClosedHandled, reached from OnFormClosed or
 * Dispose, then raises PopupClosed once with that reason.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	class PopupForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Guards ensureClosedHandled so PopupClosed is raised only once, even when both
		/// OnFormClosed and Dispose run.
		/// </summary>
		private bool mHandledClosed;
		/// <summary>
		/// Reported in PopupClosed; ShowPopup resets it to CloseCalled, so a plain Close() from
		/// outside reports that reason.
		/// </summary>
		private PopupCloseReason mCloseReason;
		private bool mIsAboveOrigin;
		private bool mLocked;
		/// <summary>
		/// Used as a set: window handles registered here count as part of the popup, so clicks on
		/// them do not close it.
		/// </summary>
		private Dictionary<IntPtr, object> mPopupControlHandles;

		public PopupForm()
			: base()
		{
			MaximizeBox = ControlBox = false;
			MinimizeBox = false;
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			BackColor = System.Drawing.SystemColors.Window;
			ForeColor = System.Drawing.SystemColors.WindowText;

			ShowInTaskbar = false;
			StartPosition = System.Windows.Forms.FormStartPosition.Manual;

			mPopupControlHandles = new Dictionary<IntPtr, object>();
		}

		protected bool IsAboveOrigin
		{
			get { return mIsAboveOrigin; }
		}

		/// <summary>
		/// While true, Escape, outside clicks and application deactivation leave the popup open.
		/// </summary>
		protected bool Locked
		{
			get { return mLocked; }
			set
			{
				mLocked = value;
			}
		}

		public void RegisterPopupControlHandle(IntPtr handle)
		{
			// Dictionary.Add throws if the same handle is registered twice.
			mPopupControlHandles.Add(handle, null);
		}

		public void UnregisterPopupControlHandle(IntPtr handle)
		{
			// Removing a handle that was never registered does nothing.
			mPopupControlHandles.Remove(handle);
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams result = base.CreateParams;

				result.ExStyle |= 0x8; // WS_EX_TOPMOST

				return result;
			}
		}

		protected void SetCloseReason(PopupCloseReason reason)
		{
			mCloseReason = reason;
		}

		public void ShowPopup(Form owner, Rectangle originRegionScreenBounds) { ShowPopup(owner, originRegionScreenBounds, false); }

		public void ShowPopup(Form owner, Rectangle originRegionScreenBounds, bool center)
		{
			if (owner == null) throw new ArgumentNullException("owner");

			if (center)
			{
				positionAround(originRegionScreenBounds);
			}
			else
			{
				positionBelow(originRegionScreenBounds);
			}

			// Reset before showing so that a reason from an earlier showing is not reported again.
			mCloseReason = PopupCloseReason.CloseCalled;
			PopupManager.SetPopupControl(this, new PopupExternalClickCallback(handlePopupExternalClick));
			Show(owner);
			Activate();
		}

		/// <summary>
		/// Returns true only when the click closed the popup, with the reason LostFocus.
		/// </summary>
		private bool handlePopupExternalClick(Control activePopupControl, Point screenClickLocation, IntPtr targetWindowHandle)
		{
			if (!Locked && !mPopupControlHandles.ContainsKey(targetWindowHandle))
			{
				SetCloseReason(PopupCloseReason.LostFocus);
				Close();
				return true;
			}

			return false;
		}

		private void positionBelow(Rectangle excludedScreenArea)
		{
			// The first try puts the popup's top-left corner at the origin's bottom-left corner.
			Rectangle popupRect = new Rectangle(new Point(excludedScreenArea.X, excludedScreenArea.Bottom), Size);
			Rectangle screenWorkArea = Screen.GetWorkingArea(popupRect);

			// Flips above only if it overflows below and fits above, e.g. origin Y=500, height 20,
			// popup height 300, work bottom 768: 520+300 > 768 and 500-300=200 ≥ 0, so Y becomes
			// 200.
			if (popupRect.Bottom > screenWorkArea.Bottom &&
				excludedScreenArea.Y - popupRect.Height >= screenWorkArea.Y)
			{
				mIsAboveOrigin = true;
				popupRect.Y = excludedScreenArea.Y - popupRect.Height;
			}
			else
			{
				mIsAboveOrigin = false;
			}

			// Ensure fully visible horizontally
			popupRect.X -= Math.Max(0, popupRect.Right - screenWorkArea.Right);
			// Shifting left first and then right keeps the left edge visible when the popup is
			// wider than the work area. Example: X=900, width 150, work right 1024 gives X=874.
			popupRect.X += Math.Max(0, screenWorkArea.X - popupRect.X);

			StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			Location = popupRect.Location;
		}

		private void positionAround(Rectangle centerScreenArea)
		{
			// Centres on the area, e.g. area (0,0,400,300) with a 200x100 popup gives (100,100).
			Rectangle popupRect = new Rectangle
			(
				centerScreenArea.X + (centerScreenArea.Width - this.Width) / 2,
				centerScreenArea.Y + (centerScreenArea.Height - this.Height) / 2,
				this.Width,
				this.Height
			);

			Rectangle screenWorkArea = Screen.GetWorkingArea(popupRect);

			// Ensure fully visible
			if (popupRect.X < screenWorkArea.X)
			{
				popupRect.X = screenWorkArea.X;
			}
			else if (popupRect.Right > screenWorkArea.Right)
			{
				popupRect.X = screenWorkArea.Right - popupRect.Width;
			}
			if (popupRect.Y < screenWorkArea.Y)
			{
				popupRect.Y = screenWorkArea.Y;
			}
			else if (popupRect.Bottom > screenWorkArea.Bottom)
			{
				popupRect.Y = screenWorkArea.Bottom - popupRect.Height;
			}

			// A centred popup is never treated as above its origin.
			mIsAboveOrigin = false;

			StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			Location = popupRect.Location;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			ensureClosedHandled();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ensureClosedHandled();
			}

			base.Dispose(disposing);
		}

		private void ensureClosedHandled()
		{
			if (!mHandledClosed)
			{
				mHandledClosed = true;
				PopupManager.RemovePopupControl(this);
				OnPopupClosed(new PopupClosedEventArgs(mCloseReason));
			}
		}

		protected override void WndProc(ref Message m)
		{
			bool callBase = true;

			switch (m.Msg)
			{
				case 0x1C:					//WM_ACTIVATEAPP
					// A zero WParam means another application is being activated; the base handler
					// is skipped once the popup closes.
					if (m.WParam == IntPtr.Zero)
					{
						if (!Locked)
						{
							SetCloseReason(PopupCloseReason.LostFocus);
							Close();
							callBase = false;
						}
					}
					break;
			}

			if (callBase) base.WndProc(ref m);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Returning true marks Escape as handled so it does not reach the owner.
			if (keyData == Keys.Escape && !Locked)
			{
				SetCloseReason(PopupCloseReason.Keyboard);
				Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		protected virtual void OnPopupClosed(PopupClosedEventArgs e)
		{
			// Handlers are stored in the component's Events list under the PopupClosedEvent key,
			// not in a delegate field.
			EventHandler<PopupClosedEventArgs> del = (EventHandler<PopupClosedEventArgs>)Events[PopupClosedEvent];
			if (del != null) del(this, e);
		}

		static readonly object PopupClosedEvent = new object();

		public event EventHandler<PopupClosedEventArgs> PopupClosed
		{
			add { Events.AddHandler(PopupClosedEvent, value); }
			remove { Events.RemoveHandler(PopupClosedEvent, value); }
		}
	}
}
