using System;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <devdoc>
	///		<para>Helper class for <see cref="String"/> and <see cref="Char"/> types.<para>
	///	</devdoc>
	internal static class TextHelper
	{
		/// <devdoc>
		///		<para>Regular expression for fixing up end-of-line sequences in multi-line text.<para>
		///	</devdoc>
		private static System.Text.RegularExpressions.Regex mNewlineFixer = new System.Text.RegularExpressions.Regex(
			@"((?<!\r)\n|\r(?!\n))",
			System.Text.RegularExpressions.RegexOptions.CultureInvariant
				| System.Text.RegularExpressions.RegexOptions.Compiled
			);

		/// <devdoc>
		///		<para>Replaces all occurrences of single line terminator characters within a block of text with
		///		standard end-of-line sequences.<para>
		///		<seealso cref="Environment.NewLine"/>
		///	</devdoc>
		internal static string FixupNewLines(string text)
		{
			if (text == null)
			{
				return null;
			}

			// Lone LF or lone CR becomes Environment.NewLine, while existing CRLF pairs stay as
			// they are. Example: "a\nb\rc" becomes "a\r\nb\r\nc" on Windows. A null input returns
			// null.
			return mNewlineFixer.Replace(text, Environment.NewLine);
		}
	}
}
