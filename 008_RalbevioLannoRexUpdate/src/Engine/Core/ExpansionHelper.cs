using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Ralbevio.LannoRex.Update.Engine.Core
{
	/// <summary>
	/// Expands shared-property references, written <c>$(Name)</c>, in the text of an action with the
	/// values of the shared properties of the running update. A reference to a property that is not
	/// set stays as it is written.
	/// </summary>
	public static class ExpansionHelper
	{
		private static readonly Regex mExpansion = new Regex(@"\$\(([^()]+)\)", RegexOptions.CultureInvariant);

		public static bool ContainsExpansions(string input)
		{
			return input != null && mExpansion.IsMatch(input);
		}

		public static string ExpandSharedStrings(string input, UpdateContext context)
		{
			if (string.IsNullOrEmpty(input) || context.SharedProperties == null)
			{
				return input;
			}
			return mExpansion.Replace(input, delegate(Match m)
			{
				string name = m.Groups[1].Value;
				if (!context.SharedProperties.Contains(name))
				{
					return m.Value;
				}
				object value = context.SharedProperties[name];
				return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
			});
		}
	}
}
