using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Offered by the editor's service provider: resolves the project's action assemblies.
	/// </summary>
	internal interface IAssemblyResolverService
	{
		ResolveEventHandler GetResolveHandler();
	}
}
