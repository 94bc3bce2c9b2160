using System;
using System.Drawing;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal partial class GhostValueTextBox
	{
		private static readonly object EventGhostTextChanged = new object();
		private static readonly object EventGhostTextColorChanged = new object();
		private static readonly object EventGhostFontChanged = new object();

		/// <summary>
		/// Gets or sets the display characteristics used when displaying ghost text.
		/// </summary>
		/// <value>The characterics used to display the ghost text.</value>
		/// <returns>The characteristics that are used to display the ghost text. The default is the value of the <see cref="P:System.Windows.Forms.Control.Font"/> property.</returns>
		/// <PermissionSet>
		/// <IPermission class="System.Security.Permissions.EnvironmentPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/></PermissionSet>
		[Category("Appearance")]
		public Font GhostFont
		{
			get
			{
                if (mGhostFont == null)
                    return Font;

                return mGhostFont;
			}
			set
			{
				if (value == GhostFont)
					return;

                mGhostFont = value;
                if (mUsingGhostText && !Focused)
                    Refresh();
                
                OnGhostFontChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the text that is displayed when the control has no input and focus.
		/// </summary>
		/// <value>The text to display.</value>
		/// <returns>The text that is displayed as a hint of what to enter  when the control has no input and focus. The default is an empty string ("").</returns>
		/// <PermissionSet>
		/// <IPermission class="System.Security.Permissions.EnvironmentPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/></PermissionSet>
		[Category("Appearance")]
		public string GhostText
		{
			get
			{
				return mGhostText;
			}
			set
			{
				if (value != mGhostText)
				{
					mGhostText = value;

                    if (mUsingGhostText && !Focused)
                    {
                        setBaseText(value, true);
                        Refresh();
                    }

					OnGhostTextChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the ghost text.
		/// </summary>
		/// <value>The color used for the ghost text.</value>
		/// <returns>The color used for the ghost text. The default is <see cref="F:System.Drawing.Color.GrayText"/>.</returns>
		/// <PermissionSet>
		///   <IPermission class="System.Security.Permissions.EnvironmentPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Unrestricted="true"/></PermissionSet>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "GrayText")]
		public Color GhostTextColor
		{
			get
			{
				return mGhostTextColor;
			}
			set
			{
				if (value != mGhostTextColor)
				{
					mGhostTextColor = value;

                    if (mUsingGhostText && !Focused)
                        Refresh();

					OnGhostTextColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the current text in the text box.
		/// </summary>
		/// <returns>The text displayed in the control.</returns>
		public override string Text
		{
			get
			{
                if (mUsingGhostText)
                    return string.Empty;
                else
                    return base.Text;
			}
			set
			{
                if (string.IsNullOrEmpty(value))
                {
                    if (!Focused)
                    {
                        mUsingGhostText = true;
                        setBaseText(mGhostText, true);
                        return;
                    }
                }

                setBaseText(value, false);
                mUsingGhostText = false;
			}
		}

        /// <summary>
        /// Gets or sets the foreground color of the control.
        /// </summary>
        /// <returns>The foreground <see cref="T:System.Drawing.Color"/> of the control. The default is the value of the 
        /// <see cref="P:System.Windows.Forms.Control.DefaultForeColor"/> property.</returns>
        public override Color ForeColor
        {
            get
            {
                if (mUsingGhostText && !Focused)
                    return GhostTextColor;
                else
                    return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

		private bool ShouldSerializeGhostFont()
		{
            return mGhostFont != null;
		}

		private void ResetGhostFont()
		{
            mGhostFont = null;
		}

		/// <summary>
		/// OnGotFocus event.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			if (mUsingGhostText)
			{
				mUsingGhostText = false;
				setBaseText(String.Empty, true);
			}

			base.OnGotFocus(e);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
            if (!mUsingGhostText && string.IsNullOrEmpty(Text))
            {
                if (!Enabled || !Focused)
                {
                    mUsingGhostText = true;
                    setBaseText(mGhostText, true);
                }
            }

            if (mUsingGhostText && string.IsNullOrEmpty(Text))
            {
                if (Enabled && Focused)
                {
                    mUsingGhostText = false;
                    setBaseText(String.Empty, true);
                }
            }

			base.OnEnabledChanged(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
            if (!mUsingGhostText && string.IsNullOrEmpty(Text))
            {
                mUsingGhostText = true;
                setBaseText(mGhostText, true);
            }

			base.OnLostFocus(e);
		}

		private void setBaseText(string value, bool blockChangedEvent)
		{
			try
			{
				mBlockTextChangedEvent = blockChangedEvent;
				base.Text = value;
			}
			finally
			{
				mBlockTextChangedEvent = false;
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			if (mBlockTextChangedEvent)
				return;

			base.OnTextChanged(e);
		}

		protected virtual void OnGhostTextChanged(EventArgs e)
		{
			EventHandler eh = (EventHandler)Events[EventGhostTextChanged];
			if (eh != null)
				eh(this, e);
		}

		protected virtual void OnGhostTextColorChanged(EventArgs e)
		{
			EventHandler eh = (EventHandler)Events[EventGhostTextColorChanged];
			if (eh != null)
				eh(this, e);
		}

		protected virtual void OnGhostFontChanged(EventArgs e)
		{
			EventHandler eh = (EventHandler)Events[EventGhostFontChanged];
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Raised after the value of the <see cref="P:GhostTextBox.GhostText"/> 
		/// property has been changed.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler GhostTextChanged
		{
			add { Events.AddHandler(EventGhostTextChanged, value); }
			remove { Events.RemoveHandler(EventGhostTextChanged, value); }
		}

		/// <summary>
		/// Raised after the value of the <see cref="P:GhostTextBox.GhostTextColor"/> 
		/// property has been changed.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler GhostTextColorChanged
		{
			add { Events.AddHandler(EventGhostTextColorChanged, value); }
			remove { Events.RemoveHandler(EventGhostTextColorChanged, value); }
		}

		/// <summary>
		/// Raised after the value of the <see cref="P:GhostTextBox.GhostFont"/> 
		/// property has been changed.
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler GhostFontChanged
		{
			add { Events.AddHandler(EventGhostFontChanged, value); }
			remove { Events.RemoveHandler(EventGhostFontChanged, value); }
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.TextBox"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		/// <PermissionSet>
		/// <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="UnmanagedCode"/></PermissionSet>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}

			base.Dispose(disposing); 
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		private IContainer components = null;
	}
}
