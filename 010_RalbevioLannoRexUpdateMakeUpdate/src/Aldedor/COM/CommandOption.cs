/*
 * Mirrors the standard OLECMDEXECOPT values, which tell a command target whether to prompt the
 * user.
 */
using System.Reflection;

namespace Aldedor.COM
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	internal enum CommandOption
	{
		OLECMDEXECOPT_DODEFAULT = 0,
		OLECMDEXECOPT_PROMPTUSER = 1,
		OLECMDEXECOPT_DONTPROMPTUSER = 2,
		OLECMDEXECOPT_SHOWHELP = 3
	}
}
