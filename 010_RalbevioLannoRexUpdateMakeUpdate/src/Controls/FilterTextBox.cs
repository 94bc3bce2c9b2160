/*
 * Extends GhostValueTextBox with a clear button docked at the right and an ApplyFilter event that
 * fires once typing has paused. Every text change restarts a one-second timer and enables the
 * button only while there is text. When the timer ticks it stops itself and raises ApplyFilter,
 * but only if the text differs from the text last filtered on. Clicking the button empties the
 * text, which starts the same delayed path.
 */
using System;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
    internal class FilterTextBox : GhostValueTextBox
    {
        /// <summary>
        /// Raised from the timer tick, not on each keystroke, and never for text equal to the last
        /// filtered text.
        /// </summary>
        public event EventHandler ApplyFilter;

        #region Fields

        private readonly Button btn = new System.Windows.Forms.Button();
        /// <summary>
        /// One-shot debounce timer: each tick disables it, and each text change starts it again.
        /// </summary>
        private Timer mTypingTimer;
        #endregion
        /// <summary>
        /// Updated only after ApplyFilter has been raised, so with no subscribers the next tick
        /// still compares against the older value.
        /// </summary>
        private string lastFilterText = string.Empty;

        #region Initialization

        public FilterTextBox()
        {
            // avoid flicker when redrawing around the image.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            ClearButton(); 
            mTypingTimer = new Timer();
            // One second of quiet after the last keystroke before filtering.
            mTypingTimer.Interval = 1000;
            mTypingTimer.Tick += MTypingTimer_Tick;
            TextChanged += FilterTextBox_TextChanged;
        }

        #endregion

        private void MTypingTimer_Tick(object sender, EventArgs e)
        {
            mTypingTimer.Enabled = false;
            if (ApplyFilter != null && Text != lastFilterText)
            {
                ApplyFilter(this, new EventArgs());
                lastFilterText = Text;
            }

        }
        private void FilterTextBox_TextChanged(object sender, EventArgs e)
        {
            // Disabling and then enabling restarts the full interval, so continuous typing keeps
            // postponing the tick.
            mTypingTimer.Enabled = false;
            mTypingTimer.Enabled = true;
            btn.Enabled = Text.Length > 0;
        }

        private void ClearButton()
        {
            btn.Size = new System.Drawing.Size(16, this.ClientSize.Height + 2);
            btn.Location = new System.Drawing.Point(this.ClientSize.Width - btn.Width + 1, -1);
            btn.Cursor = Cursors.Hand;
            btn.Image = Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties.Resources.DeleteHS;
            btn.Font = new System.Drawing.Font("Arial", 12, System.Drawing.FontStyle.Regular);
            // Docking at the right overrides the location computed above once layout runs.
            btn.Dock = System.Windows.Forms.DockStyle.Right;
            btn.UseVisualStyleBackColor = true;
            btn.Click += Btn_Click;            
            this.Controls.Add(btn);
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            // Setting Text raises TextChanged, so clearing disables the button and, after the
            // delay, applies an empty filter.
            Text = string.Empty;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }
    }
}
