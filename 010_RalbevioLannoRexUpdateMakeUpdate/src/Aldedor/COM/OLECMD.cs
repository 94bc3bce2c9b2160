/*
 * Managed mirror of the native OLECMD pair. Field order and sizes set the marshalled layout.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace Aldedor.COM
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	[ComVisible(true)]
	internal struct OLECMD
	{
		private int cmdID;
		private int cmdf;
	}
}
