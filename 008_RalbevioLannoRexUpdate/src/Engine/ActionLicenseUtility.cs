using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Which actions a package built under a limited licence may run.
	/// </summary>
	public static class ActionLicenseUtility
	{
		/// <summary>
		/// Only the built-in actions of the engine: custom and compiled (dynamic) actions need a full licence.
		/// </summary>
		public static bool IsActionUsableLimited(UpdateAction action)
		{
			return action != null && action.GetType().Assembly == typeof(ActionLicenseUtility).Assembly;
		}
	}
}
