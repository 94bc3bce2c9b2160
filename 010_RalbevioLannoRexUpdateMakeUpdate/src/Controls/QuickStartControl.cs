/*
 * Shows a quick start's name, an optional description and links to extract its C# or VB.NET
 * project, and raises Extracting with the matching file name when a link is clicked. The
 * constructor fills the labels, hides any that are empty and calls OnResize once so the height
 * fits the content. OnResize recomputes the height whenever the width changes. Handlers live in
 * the component's Events list under a shared static key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI.Controls
{
	[DefaultEvent("Extracting")]
	partial class QuickStartControl : UserControl
	{
		/// <summary>
		/// A single key object shared by all instances; each control's own Events list still keeps
		/// its handlers separate.
		/// </summary>
		private static object ExtractingEvent = new object();
		private string mCSFileName;
		private string mVBFileName;
		/// <summary>
		/// Base constructor.
		/// </summary>
		/// <param name="name">The name of the quick start.</param>
		/// <param name="description">The description of the quick start.</param>
		/// <param name="csFileName">The name of the C# project file that can be extracted.</param>
		/// <param name="vbFileName">The name of the VB.NET project file that can be extracted.</param>
		public QuickStartControl (string name, string description, string csFileName, string vbFileName)
		{
			InitializeComponent ();
			lblName.Text = name;
			if (!String.IsNullOrEmpty (description)) {
				lblDescription.Text = description;
			} else {
				lblDescription.Visible = false;
			}
			OnResize(EventArgs.Empty);
			mCSFileName = csFileName;
			mVBFileName = vbFileName;
			lnkExtractCS.Visible = !String.IsNullOrEmpty(mCSFileName);
			lnkExtractVB.Visible = !String.IsNullOrEmpty(mVBFileName);
			// When only the VB link is shown, it moves into the C# link's slot so the panel shows
			// no gap.
			if (!lnkExtractCS.Visible) {
				lnkExtractVB.Left = lnkExtractCS.Left;
			}
		}

		protected override void OnResize (EventArgs e) {
			base.OnResize (e);
			// A maximum height of 0 leaves the height unbounded, so the description wraps at the
			// control's width and grows downward.
			var size = new Size (Width, 0);
			lblDescription.MaximumSize = size;
			var height = Padding.Vertical + lblName.Height + pnlLinks.Height;
			if (!String.IsNullOrEmpty (lblDescription.Text)) {
				height += lblDescription.Height;
			}
			Height = height;
		}
		private void lnkExtractCS_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OnExtracting (new ExtractingQuickStartEventArgs(mCSFileName));
		}

		private void lnkExtractVB_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OnExtracting (new ExtractingQuickStartEventArgs(mVBFileName));
		}

		protected virtual void OnExtracting (ExtractingQuickStartEventArgs e) {
			var handler = Events [ExtractingEvent] as EventHandler<ExtractingQuickStartEventArgs>;
			if (handler != null) {
				handler (this, e);
			}
		}
		public event EventHandler<ExtractingQuickStartEventArgs> Extracting {
			add { Events.AddHandler (ExtractingEvent, value); }
			remove { Events.RemoveHandler (ExtractingEvent, value); }
		}
	}
}
