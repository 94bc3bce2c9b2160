using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	/// <summary>
	/// A panel with aesthetic styling.
	/// </summary>
	/// <remarks>
	/// <see cref="StartPanePanel"/> is a transparent panel with a rounded title header.
	/// This will work best if the parent of the panel has a solid background colour.
	/// For example, use it on top of a form (i.e. a blank panel).
	/// </remarks>
	internal class StartPanePanel : Panel
	{
		// The size of the rounded top left corner
		const int CornerSize = 10;

		/// <summary>
		/// This padding is for the title text
		/// </summary>
		const int TitlePadding = 4;

		private Color mBackColor;
		private Color mBorderColor;
		private Color mTitleColor;
		private Image mTitleImage;
		private bool mAllowImageClick;
		private ContextMenuStrip mImageContextMenuStrip;

		private int mTitleHeight;
		private Font mTitleFont;
		private MouseButtons mImageMouseButtonsDown;
        private System.ComponentModel.IContainer components;

		/// <summary>
		/// Construct a styled panel.
		/// </summary>
		/// <remarks>
		/// Do not use a <see cref="BorderStyle"/> with this control, as this control
		/// has a border built into it.
		/// </remarks>
		public StartPanePanel()
			: base()
		{
            InitializeComponent();
			resetTitleFont();

			mBackColor = SystemColors.Control;
			mBorderColor = SystemColors.ActiveBorder;
			mTitleColor = Color.White;
		}

		/// <summary>
		/// Gets or sets the text associated with this control.
		/// </summary>
		/// <value></value>
		/// <returns>The text associated with this control.</returns>
		[
			Browsable( true ),
			DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ),
			EditorBrowsable( EditorBrowsableState.Always )
		]
		public override String Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the color of the title.
		/// </summary>
		/// <remarks>
		/// The default is White.
		/// </remarks>
		[
			DefaultValue( typeof( System.Drawing.Color ), "White" )
		]
		public Color TitleColor
		{
			get
			{
				return mTitleColor;
			}
			set
			{
				mTitleColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Gets or sets the border colour.
		/// </summary>
		/// <remarks>
		/// Use <see cref="BackColor"/> to set the background colour.
		/// </remarks>
		[
			DefaultValue( typeof( System.Drawing.Color ), "ActiveBorder" )
		]
		public Color BorderColor
		{
			get
			{
				return mBorderColor;
			}
			set
			{
				mBorderColor = value;
				Invalidate();
			}
		}

		///<remarks>
		/// The BackColor only refers to the draw colour.
		/// That is, the colour of the client part of the panel.
		/// </remarks>
		[
			DefaultValue( typeof( System.Drawing.Color ), "Control" )
		]
		public override Color BackColor
		{
			get
			{
				return mBackColor;
			}
			set
			{
				mBackColor = value;
				Invalidate();
			}
		}

		public bool AllowImageClick
		{
			get
			{
				return mAllowImageClick;
			}
			set
			{
				mAllowImageClick = value;
			}
		}
		public ContextMenuStrip ImageContextMenuStrip
		{
			get
			{
				return mImageContextMenuStrip;
			}
			set
			{
				mImageContextMenuStrip = value;
			}
		}

		/// <summary>
		/// Gets or sets the image displayed in the corner.
		/// </summary>
		/// <value>An image or null, if no image is displayed.</value>
		public Image TitleImage
		{
			get
			{
				return mTitleImage;
			}
			set
			{
				mTitleImage = value;
				Invalidate();
			}
		}

		private Rectangle ImageRectangle
		{
			get
			{
				if ( mTitleImage != null )
					return new Rectangle( Width - mTitleImage.Width - 2, 1, mTitleImage.Width, mTitleImage.Height );
				else
					return Rectangle.Empty;
			}
		}

		/// <summary>
		/// The client area of the control.
		/// </summary>
		/// <value>A <see cref="Rectangle"/> that represents the area below the title, inside the border.</value>
		public override Rectangle DisplayRectangle
		{
			get
			{
				Size csize = ClientSize;
				return new Rectangle( 1, mTitleHeight + 1, csize.Width - 2, Math.Min(csize.Height - 2, Height - mTitleHeight - 2) );
			}
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );

			if ( mAllowImageClick )
			{
				if ( ImageRectangle.Contains( e.X, e.Y ) )
				{
					Cursor.Current = Cursors.Hand;
					ContextMenuStrip = mImageContextMenuStrip;
					return;
				}
			}
			Cursor.Current = Cursor;
			ContextMenuStrip = null;

		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );

			if ( mAllowImageClick )
			{
				if ( ImageRectangle.Contains( e.X, e.Y ) )
				{
					mImageMouseButtonsDown |= e.Button;
				}
			}
		}
		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );

			if ( mAllowImageClick )
			{
				if ( ImageRectangle.Contains( e.X, e.Y ) )
				{
					MouseButtons buttons = mImageMouseButtonsDown & e.Button;

					if ( ( buttons & MouseButtons.Left ) == MouseButtons.Left )
					{
						OnImageClick( EventArgs.Empty );
					}
				}
			}
			mImageMouseButtonsDown = ( mImageMouseButtonsDown & ~e.Button );
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.FontChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnFontChanged( EventArgs e )
		{
			base.OnFontChanged( e );
			resetTitleFont();
			resetTitleHeight();
			resetPadding();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.PaddingChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnPaddingChanged( EventArgs e )
		{
			base.OnPaddingChanged( e );
			resetPadding();
		}

		private void resetTitleHeight()
		{
			if ( mTitleFont != null )
			{
				using ( Graphics gfx = CreateGraphics() ) 
				{
					mTitleHeight = Math.Max( CornerSize, (int)Math.Ceiling( mTitleFont.GetHeight( gfx ) ) + TitlePadding );
				}
			}
			else
			{
				mTitleHeight = CornerSize;
			}
		}

		private void resetTitleFont()
		{
			Font oldTitleFont = mTitleFont;
			if ( this.Font != null )
			{
				mTitleFont = new Font( this.Font, FontStyle.Bold );
			}

			if ( oldTitleFont != null )
			{
				oldTitleFont.Dispose();
			}
		}

		private void resetPadding()
		{
			using ( Graphics gfx = CreateGraphics() )
			{
				Padding = new Padding( 1, mTitleHeight + 1, 1, 1 );
			}
		}

		protected override void OnCreateControl()
		{
			// turn on self drawing and optimised drawing
			SetStyle( ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint |
				ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor |
				ControlStyles.UserPaint, true );
			base.OnCreateControl();

			// turn off background drawing, there is none because of the styles used
			base.BackColor = Color.Transparent;
			resetTitleHeight();
		}


		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint (e);


			// Fill with the parent's background colour
			if ( this.Parent != null )
			{
				using ( Brush brush = new SolidBrush( this.Parent.BackColor ) )
				{
					e.Graphics.FillRectangle( brush, 0, 0, Width, Height );
				}
			}

			// to compute the points, it is easiest to draw from left to right and top to bottom

			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;

			// left border
			int bx = 0;	// coord of left border vert line
			int lb = CornerSize;		// left ... of top line and bottom of left vert line
			// right border
			int rx = Width - 1;	// coord of right border vert line
			// top border
			int tby = 0;		// coord of top border
			int tly = CornerSize;
			// bottom border
			int ty = Height - 1;
			// title height
			int theight = mTitleHeight;
			// arc diameter
			int d = 20;

			bool bDrawImage = mTitleImage != null;
			if ( bDrawImage && Width - CornerSize <= mTitleImage.Width )
				bDrawImage = false;

			// this goes clockwise from the top-left corner of the header area
			using ( GraphicsPath path = new GraphicsPath() )
			{
				path.AddLine( lb, tby, rx, tby );	// top
				path.AddLine( rx, tby, rx, theight );	// right
				path.AddLine( rx, theight, bx, theight );	// bottom

				if( theight > tly ) 
					path.AddLine( bx, theight, bx, tly );	// left

				path.AddArc( bx, tby, d, d, 180, 90 );	// top left corner

				// background
				using ( Brush brush = new SolidBrush( this.BackColor ) )
				{
					e.Graphics.FillRectangle( brush, 0, theight, this.Width, this.Height - theight );
				}

				// title background
				using ( System.Drawing.Drawing2D.LinearGradientBrush lgbrush = new System.Drawing.Drawing2D.LinearGradientBrush( new Rectangle( 0, 0, Width, theight ), Color.FromArgb( 11, 45, 88 ), Color.FromArgb( 8, 57, 96 ), System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal ) )
				{
					e.Graphics.FillPath( lgbrush, path );
				}

				System.Drawing.Drawing2D.GraphicsState restoreClip = e.Graphics.Save();
				using ( Region r = new Region( path ) )
				using ( GraphicsPath path2 = new GraphicsPath() )
				{
					path2.AddEllipse( Width * 66 / 100 - Width, theight / 3, Width * 2, theight * 2 );
					r.Exclude( path2 );
					e.Graphics.Clip = r;
					using ( System.Drawing.Drawing2D.LinearGradientBrush lgbrush = new System.Drawing.Drawing2D.LinearGradientBrush( new Rectangle( 0, 0, Width, theight ), Color.FromArgb( 30, 255, 255, 255 ), Color.FromArgb( 75, 255, 255, 255 ), System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal ) )
					{
						e.Graphics.FillPath( lgbrush, path );
					}
				}
				e.Graphics.Restore( restoreClip );
			}

			if ( mTitleFont != null )
			{
				using ( Brush brush = new SolidBrush( TitleColor ) )
				using ( StringFormat sf = new StringFormat( StringFormatFlags.NoWrap ) )
				{
					sf.Trimming = StringTrimming.EllipsisCharacter;
					sf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
					int titleImageWidth;
					if ( bDrawImage )
						titleImageWidth = mTitleImage.Width;
					else
						titleImageWidth = 0;

					e.Graphics.DrawString( Text, mTitleFont, brush, new RectangleF( CornerSize, TitlePadding / 2, Width - CornerSize - titleImageWidth, theight - TitlePadding ), sf );
				}
			}

			if ( bDrawImage )
			{
				e.Graphics.DrawImage( mTitleImage, ImageRectangle );
			}
			// line around it
			using ( GraphicsPath path = new GraphicsPath() )
			{
				path.AddLine( lb, tby, rx, tby );	// top
				path.AddLine( rx, tby, rx, ty );	// right
				path.AddLine( rx, ty, bx, ty );	// bottom
				path.AddLine( bx, ty, bx, tly );	// left
				path.AddArc( bx, tby, d, d, 180, 90 );	// top left corner

				using ( Pen pen = new Pen( BorderColor ) )
				{
					e.Graphics.DrawPath( pen, path );   // border outline
					e.Graphics.DrawLine( pen, bx, theight, rx, theight );
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:ImageClick">ImageClick</see> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected virtual void OnImageClick( EventArgs e )
		{
			EventHandler handler = (EventHandler)( Events[ ImageClickEvent ] );
			if ( handler != null )
				handler( this, e );
		}

		/// <summary>
		/// An event that occurs when the image is left clicked.
		/// </summary>
		/// <value>An <see cref="EventHandler"/> taking an <see cref="EventArgs"/>.</value>
		public event EventHandler ImageClick
		{
			add 
			{
				Events.AddHandler( ImageClickEvent, value );
			}
			remove 
			{
				Events.RemoveHandler( ImageClickEvent, value );
			}
		}

		private static object ImageClickEvent = new object();

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
	}
}
