using System;
using System.Windows.Forms;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Wraps an update UI so that every call reaches it on the thread that created the wrapper (the
	/// thread that runs its message loop), whichever thread makes the call. The UI itself need not be a
	/// control: the calls are marshalled through a hidden control of the wrapper's own. Its events are
	/// raised with the wrapper as sender. Once the UI has closed, calls to it are dropped (a prompt
	/// answers No).
	/// </summary>
	public sealed class ThreadSafeUI : IUpdateUI
	{
		private readonly IUpdateUI mUI;
		private readonly Control mInvoker = new Control();
		private volatile bool mClosed;

		public ThreadSafeUI(IUpdateUI ui)
		{
			mUI = ui;
			IntPtr handle = mInvoker.Handle;
			mUI.Closed += delegate(object sender, EventArgs e)
			{
				mClosed = true;
				raise(Closed, e);
			};
			mUI.RequestCancel += delegate(object sender, EventArgs e) { raise(RequestCancel, e); };
			mUI.RequestPause += delegate(object sender, EventArgs e) { raise(RequestPause, e); };
			mUI.RequestResume += delegate(object sender, EventArgs e) { raise(RequestResume, e); };
		}

		public event EventHandler Closed;

		public event EventHandler RequestCancel;

		public event EventHandler RequestPause;

		public event EventHandler RequestResume;

		/// <summary>
		/// True when the caller is not on the UI's thread and the UI is still open.
		/// </summary>
		public bool InvokeRequired
		{
			get { return !mClosed && mInvoker.InvokeRequired; }
		}

		/// <summary>
		/// Runs a method on the UI's thread and waits for it.
		/// </summary>
		public object Invoke(Delegate method, params object[] args)
		{
			return mInvoker.Invoke(method, args);
		}

		public void Open(UpdateUIContext context)
		{
			run(delegate { mUI.Open(context); });
		}

		public void Update(UpdateUIState uiState, UpdateState updateState, string description, int progressValue, int progressMaximum)
		{
			run(delegate { mUI.Update(uiState, updateState, description, progressValue, progressMaximum); });
		}

		public void Finish(UpdateResult result, string description, Exception updateError)
		{
			run(delegate { mUI.Finish(result, description, updateError); });
		}

		public YesNoResponse ShowYesNoPrompt(string message)
		{
			YesNoResponse response = YesNoResponse.No;
			run(delegate { response = mUI.ShowYesNoPrompt(message); });
			return response;
		}

		public void Close()
		{
			run(delegate { mUI.Close(); });
		}

		private void run(MethodInvoker call)
		{
			if (mClosed)
				return;
			if (mInvoker.InvokeRequired)
				mInvoker.Invoke(call);
			else
				call();
		}

		private void raise(EventHandler handler, EventArgs e)
		{
			if (handler != null)
				handler(this, e);
		}
	}
}
