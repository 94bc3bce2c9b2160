/*
 * Declares the COM command-target interface, used to query the status of native commands and to
 * run them.
 */
using System;
using System.Runtime.InteropServices;

namespace Aldedor.COM.IOleCommandTarget
{
	[ComImport]
	[ComVisible(true)]
	[Guid("b722bccb-4e68-101b-a2bc-00aa00404770")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IOleCommandTarget
	{
		/// <summary>
		/// PreserveSig returns the HRESULT as an int instead of throwing. SizeParamIndex 1 sizes
		/// prgCmds from cCmds.
		/// </summary>
		[PreserveSig]
		int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] OLECMD[] prgCmds, ref IntPtr pCmdText);

		[PreserveSig]
		int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdExecOpt, ref object pvaIn, ref object pvaOut);
	}
}
