/*
 * Wraps a native token handle so that the runtime closes it once. Zero and minus one count as
 * invalid handles, which are never released.
 */
using Microsoft.Win32.SafeHandles;
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;
using System.Web;
using Ralbevio.LannoRex.Update.Controller;
using System.Security.Cryptography;
using Ralbevio.LannoRex.Update.Wpf.Design.Shared.Properties;

namespace Ralbevio.LannoRex.Update.Wpf.Design.Shared
{
    internal class SafeTokenHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeTokenHandle()
            : base(true) { }

        /// <summary>
        /// Called by the runtime only for a valid handle; the result of CloseHandle reports whether
        /// the release succeeded.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NativeMethods.CloseHandle(handle);
        }
    }
}
