/*
 * Numeric command ids for COM Exec calls. Each value must match the number the receiving component
 * expects.
 */
using System.Reflection;

namespace Aldedor.COM
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal enum CommandId
	{
		IDM_NOACTIVATENORMALOLECONTROLS = 2332,
		IDM_NOACTIVATEDESIGNTIMECONTROLS = 2333,
		IDM_NOACTIVATEJAVAAPPLETS = 2334,
		IDM_NOFIXUPURLSONPASTE = 2335
	}
}
