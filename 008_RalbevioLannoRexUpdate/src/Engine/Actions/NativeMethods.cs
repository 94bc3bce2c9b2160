/*
 * Declares kernel32's MoveFileEx with its replace-existing and delay-until-reboot flags, and
 * mspatcha's ApplyPatchToFileW, which builds a new file from an old file and a patch file; both
 * set the last Win32 error when they fail.
 */
using System.Runtime.InteropServices;

namespace Ralbevio.LannoRex.Update.Engine
{
	internal static class NativeMethods
	{
		internal const int MOVEFILE_REPLACE_EXISTING = 0x1;
		internal const int MOVEFILE_DELAY_UNTIL_REBOOT = 0x4;

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool MoveFileEx(string existingFileName, string newFileName, int flags);

		[DllImport("mspatcha.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool ApplyPatchToFileW(string patchFileName, string oldFileName, string newFileName, int applyOptionFlags);
	}
}
