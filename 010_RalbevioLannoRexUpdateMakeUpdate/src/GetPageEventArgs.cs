using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	/// <summary>
	/// Carries the page a wizard moves to; handlers set it.
	/// </summary>
	internal class GetPageEventArgs : EventArgs
	{
		public GetPageEventArgs(WizardPage page)
		{
			Page = page;
		}

		/// <summary>The page to move to, or null to stay.</summary>
		public WizardPage Page { get; set; }
	}
}
