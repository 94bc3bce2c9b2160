/*
 * Shows one RSS item as a title, a description and a publication date, with an optional red marker
 * for new items, and opens the item's link when any part of it is clicked. The constructor hides
 * empty labels and then calls OnResize, which caps every label at the control's width and sets the
 * height to fit. All four click handlers call handleClick, which passes the link to Process.Start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	partial class RssItemControl : UserControl
	{
		private string mLink;
		  /// <summary>
		  /// Constructs this control.
		  /// </summary>
		/// <param name="title">The title of the RSS item.</param>
		/// <param name="description">The description of the RSS item.</param>
		/// <param name="link">The link to the detailed RSS item.</param>
		public RssItemControl (string title, string description, string publicationDate, string link, bool isNew)
		{
			//
			//The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent ();
			lblNew.Text = Properties.Resources.RssNew;
			if (isNew) {
				lblNew.Visible = true;
				// lblNew sits at the same location as the title, so left padding equal to its
				// width pushes the title text past the marker instead of under it.
				lblTitle.Padding = new Padding (lblNew.Width, 0, 0, 0);
			}
			if (!String.IsNullOrEmpty (title)) {
				lblTitle.Text = title;
			} else {
				lblTitle.Visible = false;
			}
			if (!String.IsNullOrEmpty (description)) {
				lblDescription.Text = description;
			} else {
				lblDescription.Visible = false;
			}
			if (!String.IsNullOrEmpty (publicationDate)) {
				lblPublicationDate.Text = publicationDate;
			} else {
				lblPublicationDate.Visible = false;
			}
			// The label heights only reflect the text once it has been set, so the control's
			// height is recomputed here rather than left at the designer size.
			OnResize (EventArgs.Empty);
			mLink = link;
		}

		/// <summary>
		/// Performs layout checks.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			var size = new Size (Width, 0);
			lblTitle.MaximumSize = size;
			lblDescription.MaximumSize = size;
			lblPublicationDate.MaximumSize = size;
			// Only labels with text add their height. For example, with the designer padding of 4
			// top and 4 bottom and a 13-pixel title, and with no description or date, the height
			// is 8 + 13 = 21.
			var height = Padding.Vertical;
			if (!String.IsNullOrEmpty (lblTitle.Text)) {
				height += lblTitle.Height;
			}
			if (!String.IsNullOrEmpty (lblDescription.Text)) {
				height += lblDescription.Height;
			}
			if (!String.IsNullOrEmpty (lblPublicationDate.Text)) {
				height += lblPublicationDate.Height;
			}
			Height = height;
		}

		private void lblDescription_Click(object sender, EventArgs e)
		{
			handleClick ();
		}

		private void lblTitle_Click(object sender, EventArgs e)
		{
			handleClick ();
		}

		private void RssItemPane_Click(object sender, EventArgs e)
		{
			handleClick ();
		}

		private void lblPublicationDate_Click(object sender, EventArgs e)
		{
			handleClick ();
		}

		private void handleClick () {
			// Only these three exceptions are swallowed, so a link that cannot be opened this way
			// does nothing visible; any other exception still propagates to the caller of the
			// click event.
			try {
				System.Diagnostics.Process.Start (mLink);
			} catch (System.ComponentModel.Win32Exception) {
				// no application is associated with the specific file or URL
				// or ShellExecute failed (Microsoft Windows only).
				// Do nothing.
			} catch (ArgumentException) {
				// The FileName property is null or an empty string.
				// Do nothing.
			} catch (System.IO.FileNotFoundException) {
				// The specified file was not found.
				// Do nothing.
			}
		}

	}
}
