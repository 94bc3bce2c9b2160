using System.Text;
using System.Xml;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Makes text safe to write into an XML document such as Director.Xml.
	/// </summary>
	internal static class XmlSanitizer
	{
		/// <summary>
		/// Drops the characters that XML 1.0 does not allow (most control characters and unpaired
		/// surrogates). Null stays null.
		/// </summary>
		public static string Sanitize(string text)
		{
			if (text == null)
				return null;
			StringBuilder result = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				if (i + 1 < text.Length && XmlConvert.IsXmlSurrogatePair(text[i + 1], text[i]))
					result.Append(text[i]).Append(text[++i]);
				else if (XmlConvert.IsXmlChar(text[i]))
					result.Append(text[i]);
			}
			return result.ToString();
		}
	}
}
