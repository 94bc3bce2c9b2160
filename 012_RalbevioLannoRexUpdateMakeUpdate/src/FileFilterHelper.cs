using System.Text;
using System.Text.RegularExpressions;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <summary>
	/// Matches file names against the exclusion filters of the folder actions.
	/// </summary>
	internal static class FileFilterHelper
	{
		/// <summary>
		/// Whether the name matches the filter, where * stands for any characters and ? for one.
		/// </summary>
		internal static bool Compare(StringBuilder name, string filter, bool caseSensitive)
		{
			string pattern = "^" + Regex.Escape(filter).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			return Regex.IsMatch(name.ToString(), pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
		}
	}
}
