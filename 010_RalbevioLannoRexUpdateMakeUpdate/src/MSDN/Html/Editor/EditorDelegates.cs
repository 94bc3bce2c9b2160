/*
 * Delegate signatures for find and replace in the HTML editor, and for its exception and
 * navigation events.
 */
namespace MSDN.Html.Editor
{
	internal delegate bool FindFirstDelegate(string findText, bool matchWhole, bool matchCase);

	internal delegate bool FindNextDelegate(string findText, bool matchWhole, bool matchCase);

	/// <summary>
	/// All four search delegates share the matchWhole and matchCase flags. Only replace-all returns
	/// an int; the other search delegates return bool.
	/// </summary>
	internal delegate int FindReplaceAllDelegate(string findText, string replaceText, bool matchWhole, bool matchCase);

	internal delegate bool FindReplaceOneDelegate(string findText, string replaceText, bool matchWhole, bool matchCase);

	internal delegate void FindReplaceResetDelegate();

	public delegate void HtmlExceptionEventHandler(object sender, HtmlExceptionEventArgs e);

	public delegate void HtmlNavigationEventHandler(object sender, HtmlNavigationEventArgs e);
}
