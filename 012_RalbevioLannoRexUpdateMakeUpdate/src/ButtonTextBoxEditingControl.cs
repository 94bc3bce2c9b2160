using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Ralbevio.LannoRex.Update.MakeUpdate{
	/// <summary>
	/// An editing control based on the ExpansionTextBoxEditingControl, and extended
	/// to offer the host an inline button.
	/// </summary>
	internal class ButtonTextBoxEditingControl : ExpansionTextBoxEditingControl {

		// Component members
		private InnerButton mButton;
		private bool mButtonVisible = true;

		// Event keys
		private static readonly object ButtonVisibleChangedEvent = new object();
		private static readonly object ButtonEnabledChangedEvent = new object();
		private static readonly object ShowSystemButtonChangedEvent = new object();
		private static readonly object ButtonWidthChangedEvent = new object();
		private static readonly object ButtonTextChangedEvent = new object();
		private static readonly object ButtonNormalImageChangedEvent = new object();
		private static readonly object ButtonHoverImageChangedEvent = new object();
		private static readonly object ButtonDownImageChangedEvent = new object();
		private static readonly object ButtonDisabledImageChangedEvent = new object();
		private static readonly object ButtonClickEvent = new object();

		/// <summary>
		/// Initializes a new instance of the <see cref="ButtonTextBoxEditingControl"/> class.
		/// </summary>
		public ButtonTextBoxEditingControl() {

			// Initialize member controls
			this.mButton = new InnerButton();
			// The starting width of 16 matches the DefaultValue on ButtonWidth.
			this.mButton.Width = 16;
			this.mButton.UseVisualStyleBackColor = true;
			this.mButton.Cursor = Cursors.Default;
			this.mButton.Click += new EventHandler(mButton_Click);
			this.Controls.Add(this.mButton);

			// Position button
			this.positionButton();

		}

		/// <summary>
		/// Releases the unmanaged resources used by the control and optionally releases the managed resources.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				// The button is also in Controls, which disposes its children; disposing it here
				// first is harmless because disposing a control twice does nothing more.
				this.mButton.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Gets/sets whether the button is visible.
		/// </summary>
		[DefaultValue(true)]
		public bool ButtonVisible {
			get {
				return this.mButtonVisible;
			}
			set {
				if (this.mButtonVisible == value)
					return;
				this.mButtonVisible = value;
				// The separate field keeps the requested visibility, because the child's Visible
				// reads false while this control itself is hidden. The margin follows the requested
				// visibility.
				this.mButton.Visible = value;
				this.resetMargins();
				this.OnButtonVisibleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets/sets whether the button is enabled.
		/// </summary>
		[DefaultValue(true)]
		public bool ButtonEnabled {
			get {
				return this.mButton.Enabled;
			}
			set {
				if (this.mButton.Enabled == value)
					return;
				this.mButton.Enabled = value;
				this.OnButtonEnabledChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets/sets whether the button should show the typical system border
		/// appearance of a Button.
		/// </summary>
		[DefaultValue(true)]
		public bool ShowSystemButton {
			get {
				return this.mButton.ShowSystemButton;
			}
			set {
				if (this.mButton.ShowSystemButton == value)
					return;
				this.mButton.ShowSystemButton = value;
				this.mButton.Invalidate();
				this.OnShowSystemButtonChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets/sets the button width.
		/// </summary>
		[DefaultValue(16)]
		public int ButtonWidth {
			get {
				return this.mButton.Width;
			}
			set {
				if (this.mButton.Width == value)
					return;
				this.mButton.Width = value;
				this.positionButton();
				// Width changes move the button and the reserved margin together, so the text
				// stays clear of the button.
				this.resetMargins();
				this.OnButtonWidthChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets/sets the button text.
		/// </summary>
		public string ButtonText {
			get {
				return this.mButton.Text;
			}
			set {
				if (this.mButton.Text == value)
					return;
				this.mButton.Text = value;
				this.OnButtonTextChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(null)]
		public Image ButtonNormalImage {
			get {
				return this.mButton.NormalImage;
			}
			set {
				if (this.mButton.NormalImage == value)
					return;
				this.mButton.NormalImage = value;
				this.mButton.Invalidate();
				this.OnButtonNormalImageChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(null)]
		public Image ButtonHoverImage {
			get {
				return this.mButton.HoverImage;
			}
			set {
				if (this.mButton.HoverImage == value)
					return;
				this.mButton.HoverImage = value;
				this.mButton.Invalidate();
				this.OnButtonHoverImageChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(null)]
		public Image ButtonDownImage {
			get {
				return this.mButton.DownImage;
			}
			set {
				if (this.mButton.DownImage == value)
					return;
				this.mButton.DownImage = value;
				this.mButton.Invalidate();
				this.OnButtonDownImageChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(null)]
		public Image ButtonDisabledImage {
			get {
				return this.mButton.DisabledImage;
			}
			set {
				if (this.mButton.DisabledImage == value)
					return;
				this.mButton.DisabledImage = value;
				this.mButton.Invalidate();
				this.OnButtonDisabledImageChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Raises the <see cref="Control.ForeColorChanged"/> event.
		/// </summary>
		protected override void OnForeColorChanged(EventArgs e) {
			base.OnForeColorChanged(e);
			// Colours and font are copied to the button because it paints itself with its own
			// ForeColor, BackColor and Font.
			this.mButton.ForeColor = this.ForeColor;
		}

		/// <summary>
		/// Raises the <see cref="Control.BackColorChanged"/> event.
		/// </summary>
		protected override void OnBackColorChanged(EventArgs e) {
			base.OnBackColorChanged(e);
			this.mButton.BackColor = this.BackColor;
		}

		/// <summary>
		/// Raises the <see cref="Control.RightToLeftChanged"/> event.
		/// </summary>
		protected override void OnRightToLeftChanged(EventArgs e) {
			base.OnRightToLeftChanged(e);
			// Right-to-left changes and a new font can reset the native margins, so they are
			// reapplied.
			this.positionButton();
			this.resetMargins();
		}

		/// <summary>
		/// Raises the <see cref="Control.FontChanged"/> event.
		/// </summary>
		protected override void OnFontChanged(EventArgs e) {
			base.OnFontChanged(e);
			this.mButton.Font = this.Font;
			this.positionButton();
			this.resetMargins();
		}

		/// <summary>
		/// Raises the <see cref="TextBox.BorderStyleChanged"/> event.
		/// </summary>
		protected override void OnBorderStyleChanged(EventArgs e) {
			base.OnBorderStyleChanged(e);
			this.positionButton();
		}
		
		/// <summary>
		/// Raises the <see cref="Control.Resize"/> event to position the button.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			this.positionButton();
		}

		/// <summary>
		/// Raises the <see cref="Control.HandleCreated"/> event to reset margins.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			this.resetMargins();
		}

		/// <summary>
		/// Overridden to focus the button when the right arrow key is pressed.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {

			// Check for a right key press
			if (this.mButton.Visible && this.mButton.Enabled && this.SelectionStart == this.Text.Length && this.SelectionLength == 0 && keyData == Keys.Right) {
				this.mButton.Focus();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Handles the button Click event.
		/// </summary>
		private void mButton_Click(object sender, EventArgs e) {
			this.OnButtonClick(EventArgs.Empty);
		}

		/// <summary>
		/// Positions the button.
		/// </summary>
		private void positionButton() {
			Size size;
			// Without a border the client area equals the control size; with one, the client size
			// excludes the border so the button sits inside it rather than over it.
			if (this.BorderStyle == BorderStyle.None)
				size = this.Size;
			else
				size = this.ClientSize;
			// Only X, Y and Height are applied, so the button keeps the width set through
			// ButtonWidth while its height follows the text box. With a client width of 120 and a
			// 16 pixel button, X is 104.
			this.mButton.SetBounds(size.Width - this.mButton.Width, 0, 0, size.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Height);
		}

		/// <summary>
		/// Reserves room for the button in the right margin of the text.
		/// </summary>
		private void resetMargins() {

			// Check if the handle is created
			if (this.IsHandleCreated && Environment.OSVersion.Platform == PlatformID.Win32NT) {
				int rightMargin;
				if (this.mButtonVisible)
					rightMargin = this.mButton.Width;
				else
					rightMargin = 0;
				// EM_SETMARGINS with EC_RIGHTMARGIN
				NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeMethods.EM_SETMARGINS, (IntPtr)NativeMethods.EC_RIGHTMARGIN, (IntPtr)(rightMargin << 16));
			}

		}

		/// <summary>
		/// Fires the <see cref="ButtonVisibleChanged"/> event.
		/// </summary>
		protected virtual void OnButtonVisibleChanged(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ButtonVisibleChangedEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Fires the <see cref="ButtonEnabledChanged"/> event.
		/// </summary>
		protected virtual void OnButtonEnabledChanged(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ButtonEnabledChangedEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Fires the <see cref="ShowSystemButtonChanged"/> event.
		/// </summary>
		protected virtual void OnShowSystemButtonChanged(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ShowSystemButtonChangedEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Fires the <see cref="ButtonWidthChanged"/> event.
		/// </summary>
		protected virtual void OnButtonWidthChanged(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ButtonWidthChangedEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Fires the <see cref="ButtonTextChanged"/> event.
		/// </summary>
		protected virtual void OnButtonTextChanged(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ButtonTextChangedEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Fires the <see cref="ButtonNormalImageChanged"/> event.
		/// </summary>
		protected virtual void OnButtonNormalImageChanged(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ButtonNormalImageChangedEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Fires the <see cref="ButtonHoverImageChanged"/> event.
		/// </summary>
		protected virtual void OnButtonHoverImageChanged(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ButtonHoverImageChangedEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Fires the <see cref="ButtonDownImageChanged"/> event.
		/// </summary>
		protected virtual void OnButtonDownImageChanged(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ButtonDownImageChangedEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Fires the <see cref="ButtonDisabledImageChanged"/> event.
		/// </summary>
		protected virtual void OnButtonDisabledImageChanged(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ButtonDisabledImageChangedEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Fires the <see cref="ButtonClick"/> event.
		/// </summary>
		protected virtual void OnButtonClick(EventArgs e) {
			EventHandler eh = (EventHandler)this.Events[ButtonClickEvent];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Occurs when the <see cref="ButtonVisible"/> property has changed.
		/// </summary>
		public event EventHandler ButtonVisibleChanged {
			add {
				this.Events.AddHandler(ButtonVisibleChangedEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ButtonVisibleChangedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ButtonEnabled"/> property has changed.
		/// </summary>
		public event EventHandler ButtonEnabledChanged {
			add {
				this.Events.AddHandler(ButtonEnabledChangedEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ButtonEnabledChangedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ShowSystemButton"/> property has changed.
		/// </summary>
		public event EventHandler ShowSystemButtonChanged {
			add {
				this.Events.AddHandler(ShowSystemButtonChangedEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ShowSystemButtonChangedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ButtonText"/> property has changed.
		/// </summary>
		public event EventHandler ButtonTextChanged {
			add {
				this.Events.AddHandler(ButtonTextChangedEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ButtonTextChangedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ButtonWidth"/> property has changed.
		/// </summary>
		public event EventHandler ButtonWidthChanged {
			add {
				this.Events.AddHandler(ButtonWidthChangedEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ButtonWidthChangedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ButtonNormalImage"/> property has changed.
		/// </summary>
		public event EventHandler ButtonNormalImageChanged {
			add {
				this.Events.AddHandler(ButtonNormalImageChangedEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ButtonNormalImageChangedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ButtonHoverImage"/> property has changed.
		/// </summary>
		public event EventHandler ButtonHoverImageChanged {
			add {
				this.Events.AddHandler(ButtonHoverImageChangedEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ButtonHoverImageChangedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ButtonDownImage"/> property has changed.
		/// </summary>
		public event EventHandler ButtonDownImageChanged {
			add {
				this.Events.AddHandler(ButtonDownImageChangedEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ButtonDownImageChangedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the <see cref="ButtonDisabledImage"/> property has changed.
		/// </summary>
		public event EventHandler ButtonDisabledImageChanged {
			add {
				this.Events.AddHandler(ButtonDisabledImageChangedEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ButtonDisabledImageChangedEvent, value);
			}
		}

		/// <summary>
		/// Occurs when the button is clicked.
		/// </summary>
		public event EventHandler ButtonClick {
			add {
				this.Events.AddHandler(ButtonClickEvent, value);
			}
			remove {
				this.Events.RemoveHandler(ButtonClickEvent, value);
			}
		}

		/// <summary>
		/// An internal class only used to implement user-drawn button.
		/// </summary>
		private class InnerButton : Button {

			// Member variables
			public Image NormalImage;
			public Image HoverImage;
			public Image DownImage;
			public Image DisabledImage;
			public bool ShowSystemButton;
			private bool mIsMouseOver;
			private MouseButtons mMouseButtonsDown = MouseButtons.None;
			private bool mIsEnterDown;
			private bool mIsSpaceDown;

			// Repainting members
			private bool mLastIsMouseOver;
			private bool mLastIsMouseButtonDown;
			private bool mLastIsEnterOrSpaceDown;

			/// <summary>
			/// Initializes a new instance of the <see cref="InnerButton"/> class.
			/// </summary>
			public InnerButton() {
				this.ShowSystemButton = true;
			}

			/// <summary>
			/// Performs the actual accessing of mouse over.
			/// </summary>
			private bool IsMouseOver {
				get {
					// The cached flag alone can be stale when the mouse leaves without a move
					// event reaching the button, so the current cursor position is checked as
					// well.
					return this.mIsMouseOver && this.checkMouseOver(this.PointToClient(Cursor.Position));
				}
			}

			/// <summary>
			/// Overridden to focus the parent when the left arrow key is pressed.
			/// </summary>
			protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {

				// Check for a left key press
				if (keyData == Keys.Left) {
					// Left arrow returns focus to the text box, mirroring the right arrow check in
					// the outer ProcessCmdKey, so the two can be moved between without the mouse.
					this.Parent.Focus();
					return true;
				}

				return base.ProcessCmdKey(ref msg, keyData);
			}

			/// <summary>
			/// Overridden to clear is enter and is space down state after a click.
			/// </summary>
			protected override void OnClick(EventArgs e) {
				// Enter and Space are cleared before the click is raised so a handler that moves
				// focus or repaints sees the button as released.
				this.mIsEnterDown = this.mIsSpaceDown = false;
				base.OnClick(e);
			}

			/// <summary>
			/// Overridden to track the mouse state.
			/// </summary>
			protected override void OnMouseDown(MouseEventArgs e) {

				// Update mouse status
				if (e.Button == MouseButtons.Left && this.IsMouseOver) {
					this.Focus();
					this.mMouseButtonsDown |= e.Button;
				}

				base.OnMouseDown(e);

				// Clear the mouse down state if we didn't capture
				if (!this.Capture)
					this.mMouseButtonsDown = MouseButtons.None;
				
				// Repaint if necessary
				this.checkRepaint();
			}

			/// <summary>
			/// Overridden to track the mouse state.
			/// </summary>
			protected override void OnMouseUp(MouseEventArgs e) {
				base.OnMouseUp(e);

				// Update mouse status
				if (e.Button == MouseButtons.Left) {
					// Only the left button is recorded on mouse down, so only the left button
					// clears it here; other buttons leave the pressed state alone.
					this.mMouseButtonsDown &= ~e.Button;
					// Hover is recomputed from the release point because while captured the
					// pointer may have left the button without a leave event.
					this.mIsMouseOver = this.checkMouseOver(new Point(e.X, e.Y));
				
					// Repaint if necessary
					this.checkRepaint();
				}
			}

			/// <summary>
			/// Overridden to track the mouse state.
			/// </summary>
			protected override void OnMouseLeave(EventArgs e) {
				base.OnMouseLeave(e);

				// Update mouse status
				this.mIsMouseOver = false;
				
				// Repaint if necessary
				this.checkRepaint();
			}

			/// <summary>
			/// Overridden to track the mouse state.
			/// </summary>
			protected override void OnMouseMove(MouseEventArgs e) {
				base.OnMouseMove(e);

				// Update mouse status
				bool isMouseOver = this.checkMouseOver(new Point(e.X, e.Y));
				if (isMouseOver != this.mIsMouseOver) {
					this.mIsMouseOver = isMouseOver;
				
					// Repaint if necessary
					this.checkRepaint();
				}

			}

			/// <summary>
			/// Overridden to repaint because focus relates to paint.
			/// </summary>
			protected override void OnEnter(EventArgs e) {
				base.OnEnter(e);
				this.Invalidate();
			}

			/// <summary>
			/// Overridden to repaint because focus relates to paint.
			/// </summary>
			protected override void OnLeave(EventArgs e) {
				base.OnLeave(e);
				this.Invalidate();
			}

			/// <summary>
			/// Overridden to track the keyboard state.
			/// </summary>
			protected override void OnKeyDown(KeyEventArgs e) {

				// Check if enter or space is down...and remember it
				if (e.KeyCode == Keys.Enter) this.mIsEnterDown = true;
				else if (e.KeyCode == Keys.Space) this.mIsSpaceDown = true;

				base.OnKeyDown(e);
				
				// Check if we lost focus in the OnKeyDown (the shortcut key may have changed it)
				if (!this.Focused)
					this.mIsEnterDown = this.mIsSpaceDown = false;

				// Repaint if necessary
				this.checkRepaint();
			}

			/// <summary>
			/// Overridden to track the keyboard state.
			/// </summary>
			protected override void OnKeyUp(KeyEventArgs e) {
				base.OnKeyUp(e);

				// Check if enter or space was released
				if (e.KeyCode == Keys.Enter) {

					// Check if it was down
					bool wasDown = this.mIsEnterDown;
					// The flag is cleared before the click is raised so the button repaints as
					// released even if a handler throws. A key up without a recorded key down,
					// such as when focus arrives while the key is held, raises no click.
					this.mIsEnterDown = false;
					
					// Repaint if necessary
					this.checkRepaint();

					// Raise the event if appropriate
					if (wasDown)
						this.OnClick(EventArgs.Empty);

				} else if (e.KeyCode == Keys.Space) {

					// Check if it was down
					bool wasDown = this.mIsSpaceDown;
					this.mIsSpaceDown = false;
					
					// Repaint if necessary
					this.checkRepaint();

					// Raise the event if appropriate
					if (wasDown)
						this.OnClick(EventArgs.Empty);

				}

			}

			/// <summary>
			/// Overridden to draw the custom button.
			/// </summary>
			protected override void OnPaint(PaintEventArgs e) {

				// Fill the background
				using (Brush brush = new SolidBrush(this.BackColor))
					e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, this.Size));

				// Check current states
				bool isMouseOver = this.IsMouseOver;
				bool isMouseButtonDown = this.mMouseButtonsDown != MouseButtons.None;
				bool isEnterOrSpaceDown = this.mIsEnterDown || this.mIsSpaceDown;

				// Determine the current image to show
				Image image;
				if (this.Enabled) {
					if (isMouseOver) {
						if (isMouseButtonDown || isEnterOrSpaceDown)
							image = this.DownImage;
						else
							image = this.HoverImage;
					}
					else if (isEnterOrSpaceDown)
						image = this.DownImage;
					else
						image = this.NormalImage;
				} else
					image = this.DisabledImage;

				// Any state with no image of its own falls back to the normal image; if that is
				// null too, only the border and text are drawn.
				image = image ?? this.NormalImage;

				// Draw system button border
				if (this.ShowSystemButton)
					this.drawSystemButton(e.Graphics, e.ClipRectangle, isMouseOver, isMouseButtonDown, isEnterOrSpaceDown, VisualStyleInformation.IsEnabledByUser);

				// Draw image
				if (image != null)
					e.Graphics.DrawImage(image, new Rectangle(Point.Empty, this.Size));

				// Draw text
				if (!string.IsNullOrEmpty(this.Text))
					using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap)) {
						format.Alignment = StringAlignment.Center;
						format.LineAlignment = StringAlignment.Center;
						using (Brush foreBrush = new SolidBrush(this.ForeColor))
							e.Graphics.DrawString(this.Text, this.Font, foreBrush, new Rectangle(Point.Empty, this.Size), format);
					}

				// Draw focus rectangle
				if (this.Enabled && this.Focused) {
					Rectangle rect = this.ClientRectangle;
					// The focus rectangle is inset by 3 pixels so it stays inside the border.
					rect.Inflate(-3, -3);
					ControlPaint.DrawFocusRectangle(e.Graphics, rect);
				}

				// Store repaint state
				this.mLastIsMouseOver = isMouseOver;
				this.mLastIsMouseButtonDown = isMouseButtonDown;
				this.mLastIsEnterOrSpaceDown = isEnterOrSpaceDown;

			}

			/// <summary>
			/// Draws the system button border, with visual styles when requested and available.
			/// </summary>
			private void drawSystemButton(Graphics g, Rectangle clipRectangle, bool isMouseOver, bool isMouseButtonDown, bool isKeyDown, bool useVisualStyles) {

				// Check if the user wants to use visual styles
				if (useVisualStyles) {

					// Determine the visual style element
					VisualStyleElement elemRef;
					if (this.Enabled) {
						if (isMouseOver) {
							// The visual style states follow the same rules as the image choice,
							// plus the Default look when the button is focused and idle.
							if (isMouseButtonDown || isKeyDown)
								elemRef = VisualStyleElement.Button.PushButton.Pressed;
							else
								elemRef = VisualStyleElement.Button.PushButton.Hot;
						} else {
							if (isKeyDown)
								elemRef = VisualStyleElement.Button.PushButton.Pressed;
							else if (this.Focused)
								elemRef = VisualStyleElement.Button.PushButton.Default;
							else
								elemRef = VisualStyleElement.Button.PushButton.Normal;
						}
					} else
						elemRef = VisualStyleElement.Button.PushButton.Disabled;

					// Draw the border
					VisualStyleRenderer renderer = null;
					// The renderer can throw InvalidOperationException when visual styles are
					// switched off between the check and its creation; that case and an undefined
					// element both fall through to the classic drawing below.
					try {
						if (VisualStyleRenderer.IsElementDefined(elemRef))
							renderer = new VisualStyleRenderer(elemRef);
					} catch (InvalidOperationException) {
					}
					if (renderer != null) {
						renderer.DrawBackground(g, new Rectangle(Point.Empty, this.Size), clipRectangle);
						return;
					}
						
					// If we are here, fall back to system version
					this.drawSystemButton(g, clipRectangle, isMouseOver, isMouseButtonDown, isKeyDown, false);
					return;

				}

				// Draw border using ControlPaint
				ButtonState buttonState;
				if (this.Enabled) {
					if (isMouseOver) {
						if (isMouseButtonDown || isKeyDown)
							buttonState = ButtonState.Pushed;
						else
							buttonState = ButtonState.Normal;
					} else {
						if (isKeyDown)
							buttonState = ButtonState.Pushed;
						else
							buttonState = ButtonState.Normal;
					}
				} else
					buttonState = ButtonState.Inactive;
				ControlPaint.DrawButton(g, new Rectangle(Point.Empty, this.Size), buttonState);

			}

			/// <summary>
			/// Checks if the mouse is over the button.
			/// </summary>
			private bool checkMouseOver(Point point) {

				return this.ClientRectangle.Contains(point);

			}

			/// <summary>
			/// Invalidates the button when its painted state is out of date.
			/// </summary>
			private void checkRepaint() {
				if (this.IsMouseOver != this.mLastIsMouseOver || (this.mMouseButtonsDown != MouseButtons.None) != this.mLastIsMouseButtonDown || ((this.mIsEnterDown || this.mIsSpaceDown) != this.mLastIsEnterOrSpaceDown))
					this.Invalidate();
			}

		}

	}

}
