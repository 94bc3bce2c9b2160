using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Provides tab like visuals for the background of a panel.
	/// </summary>
	internal class TabLookPanel : ThemeBorderPanel
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TabLookPanel"/> class.
		/// </summary>
		public TabLookPanel()
			: base()
		{
		}

		/// <summary>
		/// Raises the <see cref="Control.Paint"/> event.
		/// </summary>
		/// <param name="e">A <see cref="PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// Call paint helper.
			paint(e.Graphics, VisualStyleInformation.IsEnabledByUser);

			// Runs after the background so that Paint handlers draw over it.
			base.OnPaint(e);
		}

		/// <summary>
		/// Helper that provides a core paint implementation without requiring an OnPaint round trip.
		/// </summary>
		/// <param name="g">The graphics on which we will paint.</param>
		/// <param name="useVisualStyles">True if we want to paint using visual styles.  Otherwise, false.</param>
		private void paint(Graphics g, bool useVisualStyles)
		{
			if (useVisualStyles)
			{
				VisualStyleElement element = VisualStyleElement.Tab.Body.Normal;
				VisualStyleRenderer renderer = null;

				// Try to draw the element.
				try
				{
					// Check if the element is defined.
					if (VisualStyleRenderer.IsElementDefined(element))
					{
						// Create the element and get the sizing.
						renderer = new VisualStyleRenderer(element);
					}
				}
				catch (InvalidOperationException)
				{
				}

				// If the renderer object is actually created, then we can draw the element.
				if (renderer != null)
				{
					renderer.DrawBackground(g, ClientRectangle);
				}
				else
				{
					// Falls back to the plain border when the theme has no tab body element or the
					// renderer cannot be created.
					paint(g, false);
				}
			}
			else
			{
				// Uses Width and Height, not ClientRectangle, so the raised border covers the
				// whole control.
				ControlPaint.DrawBorder3D(g,
					new Rectangle(0, 0, Width, Height), Border3DStyle.Raised);
			}
		}
	}
}
