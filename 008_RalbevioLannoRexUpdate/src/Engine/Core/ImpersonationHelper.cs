using System;
using System.Security.Principal;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Runs the code in its scope as the user the update is applied for
	/// (UpdateContext.TargetApplicationIdentity). Does nothing when there is no such identity, when
	/// impersonate is false, or under Mono, which cannot impersonate a Windows user.
	/// </summary>
	public sealed class ImpersonationHelper : IDisposable
	{
		private WindowsImpersonationContext mImpersonation;

		public ImpersonationHelper(UpdateContext context, bool impersonate)
		{
			if (impersonate && (context.TargetApplicationIdentity != null) && (Type.GetType("Mono.Runtime") == null))
				mImpersonation = context.TargetApplicationIdentity.Impersonate();
		}

		public void Dispose()
		{
			if (mImpersonation != null)
			{
				mImpersonation.Undo();
				mImpersonation = null;
			}
		}
	}
}
