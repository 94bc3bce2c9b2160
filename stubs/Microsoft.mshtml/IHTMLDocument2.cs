// Stands in for mshtml.IHTMLDocument2 of the Microsoft.mshtml interop assembly: the document of a
// WebBrowser, reached through IDispatch, with the two methods 003's DualTextDisplay calls.
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport, Guid("332C4425-26CB-11D0-B483-00C04FD90119"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument2
    {
        [DispId(1054)]
        void write([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] params object[] psarray);

        [DispId(1056)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object open(string url = "text/html", object name = null, object features = null, object replace = null);
    }
}
