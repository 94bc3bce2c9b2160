using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    /// <summary>
    /// Implements a specialized text-box which displays grey text when empty
    /// to prompt the user.
    /// </summary>
    internal class GhostValueTextBox : Keyoti.RapidSpell.AYTTextBox
    {
        /// <summary>
        /// Keys into the control's event list, shared across instances.
        /// </summary>
        private static object EventGhostTextChanged = new object();
        private static object EventGhostTextColorChanged = new object();
        private static object EventGhostFontChanged = new object();
        
        private string mGhostText;
        private bool mUsingGhostText;
        private Color mGhostTextColor;
        private Font mGhostFont;
        private string mTempText;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the <see cref="GhostValueTextBox"/> class.
        /// </summary>
        public GhostValueTextBox()
        {
            InitializeComponent();
            mGhostTextColor = System.Drawing.SystemColors.GrayText;
            mUsingGhostText = true;
        }

        /// <summary>
        /// Gets or sets the font of the ghost text.
        /// </summary>
        [Category("Appearance")]
        public Font GhostFont
        {
            // With no ghost font set, the normal font is used, and it is not serialized.
            get { return mGhostFont ?? Font; }
            set 
            {
                // Comparison is against the effective font, so assigning the normal Font while
                // none is set raises no change event.
                if (value == this.GhostFont)
                    return;
                mGhostFont = value;
                if (mUsingGhostText && !Focused)
                    Refresh();
                OnGhostFontChanged(EventArgs.Empty);
            }
        }
 
        /// <summary>
        /// Gets or sets the ghost text to show when the user has entered
        /// no text.
        /// </summary>
        [Category("Appearance")]
        public string GhostText
        {
            get { return mGhostText; }
            set 
            {
                if (value != mGhostText)
                {
                    mGhostText = value;
                    if (mUsingGhostText && !Focused)
                    {
                        try
                        {
                            // Text is reported as its previous value during the write, and
                            // OnTextChanged stays silent, so swapping ghost strings looks like no
                            // change.
                            this.mTempText = base.Text;
                            base.Text = value;
                        }
                        finally
                        {
                            this.mTempText = null;
                        }
                        Refresh();
                    }
                    OnGhostTextChanged(EventArgs.Empty);
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the text colour of ghost text.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "GrayText")]
        public Color GhostTextColor
        {
            get { return mGhostTextColor; }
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
        /// Override: If empty, returns either an empty string or the ghost text
        /// if it is shown.
        /// </summary>
        public override string Text
        {
            get
            {
                // While mTempText is set, a base text write is in progress and callers see that
                // value instead of the ghost text.
                if (mTempText != null)
                    return mTempText;
                // Ghost text lives in the underlying text, so while it shows Text reports an empty
                // string.
                if (mUsingGhostText)
                    return String.Empty;
                return base.Text;
            }
            set 
            {
                // Setting empty text while unfocused switches to ghost mode; mTempText suppresses
                // TextChanged for the empty write, and the final ghost write raises it as usual.
                if (string.IsNullOrEmpty(value) && !Focused)
                {
                    mUsingGhostText = true;
                    try
                    {
                        this.mTempText = mGhostText;
                        base.Text = value;
                    }
                    finally
                    {
                        this.mTempText = null;
                    }
                    base.Text = mGhostText;
                }
                else if (mUsingGhostText)
                {
                    // Leaving ghost mode raises TextChanged explicitly so listeners see the real
                    // value replace the reported empty text.
                    mUsingGhostText = false;
                    base.Text = value;
                    OnTextChanged(EventArgs.Empty);
                }
                else
                    base.Text = value;
            }
        }

        /// <summary>
        /// Override: Returns zero if still using ghost text.
        /// </summary>
        public override int TextLength
        {
            get
            {
                if (mTempText != null)
                    return mTempText.Length;
                if (mUsingGhostText)
                    return 0;
                return base.TextLength;
            }
        }

        /// <summary>
        /// Returns <see cref="GhostTextColor"/> if control is not focused and still using ghost text.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                // Ghost colour applies only while unfocused; during focus ghost mode is always
                // off.
                if (mUsingGhostText && !Focused)
                    return GhostTextColor;
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Returns whether the <see cref="GhostFont"/> should be serialized.
        /// </summary>
	    private bool ShouldSerializeGhostFont()
        {
            return this.mGhostFont != null;
        }

        /// <summary>
        /// Resets <see cref="GhostFont"/> to its original state.
        /// </summary>
        private void ResetGhostFont()
        {
            this.mGhostFont = null;
        }

        /// <summary>
        /// Raises the <see cref="Control.GotFocus"/> event.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            // On focus the ghost string is cleared so the user starts typing in an empty box.
            if (mUsingGhostText)
            {
                mUsingGhostText = false;
                base.Text = String.Empty;
            }
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Raises the <see cref="TextBox.TextChanged"/> event.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            // TextChanged is suppressed while mTempText is set, so internal ghost-text swaps are
            // not reported.
            if (this.mTempText == null)
                base.OnTextChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="Control.EnabledChanged"/> event.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            // Disabled or unfocused empty boxes show the ghost text; an enabled focused box with
            // ghost text is cleared for input.
            if (!mUsingGhostText && String.IsNullOrEmpty(Text))
            {
                if (!Enabled || !Focused)
                {
                    mUsingGhostText = true;
                    base.Text = mGhostText;
                }
            }
            else if (mUsingGhostText && String.IsNullOrEmpty(Text) && Enabled && Focused)
            {
                mUsingGhostText = false;
                base.Text = String.Empty;
            }
            base.OnEnabledChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="Control.LostFocus"/> event.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            // Empty text on leaving focus brings the ghost text back.
            if (!mUsingGhostText && String.IsNullOrEmpty(Text))
            {
                mUsingGhostText = true;
                base.Text = mGhostText;
            }
            base.OnLostFocus(e);
        }
       
        /// <summary>
        /// Raises the <see cref="GhostTextChanged"/> event.
        /// </summary>
        protected virtual void OnGhostTextChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler) this.Events[EventGhostTextChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raises the <see cref="GhostTextColorChanged"/> event.
        /// </summary>
        protected virtual void OnGhostTextColorChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler) this.Events[EventGhostTextColorChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raises the <see cref="GhostFontChanged"/> event.
        /// </summary>
        protected virtual void OnGhostFontChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler) this.Events[EventGhostFontChanged];
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Occurs when the value of the <see cref="GhostText"/> property changes.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler GhostTextChanged
        {
            add { Events.AddHandler(EventGhostTextChanged, value); }
            remove { Events.RemoveHandler(EventGhostTextChanged, value); }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="GhostTextColor"/> property changes.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler GhostTextColorChanged
        {
            add { Events.AddHandler(EventGhostTextColorChanged, value); }
            remove { Events.RemoveHandler(EventGhostTextColorChanged, value); }
        }

        /// <summary>
        /// Occurs when the value of the <see cref="GhostFont"/> property changes.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler GhostFontChanged
        {
            add { Events.AddHandler(EventGhostFontChanged, value); }
            remove { Events.RemoveHandler(EventGhostFontChanged, value); }
        }

        /// <summary>
        /// Called by Windows Forms to dispose of the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
