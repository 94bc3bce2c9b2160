namespace Ralbevio.LannoRex.Update.Engine.UI
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Ralbevio.LannoRex.Update.Engine.UI.Properties;

	/// <summary>
	/// Focusable show/hide details toggle that paints a more/less bitmap followed by its text.
	/// Clicking, Space or Return flips Expanded.
	/// </summary>
	[DefaultEvent( "ExpandedChanged" )]
	internal class DetailsControl : Control
	{
		#region Constructor

		public DetailsControl()
		{
			this.InitializeComponent();

			// Selectable lets it take focus, which the focus rectangle and keys need. Without
			// standard double-click, every quick click raises Click and toggles.
			this.SetStyle( ControlStyles.Selectable | ControlStyles.OptimizedDoubleBuffer, true );

			// Disable control from listening for double click events.
			this.SetStyle( ControlStyles.StandardDoubleClick, false );

			// Initialize member variables.
			this.mScaledBounds = new SizeF( 1, 1 );
			// Starts collapsed, so the show-details text applies.
			this.Text = Ralbevio.LannoRex.Update.Engine.UI.Properties.Resources.Form_ShowDetails;
		}
		#endregion

		/// <summary>
		/// Scales the images to match the scale of the control when it is used on a scaled form.
		/// </summary>
		protected override void ScaleControl( SizeF factor, BoundsSpecified specified )
		{
			// Factors accumulate: scaling by 1.25 and then 1.2 leaves mScaledBounds at 1.5. The
			// images are rebuilt before updateImage picks from them, and since the new bitmaps are
			// new references, updateImage always repaints.
			base.ScaleControl( factor, specified );

			// Update the scale of the bounds to match the scale of the form at load-time.
			this.mScaledBounds.Width *= factor.Width;
			this.mScaledBounds.Height *= factor.Height;

			// Recreate the images based on the new scale.
			recreateImages();

			// Update the image contained in this control based on the new scale.
			updateImage();
		}

		/// <summary>
		/// Until this has run at least once every bitmap field is null. In that state updateImage
		/// yields null and OnPaint draws neither the image nor the text.
		/// </summary>
		private void recreateImages()
		{
			// NOTE: Can't just scale the bitmaps within this method, because keeping the
			//       reference to the passed in parameters will cause a memory leak!
			// Scale bitmap images to the scale of the form.

			ImageUtility.CreateMoreLessBitmaps( 
				out mMoreNormal, out mLessNormal, out mMoreHover, out mLessHover, out mMorePressed, out mLessPressed,
				mScaledBounds );		
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( this.mMoreNormal != null )
					this.mMoreNormal.Dispose();
				if ( this.mMoreHover != null )
					this.mMoreHover.Dispose();
				if ( this.mMorePressed != null )
					this.mMorePressed.Dispose();
				if ( this.mLessNormal != null )
					this.mLessNormal.Dispose();
				if ( this.mLessHover != null )
					this.mLessHover.Dispose();
				if ( this.mLessPressed != null )
					this.mLessPressed.Dispose();
				if ( this.components != null )
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether the control is in an expanded state.
		/// </summary>
		/// <remarks>
		/// Specifies whether the expandable section of the dialog box is expanded or collapsed. When you set this property, the text in the footer area changes to correspond to the state of the expandable section of the dialog box, and the dialog box is resized to either show or hide the expandable portion of the dialog box.
		/// </remarks>
		[DefaultValue( false )]
		public bool Expanded
		{
			get
			{
				return mExpanded;
			}
			set
			{
				// Returning here also means ExpandedChanged is raised only when the value actually
				// changes.
				if ( value == this.mExpanded )
				{
					// Don't need to call invalidate since changing between states doesn't alter the image that's painted.
					return;
				}

				this.mExpanded = value;
				if ( this.mExpanded )
				{
					this.Text = Ralbevio.LannoRex.Update.Engine.UI.Properties.Resources.Form_HideDetails;
				}
				else
				{
					this.Text = Ralbevio.LannoRex.Update.Engine.UI.Properties.Resources.Form_ShowDetails;
				}

				this.updateImage();

				this.OnExpandedChanged( EventArgs.Empty );
			}
		}
		#endregion

		#region Protected Event Overrides

		protected override void OnGotFocus( EventArgs e )
		{
			base.OnGotFocus( e );

			// When the form gains focus, we add that little dotted rectangle to the
			// text string, so that we need to repaint.
			this.Invalidate();
		}

		protected override void OnLostFocus( EventArgs e )
		{
			base.OnLostFocus( e );

			// When the form loses focus, we need to remove that little dotted rectangle to the
			// text string, so that we need to repaint.
			this.Invalidate();
		}

		protected override void OnSystemColorsChanged( EventArgs e )
		{
			base.OnSystemColorsChanged( e );

            this.recreateImages();
		}

		protected override void OnClick( EventArgs e )
		{
			base.OnClick( e );

			// Goes through the setter so the text, the image and ExpandedChanged all follow.
			this.Expanded = !this.Expanded;
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint( e );

			// If we don't have a current image, then there's no reason to do additional painting.
			if ( this.mCurrentImage != null )
			{
				// Always draw the button image at (0,0), which is fine since this 
				// control is always the same size as the image.
				e.Graphics.DrawImageUnscaled( mCurrentImage, Point.Empty );

				// What does all of this math below do?  It determines the appropriate spacing to
				// the right of the image for the text not to overlap the image or go into the
				// vertical padding of this control.  The design intent for this control is to
				// have the visual appearance to match the appearance of the "show details" label
				// on all known versions of the Windows operating system
				int verticalMargin = (int) Math.Round( 4 * this.mScaledBounds.Height );
				int horizontalMargin = 2;

				// Determine the bounds to the draw the text string.
				Rectangle rect = new Rectangle( mCurrentImage.Width + horizontalMargin, verticalMargin, 
					this.ClientSize.Width - mCurrentImage.Width - horizontalMargin, this.ClientSize.Height - verticalMargin );
				TextRenderer.DrawText( e.Graphics, this.Text, this.Font, rect, this.ForeColor, this.BackColor, TextFormatFlags.SingleLine );

				// If this control has focus, do as the windows does and paint a dotted border around
				// the text.
				if ( this.Focused )
				{
					// The focus rectangle is sized to the measured text, not the whole text box,
					// so it hugs the string.
					Size measuredText = TextRenderer.MeasureText( e.Graphics, this.Text, this.Font, rect.Size, TextFormatFlags.SingleLine );
					ControlPaint.DrawFocusRectangle( e.Graphics, new Rectangle( rect.Location, measuredText ) );
				}
			}
		}

		protected override void OnMouseEnter( EventArgs e )
		{
			base.OnMouseEnter( e );

			mIsMouseOver = true;
			updateImage();
		}

		protected override void OnMouseLeave( EventArgs e )
		{
			base.OnMouseLeave( e );

			mIsMouseOver = false;
			updateImage();
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );

			// While a button is held, moves can arrive with the pointer outside the control, so
			// hover is recomputed here. Dragging off then shows the unpressed image.
			bool isOver = new Rectangle( Point.Empty, this.ClientSize ).Contains( new Point( e.X, e.Y ) );
			if ( isOver != mIsMouseOver )
			{
				mIsMouseOver = isOver;
				updateImage();
			}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );

			// Always track the "down" state of the mouse buttons, so we can top performing
			// the down / pressed UI behavior for this control even if the mouse is dragged 
			// off of this control before the button is released.
			if ( e.Button == MouseButtons.Left || e.Button == MouseButtons.Right )
			{
				// Taking focus on press makes Space and Return reach this control and draws the
				// focus rectangle.
				Focus();
				// The buttons are OR-ed together, so holding both keeps the pressed look until
				// both are released.
				mMouseButtonsDown |= e.Button;
			}

			updateImage();
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );
			
			// Always track the "down" state of the mouse buttons, so we can top performing
			// the down / pressed UI behavior for this control even if the mouse is dragged 
			// off of this control before the button is released.
			if ( e.Button == MouseButtons.Left || e.Button == MouseButtons.Right )
			{
				// Clears only the released button, leaving any other held button pressed.
				mMouseButtonsDown &= ~e.Button;
			}

			updateImage();
		}
		
		protected override void OnKeyDown( KeyEventArgs e )
		{
			base.OnKeyDown( e );

			if ( e.KeyCode == Keys.Space )
			{
				this.mSpaceKeyDown = true;
				updateImage();
			}
			else if ( e.KeyCode == Keys.Return )
			{
				this.mReturnKeyDown = true;
				updateImage();
			}
		}

		protected override void OnKeyUp( KeyEventArgs e )
		{
			base.OnKeyUp( e );

			if ( e.KeyCode == Keys.Space )
			{
				this.mSpaceKeyDown = false;
				// As on a button, the click fires on key up, not down. The image is refreshed
				// through OnClick and the Expanded setter.
				this.OnClick( EventArgs.Empty );
			}
			else if ( e.KeyCode == Keys.Return )
			{
				this.mReturnKeyDown = false;
				this.OnClick( EventArgs.Empty );
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Called to update of images.  This method is called after user interaction:  hover, click, down etc. In reality, this method
		/// will have to check if the effective state of the control is up, hover, or down, and apply the expanded graphic if this
		/// control is expanded.
		/// </summary>
		private void updateImage()
		{
			Bitmap newImage;

			// Determine the up/down/hover expanded/collapsed state of this control at this particular time...
            if ( this.mExpanded )
			{
				if ( this.mIsMouseOver )
				{
                    // The pressed look needs the pointer over the control or a held key. A mouse
                    // button held elsewhere shows the normal image.
                    if ( this.mMouseButtonsDown != MouseButtons.None || this.mSpaceKeyDown || this.mReturnKeyDown )
						newImage = this.mLessPressed;
					else
						newImage = this.mLessHover;
				}
				else if ( this.mSpaceKeyDown || this.mReturnKeyDown )
				{
					newImage = this.mLessPressed;
				}
				else
				{
					newImage = this.mLessNormal;
				}
			}
			else
			{
				if ( this.mIsMouseOver )
				{
                    if ( this.mMouseButtonsDown != MouseButtons.None || this.mSpaceKeyDown || this.mReturnKeyDown )
						newImage = this.mMorePressed;
					else
						newImage = this.mMoreHover;
				}
				else if ( this.mSpaceKeyDown || this.mReturnKeyDown )
				{
					newImage = this.mMorePressed;
				}
				else
				{
					newImage = this.mMoreNormal;
				}
			}

			// Only invalidate if the image has, in fact, changed, so that we don't set off
			// any other screen painting whenever we don't need to.
			if ( newImage != mCurrentImage )
			{
				this.mCurrentImage = newImage;
				this.Invalidate();
			}
		} 
		#endregion

		#region Events
		// This override event allows application developers to customize the behavior of the "More/Less" button
		// when it is clicked or hit with the tab key.
		// It was done this way to allow for the button to paint itself auto-magically.
		private static readonly object ExpandedChangedEvent = new object();

		protected virtual void OnExpandedChanged( EventArgs e )
		{
			// Handlers live in the component's Events list, keyed by the static object, not in a
			// delegate field.
			EventHandler invokeHandler = ( EventHandler ) this.Events[ ExpandedChangedEvent ];
			if ( invokeHandler != null )
			{
				invokeHandler( this, e );
			}
		}

		/// <summary>
		/// This override event allows application developers to customize the behavior of the "More/Less" button
		/// when it is clicked or hit with the tab key. (Override method doesn't work at design-time)
		/// </summary>
		public event EventHandler ExpandedChanged
		{
			add
			{
				this.Events.AddHandler( ExpandedChangedEvent, value );
			}
			remove
			{
				this.Events.RemoveHandler( ExpandedChangedEvent, value );
			}
		} 
		#endregion
		
		#region Private Member Variables

		private bool mExpanded = false;
		private bool mIsMouseOver = false;
		private MouseButtons mMouseButtonsDown = MouseButtons.None;
		private bool mSpaceKeyDown = false;
		private bool mReturnKeyDown = false;

		// Bitmaps to contain the "more" and "less" states for the control, for all hover and focus states.
		private Bitmap mMoreNormal;
		private Bitmap mMoreHover;
		private Bitmap mMorePressed;
		private Bitmap mLessNormal;
		private Bitmap mLessHover;
		private Bitmap mLessPressed;
		private Bitmap mCurrentImage = null;

		// Bounds of the control, scaled in both height and width, to account for kind of screen dpi.
		private SizeF mScaledBounds;

		private System.ComponentModel.IContainer components;
		#endregion

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// DetailsControl
			// 
			this.Name = "DetailsControl";
			this.Size = new System.Drawing.Size(105, 22);
			this.ResumeLayout(false);

		}
	}
}
