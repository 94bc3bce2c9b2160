using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// While in scope, centres the next message box shown over the owner form on that form.
	/// </summary>
	internal sealed class CenterWinDialog : IDisposable
	{
		private readonly Form mOwner;
		private bool mDisposed;

		public CenterWinDialog(Form owner)
		{
			mOwner = owner;
			if (owner.IsHandleCreated)
				owner.BeginInvoke(new MethodInvoker(center));
		}

		// Runs once the message box has been shown and is the active window.
		private void center()
		{
			if (mDisposed)
				return;
			Form box = Form.ActiveForm;
			if (box == null || box == mOwner)
				return;
			Rectangle owner = mOwner.Bounds;
			box.Location = new Point(owner.Left + (owner.Width - box.Width) / 2, owner.Top + (owner.Height - box.Height) / 2);
		}

		public void Dispose()
		{
			mDisposed = true;
		}
	}
}
