/*
 * Declares the Win32 and COM entry points used for logon, shield buttons, OS version checks and
 * the running object table, together with the few enum values they need. Each enum keeps only the
 * members that calls pass.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Ralbevio.LannoRex.Update
{
    /// <summary>
    /// Win32 calls of the design-time code (Controller.Design and Wpf.Design.Shared link this file).
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// These values are cast to int for the dwLogonType argument of LogonUser.
        /// </summary>
        internal enum LogonTypes
        {
            Interactive = 2,
            NewCredentials = 9
        }

        internal enum LogonProviders
        {
            Default = 0
        }

        internal enum WindowsMessages : uint
        {
            BCM_SETSHIELD = 0x160C
        }

        /// <summary>
        /// Marked as flags so that both bits can be combined into one type mask for
        /// VerifyVersionInfo.
        /// </summary>
        [Flags]
        internal enum VersionInfoTypeMask : uint
        {
            VER_MINORVERSION = 0x0000001,
            VER_MAJORVERSION = 0x0000002
        }

        internal enum VersionInfoConditionMask : byte
        {
            VER_GREATER_EQUAL = 3
        }

        /// <summary>
        /// Has a sequential Unicode layout with a fixed 128-character szCSDVersion to match the
        /// native wide-character struct. Callers must set dwOSVersionInfoSize to its marshalled
        /// size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct OSVERSIONINFOEX
        {
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// SetLastError allows the failure reason to be read through Marshal.GetLastWin32Error, and
        /// the token comes back in a SafeTokenHandle.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out Wpf.Design.Shared.SafeTokenHandle phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern IntPtr SendMessage(HandleRef hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Builds the 64-bit condition mask one field at a time, and the result is passed to
        /// VerifyVersionInfo.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern ulong VerSetConditionMask(ulong dwlConditionMask, VersionInfoTypeMask dwTypeBitMask, VersionInfoConditionMask dwConditionMask);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool VerifyVersionInfo(ref OSVERSIONINFOEX lpVersionInfo, VersionInfoTypeMask dwTypeMask, ulong dwlConditionMask);

        /// <summary>
        /// Both ole32 calls return an HRESULT and expect zero for the reserved argument.
        /// </summary>
        [DllImport("ole32.dll")]
        internal static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable prot);

        [DllImport("ole32.dll")]
        internal static extern int CreateBindCtx(int reserved, out IBindCtx ppbc);
    }
}
