/*
 * Shows an image in a PictureBox laid over the edit area of a text box, rich text box or combo
 * box, and reserves room for it by setting the native edit control's margin. The constructor
 * subscribes to the control's handle, layout and colour events, and each handler re-runs
 * positioning, margin or colour updates. attach finds the native edit window once the control has
 * a handle. Until then mEditHandle is zero, which hides the image and turns margin changes into
 * no-ops. The picture box is parented to the control's parent, not the control, so edit-area
 * coordinates are translated into the parent's client space. Dispose unhooks the events and
 * releases the picture box and tooltip.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <devdoc>
	///		<para>
	///			Internal component to display an image inside the edit area of a text box or combo box.
	///		</para>
	///	</devdoc>
	internal class TextBoxImageHelper : IDisposable
	{
		private Control mControl = null;
		/// <summary>
		/// Native window that receives EM_SETMARGINS. It is zero while the control has no handle or
		/// is not a supported type, which hides the picture box and skips every margin update.
		/// </summary>
		private IntPtr mEditHandle = IntPtr.Zero;
		private PictureBox mPictureBox = null;
		/// <summary>
		/// False puts the image on the far side of the text (the right in left-to-right layout),
		/// true on the near side.
		/// </summary>
		private bool mUseNearMargin = false;
		private System.Drawing.Image mOriginalImage = null;
		private ToolTip mToolTip = null;

		#region Constructors

		public TextBoxImageHelper(Control control)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}

			TextBoxBase textBox = control as TextBoxBase;
			ComboBox comboBox = control as ComboBox;
			// Any TextBoxBase passes this check, but attach only finds an edit window for TextBox,
			// RichTextBox and ComboBox, so other text box kinds never show the image.
			if (textBox == null && comboBox == null)
			{
				throw new ArgumentException(Resources.ArgumentException_RequiresEditControl);
			}

			mControl = control;

			#region Events

			mControl.HandleCreated += new EventHandler(mControl_HandleCreated);
			mControl.HandleDestroyed += new EventHandler(mControl_HandleDestroyed);

			mControl.RightToLeftChanged += new EventHandler(mControl_RightToLeftChanged);
			mControl.ParentChanged += new EventHandler(mControl_ParentChanged);
			mControl.Move += new EventHandler(mControl_Move);
			mControl.Resize += new EventHandler(mControl_Resize);
			mControl.BackColorChanged += new EventHandler(mControl_BackColorChanged);
			mControl.SystemColorsChanged += new EventHandler(mControl_SystemColorsChanged);
			mControl.FontChanged += new EventHandler(mControl_FontChanged);
			mControl.VisibleChanged += new EventHandler(mControl_VisibleChanged);
			mControl.EnabledChanged += new EventHandler(mControl_EnabledChanged);
			// BorderStyleChanged and ReadOnlyChanged exist only on TextBoxBase, so combo boxes are
			// not subscribed to them; Dispose repeats the same check when unsubscribing.
			if (textBox != null)
			{
				textBox.BorderStyleChanged += new EventHandler(mControl_BorderStyleChanged);
				textBox.ReadOnlyChanged += new EventHandler(mControl_ReadOnlyChanged);
			}

			#endregion

			#region PictureBox

			// Instantiate PictureBox
			mPictureBox = new PictureBox();
			mPictureBox.Enabled = mControl.Enabled;
			updatePictureBoxColor();
			mPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;

			// Trigger refresh
			positionPictureBox();

			// HandleCreated will not fire for a handle that already exists, so attach runs now;
			// otherwise the HandleCreated handler attaches later. The positionPictureBox call just
			// above runs with no edit handle, so it only hides the box and sets its width.
			if (mControl.IsHandleCreated)
			{
				attach();
			}
			
			#endregion
		}

		#endregion

		#region Public Methods

		public void Dispose()
		{
			if (mControl != null)
			{
				detach();

				TextBoxBase textBox = mControl as TextBoxBase;

				// Removing a freshly built delegate works because delegates over the same method
				// and target compare equal.
				mControl.HandleCreated -= new EventHandler(mControl_HandleCreated);
				mControl.HandleDestroyed -= new EventHandler(mControl_HandleDestroyed);

				mControl.RightToLeftChanged -= new EventHandler(mControl_RightToLeftChanged);
				mControl.ParentChanged -= new EventHandler(mControl_ParentChanged);
				mControl.Move -= new EventHandler(mControl_Move);
				mControl.Resize -= new EventHandler(mControl_Resize);
				mControl.BackColorChanged -= new EventHandler(mControl_BackColorChanged);
				mControl.SystemColorsChanged -= new EventHandler(mControl_SystemColorsChanged);
				mControl.FontChanged -= new EventHandler(mControl_FontChanged);
				mControl.VisibleChanged -= new EventHandler(mControl_VisibleChanged);
				mControl.EnabledChanged -= new EventHandler(mControl_EnabledChanged);
				if (textBox != null)
				{
					textBox.BorderStyleChanged -= new EventHandler(mControl_BorderStyleChanged);
					textBox.ReadOnlyChanged -= new EventHandler(mControl_ReadOnlyChanged);
				}

				mControl = null;
			}

			if (mToolTip != null)
			{
				mToolTip.SetToolTip(mPictureBox, null);
				mToolTip.Dispose();
				mToolTip = null;
			}

			if (mPictureBox != null)
			{
				mPictureBox.Image = null;
				mPictureBox.Dispose();
				mPictureBox = null;
			}

			mOriginalImage = null;
		}

		#endregion

		#region Public Properties

		public System.Drawing.Image Image
		{
			get { return mOriginalImage; }
			set
			{
				// Reference comparison, so assigning the same Image object again skips
				// repositioning and margin updates.
				if (value == mOriginalImage)
				{
					return;
				}

				mOriginalImage = value;
				mPictureBox.Image = value;

				positionPictureBox();
				setMargins();
			}
		}

		public bool UseNearMargin
		{
			get { return mUseNearMargin; }
			set
			{
				if (value == mUseNearMargin)
				{
					return;
				}

				mUseNearMargin = value;

				setMargins();
				positionPictureBox();
			}
		}

		public string ToolTip
		{
			get
			{
				if (mToolTip == null)
				{
					return string.Empty;
				}

				return mToolTip.GetToolTip(mPictureBox);
			}
			set
			{
				// Null is treated as empty, so clearing a tooltip that was never set does not
				// create a ToolTip component.
				if ((value ?? string.Empty) == this.ToolTip)
				{
					return;
				}

				if (mToolTip == null)
				{
					mToolTip = new ToolTip();
				}

				mToolTip.SetToolTip(mPictureBox, value);
			}
		}

		#endregion

		#region Private Properties

		private int ImageWidth
		{
			get
			{
				Image image = this.Image;
				if (image != null)
				{
					return image.Width;
				}
				else
				{
					return 0;
				}
			}
		}

		private bool IsRtl
		{
			get { return checkRtl(mControl); }
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Called from the constructor, attach, the property setters and most event handlers, so it
		/// must handle a missing edit handle and a missing parent.
		/// </summary>
		private void positionPictureBox()
		{
			// Set PictureBox visibility
			mPictureBox.Visible = mEditHandle != IntPtr.Zero && this.Image != null && mControl.Visible;

			// Set PictureBox parent and location
			mPictureBox.Parent = mControl.Parent;

			int imageWidth = this.ImageWidth;
			int top, left, editHeight;
			BoundsSpecified boundsSpecified;
			if (mEditHandle != IntPtr.Zero)
			{
				// Get client boundaries for edit control
				NativeMethods.RECT boundary = new NativeMethods.RECT();
				// For a text box the edit window is the control itself, so its client rectangle is
				// already in control coordinates. For a combo box, rcItem gives the edit item's
				// area within the combo.
				if (mControl is TextBox || mControl is RichTextBox)
				{
					NativeMethods.GetClientRect(new HandleRef(mControl, mEditHandle), ref boundary);
				}
				else if (mControl is ComboBox)
				{
					NativeMethods.COMBOBOXINFO comboInfo = new NativeMethods.COMBOBOXINFO();
					// cbSize must hold the structure size before GetComboBoxInfo fills it in.
					comboInfo.cbSize = Marshal.SizeOf(comboInfo);

					NativeMethods.GetComboBoxInfo(new HandleRef(mControl, mControl.Handle), ref comboInfo);
					boundary = comboInfo.rcItem;
				}

				// Compute PictureBox bounds
				editHeight = boundary.bottom - boundary.top;

				// Example in left-to-right layout with UseNearMargin false: an edit area from left
				// 0 to right 100 and a 16-pixel image give x = 84, so the image sits flush with
				// the right edge.
				Point loc;
				// In right-to-left layout the near side is visually on the right, so near-margin
				// mode places the image at the right edge and far-margin mode at the left edge.
				if (mUseNearMargin == IsRtl)
				{
					// Image on far side
					loc = new Point(boundary.right - this.ImageWidth, boundary.top);
				}
				else
				{
					// Image on near side
					loc = new Point(boundary.left, boundary.top);
				}

				// Translate to parent client co-ordinates
				loc = mControl.PointToScreen(loc);
				// Without a parent there is no shared coordinate space, so only the size is
				// applied and the location is left unchanged.
				if (mControl.Parent != null)
				{
					loc = mControl.Parent.PointToClient(loc);

					// Align with edit control
					left = loc.X;
					top = loc.Y;
					boundsSpecified = BoundsSpecified.All;
				}
				else
				{
					left = 0;
					top = 0;
					boundsSpecified = BoundsSpecified.Size;
				}
			}
			else
			{
				// Not visible
				editHeight = 0;
				// Only the width is applied, so the zero height is ignored and the box keeps its
				// previous height and location; it is already hidden because there is no edit
				// handle.
				boundsSpecified = BoundsSpecified.Width;
				left = 0;
				top = 0;
			}

			// Position PictureBox
			mPictureBox.SetBounds(left, top, imageWidth, editHeight, boundsSpecified);

			// Display in front of control if parented
			if (mPictureBox.Parent != null)
			{
				// The picture box is a sibling of the control, so it is moved to the top of the
				// parent's z-order to draw over the edit area.
				mPictureBox.BringToFront();
			}
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// A recreated handle means a new edit window, so the old handle is dropped before attach
		/// looks it up again and reapplies margins and position.
		/// </summary>
		private void mControl_HandleCreated(object sender, System.EventArgs e)
		{
			detach();
			attach();
		}

		private void mControl_HandleDestroyed(object sender, System.EventArgs e)
		{
			detach();
		}

		private void mControl_RightToLeftChanged(object sender, System.EventArgs e)
		{
			setMargins();
			positionPictureBox();
		}

		private void mControl_ParentChanged(object sender, System.EventArgs e)
		{
			positionPictureBox();
		}

		private void mControl_Move(object sender, System.EventArgs e)
		{
			positionPictureBox();
		}

		private void mControl_Resize(object sender, System.EventArgs e)
		{
			positionPictureBox();
		}

		private void mControl_BackColorChanged(object sender, System.EventArgs e)
		{
			updatePictureBoxColor();
		}

		private void mControl_ReadOnlyChanged(object sender, System.EventArgs e)
		{
			updatePictureBoxColor();
		}

		private void mControl_EnabledChanged(object sender, System.EventArgs e)
		{
			updatePictureBoxColor();
			mPictureBox.Enabled = mControl.Enabled;
		}

		private void mControl_SystemColorsChanged(object sender, System.EventArgs e)
		{
			updatePictureBoxColor();
			positionPictureBox();
			setMargins();
		}

		private void mControl_FontChanged(object sender, System.EventArgs e)
		{
			setMargins();
		}

		private void mControl_VisibleChanged(object sender, System.EventArgs e)
		{
			positionPictureBox();
			setMargins();
		}

		private void mControl_BorderStyleChanged(object sender, System.EventArgs e)
		{
			positionPictureBox();
		}

		#endregion

		#region Color Handling

		private void updatePictureBoxColor()
		{
			mPictureBox.BackColor = getControlBackColor();
		}

		/// <summary>
		/// A disabled control gets SystemColors.Control regardless of its BackColor, and an enabled
		/// one uses its own BackColor. The null branch covers calls made after Dispose has cleared
		/// mControl.
		/// </summary>
		private Color getControlBackColor()
		{
			Color color;

			if (mControl == null)
			{
				color = SystemColors.Control;
			}
			else if (mControl.Enabled)
			{
				color = mControl.BackColor;
			}
			else
			{
				color = SystemColors.Control;
			}

			return color;
		}

		#endregion

		#region Margin Handling

		/// <summary>
		/// Both margins are cleared first so that switching sides leaves no stale margin. The
		/// chosen side then gets the image width plus 2 pixels, e.g. an 18-pixel margin for a
		/// 16-pixel image.
		/// </summary>
		private void setMargins()
		{
			clearMargins();

			if (this.Image != null)
			{
				setMargin(mUseNearMargin, this.ImageWidth + 2);
			}
		}

		#endregion

		#region Handling Logic

		/// <summary>
		/// Finds the window that accepts EM_SETMARGINS: the control's own handle for TextBox and
		/// RichTextBox, or the combo box's edit child reported by GetComboBoxInfo. Other control
		/// types leave mEditHandle unchanged.
		/// </summary>
		private void attach()
		{
			IntPtr edit;
			if (mControl is TextBox || mControl is RichTextBox)
			{
				edit = mControl.Handle;
			}
			else if (mControl is ComboBox)
			{
				NativeMethods.COMBOBOXINFO comboInfo = new NativeMethods.COMBOBOXINFO();
				comboInfo.cbSize = Marshal.SizeOf(comboInfo);

				NativeMethods.GetComboBoxInfo(new HandleRef(mControl, mControl.Handle), ref comboInfo);
				edit = comboInfo.hwndEdit;
			}
			else
			{
				return;
			}

			mEditHandle = edit;

			setMargins();
			positionPictureBox();
		}

		/// <summary>
		/// Only forgets the handle; margins already sent to the old window are not undone.
		/// </summary>
		private void detach()
		{
			if (mEditHandle != IntPtr.Zero)
			{
				mEditHandle = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Inherit defers up the parent chain. For example, a text box set to Inherit on a form set
		/// to Yes yields true, and reaching a null parent yields false.
		/// </summary>
		private static bool checkRtl(Control control)
		{
			if (control == null)
			{
				return false;
			}

			if (control.RightToLeft == RightToLeft.Yes)
			{
				return true;
			}
			else if (control.RightToLeft == RightToLeft.No)
			{
				return false;
			}
			else
			{
				return checkRtl(control.Parent);
			}
		}

		private void clearMargins()
		{
			resetMargin(false);
			resetMargin(true);
		}

		/// <summary>
		/// The 0xFFFF value lands in the low word for the left margin and, after setMargin's shift,
		/// in the high word for the right.
		/// </summary>
		private void resetMargin(bool near)
		{
			// Set maximum margins to reset
			setMargin(near, 0x0000FFFF);
		}

		private void setMargin(bool near, int size)
		{
			if (mEditHandle == IntPtr.Zero)
			{
				return;
			}

			// In right-to-left layout the near side is the right, so the flag is flipped before
			// the Win32 left or right margin is chosen.
			if (this.IsRtl)
			{
				near = !near;
			}

			int marginIndex, margin;
			// EM_SETMARGINS reads the left margin from the low word of lParam and the right from
			// the high word. With size 18 the left case sends 18 and the right case sends 18 << 16
			// = 1179648.
			if (near)
			{
				// Left
				marginIndex = NativeMethods.EC_LEFTMARGIN;
				margin = (size & 0x0000FFFF);
			}
			else
			{
				// Right
				marginIndex = NativeMethods.EC_RIGHTMARGIN;
				margin = (size << 16);
			}

			NativeMethods.SendMessage(new HandleRef(mControl, mEditHandle), NativeMethods.EM_SETMARGINS, (IntPtr)marginIndex, (IntPtr)margin);
		}

		#endregion
	}
}
