/*
 * Declares the P/Invoke signatures, structures and message constants the editor takes from gdi32,
 * kernel32, user32 and mspatchc. Nothing here holds state. Callers own every handle they pass in,
 * and the usual Win32 pairing rules still apply, such as calling EndPaint after BeginPaint and
 * restoring the object that SelectObject returns.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Windows calls used by <see cref="PatchHelper"/>: the Windows SDK's mspatchc.dll, loaded from
	/// its full path with LoadLibrary before the first call; and the user32 calls that set the
	/// margins of text boxes beside an image or button (TextBoxImageHelper, ButtonTextBoxEditingControl).
	/// </summary>
	internal static class NativeMethods
	{
		// gdi32 calls of RichEditHelper (010): a font's Panose family
		[DllImport("gdi32.dll")]
		internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

		/// <summary>
		/// Frees a GDI object such as a font handle. It returns false if the handle is invalid or
		/// is still selected into a device context.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern bool DeleteObject(IntPtr hObject);

		/// <summary>
		/// Called with cbData 0 and a zero lpOTM, it returns the buffer size needed, so the caller
		/// can allocate the buffer before a second call. It succeeds only for outline fonts
		/// selected into hdc.
		/// </summary>
		[DllImport("gdi32.dll")]
		internal static extern int GetOutlineTextMetrics(IntPtr hdc, int cbData, IntPtr lpOTM);

		/// <summary>
		/// CharSet.Unicode marshals OldFileName as a wide string, which matches the W entry point
		/// of CreatePatchFileEx. SizeOfThisStruct must hold the marshalled size of this structure.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		internal struct PATCH_OLD_FILE_INFO
		{
			public uint SizeOfThisStruct;
			public string OldFileName;
			/// <summary>
			/// Each count gives the number of entries at the pointer beside it; a count of zero
			/// with IntPtr.Zero means there are none.
			/// </summary>
			public uint IgnoreRangeCount;
			public IntPtr IgnoreRangeArray;
			public uint RetainRangeCount;
			public IntPtr RetainRangeArray;
		}

		/// <summary>
		/// Each member is a distinct bit, so options combine with |. For example, UseLzxA | UseLzxB
		/// is 0x00030000.
		/// </summary>
		[Flags]
		internal enum PatchOptions : uint
		{
			UseLzxA = 0x00010000,
			UseLzxB = 0x00020000,
			UseLzxLarge = 0x00040000,
			FailIfSameFile = 0x01000000,
			FailIfBigger = 0x02000000,
		}

		/// <summary>
		/// StdCall matches the native callback convention. The delegate must stay referenced while
		/// native code may call it, and passing it as a direct argument does that for the length of
		/// the call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.StdCall)]
		internal delegate bool ProgressCallBack(IntPtr context, uint currentPosition, uint maximumPosition);

		/// <summary>
		/// With SetLastError, a false return can be explained through Marshal.GetLastWin32Error.
		/// The result is marshalled as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport("mspatchc.dll", EntryPoint = "CreatePatchFileExW", CharSet = CharSet.Unicode, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool CreatePatchFileEx(uint oldFileCount, PATCH_OLD_FILE_INFO[] oldFileInfoArray,
			string newFileName, string patchFileName, PatchOptions optionFlags, IntPtr optionData,
			ProgressCallBack progressCallback, IntPtr callbackContext);

		/// <summary>
		/// Returns IntPtr.Zero on failure. Loading from the full path first works because DllImport
		/// resolves mspatchc.dll by name at the first call, and Windows reuses a module of that
		/// name that is already loaded in the process.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern IntPtr LoadLibrary(string fileName);

		internal const uint EM_SETMARGINS = 0xD3;
		/// <summary>
		/// These are bit flags for the wParam of EM_SETMARGINS, so 1 | 2 = 3 sets both margins at
		/// once. The lParam carries the left margin in its low word and the right margin in its
		/// high word.
		/// </summary>
		internal const int EC_LEFTMARGIN = 1;
		internal const int EC_RIGHTMARGIN = 2;

		[StructLayout(LayoutKind.Sequential)]
		internal struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		/// <summary>
		/// cbSize must be set to Marshal.SizeOf of this structure before GetComboBoxInfo is called,
		/// or the call fails. hwndEdit is the combo box's inner edit window.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct COMBOBOXINFO
		{
			public int cbSize;
			public RECT rcItem;
			public RECT rcButton;
			public int stateButton;
			public IntPtr hwndCombo;
			public IntPtr hwndEdit;
			public IntPtr hwndList;
		}

		/// <summary>
		/// HandleRef keeps the owning control alive until the call returns, which a bare IntPtr
		/// would not.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern IntPtr SendMessage(HandleRef hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool GetClientRect(HandleRef hWnd, ref RECT rect);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool GetComboBoxInfo(HandleRef hWnd, ref COMBOBOXINFO info);

		// The editor's action list (010): its list box's caret, button-up and empty-list painting.
		internal const int WM_PAINT = 0x000F;
		internal const int WM_LBUTTONUP = 0x0202;
		/// <summary>
		/// The caret index names the item that has the focus rectangle, which can differ from the
		/// selected item in a multi-select list.
		/// </summary>
		internal const uint LB_SETCARETINDEX = 0x019E;
		internal const uint LB_GETCARETINDEX = 0x019F;

		/// <summary>
		/// Each bool field marshals as a 4-byte Win32 BOOL by default, and rgbReserved is a fixed
		/// 32-byte block, so the managed layout matches the native one.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct PAINTSTRUCT
		{
			public IntPtr hdc;
			public bool fErase;
			public RECT rcPaint;
			public bool fRestore;
			public bool fIncUpdate;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}

		/// <summary>
		/// Every BeginPaint must be matched by an EndPaint with the same structure. BeginPaint
		/// validates the update region, so a WM_PAINT handler that skips it keeps receiving
		/// WM_PAINT.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern IntPtr BeginPaint(IntPtr hWnd, out PAINTSTRUCT paint);

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT paint);
	}
}
