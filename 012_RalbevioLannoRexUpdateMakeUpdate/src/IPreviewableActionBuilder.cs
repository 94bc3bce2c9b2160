using System;
using Ralbevio.LannoRex.Update.Engine.Core;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// A builder whose action can be tried out in the editor (ActionPreviewDialog), writing to a log.
	/// </summary>
	internal interface IPreviewableActionBuilder
	{
		UpdateAction Action { get; }

		string Description { get; }

		void Preview(IUpdateLog log, ResolveEventHandler resolveHandler);
	}
}
