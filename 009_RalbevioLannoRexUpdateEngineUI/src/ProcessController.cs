/*
 * Lets code in another application domain drive the update engine through remoting, since a
 * MarshalByRefObject proxy runs its calls here. Each method only forwards to a static member of
 * UpdateContext, so every instance acts on the same shared state.
 */
namespace Ralbevio.LannoRex.Update.Engine.UI
{
	using System;

	public class ProcessController : MarshalByRefObject
	{
		public ProcessController()
		{ }

		public void CancelUpdate()
		{
			UpdateContext.OnEngineCancelRequested( EventArgs.Empty );
		}

		public void SetUIReady( int uiProcessId )
		{
			UpdateContext.UIProcessId = uiProcessId;
		}

		public void SetUIMonitorReady()
		{
			UpdateContext.SetUIMonitorReady();
		}

		public void Pause()
		{
			UpdateContext.OnEnginePauseRequested( EventArgs.Empty );
		}

		public void Unpause()
		{
			UpdateContext.OnEngineUnpauseRequested( EventArgs.Empty );
		}

		public void Acknowledge()
		{
			UpdateContext.Acknowledge();
		}

		public void Ping()
		{
			UpdateContext.OnPing( EventArgs.Empty );
		}

		public void Pong()
		{
			UpdateContext.OnPong( EventArgs.Empty );
		}

		/// <summary>
		/// e crosses the remoting boundary, so UpdateYesNoRequestEventArgs must be serializable or
		/// marshal-by-reference.
		/// </summary>
		public void RespondYesNo(UpdateYesNoRequestEventArgs e)
		{
			UpdateContext.OnYesNoResponse( e );
		}

		public void SignalFormClosed()
		{
			UpdateContext.OnFormClosed( EventArgs.Empty );
		}
	}
}
