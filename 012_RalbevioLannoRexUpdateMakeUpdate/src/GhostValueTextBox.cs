/*
 * Holds the state behind the ghost-text properties and focus handlers of this partial TextBox. A
 * new box starts in ghost mode with GrayText as the ghost color.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	internal partial class GhostValueTextBox : TextBox
	{
		/// <summary>
		/// Initializes a new instance of the GhostValueTextBox class.
		/// </summary>
		public GhostValueTextBox()
			: base()
		{
			InitializeComponent();

			mGhostTextColor = SystemColors.GrayText;

            mUsingGhostText = true;
		}

        private string mGhostText;
        /// <summary>
        /// While true, the Text getter returns empty, whatever the base text holds.
        /// </summary>
        private bool mUsingGhostText;
        private Color mGhostTextColor;
        private Font mGhostFont;
        private bool mBlockTextChangedEvent;
	}
}
