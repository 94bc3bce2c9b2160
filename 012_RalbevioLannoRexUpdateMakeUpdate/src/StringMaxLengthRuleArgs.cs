/*
 * Carries a property name and a maximum length to the string-length rule, which casts its RuleArgs
 * to this type to read the limit.
 */
using System.Globalization;
using Csla.Validation;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <devdoc>
	///		<para>Validation rule argument class for checking string maximum lengths.</para>
	///	</devdoc>
	internal class StringMaxLengthRuleArgs : RuleArgs
	{
		private int mMaxLength = 0;

		internal int MaxLength
		{
			get { return mMaxLength; }
		}

		public StringMaxLengthRuleArgs(string propertyName, int maxLength)
			: base(propertyName)
		{
			mMaxLength = maxLength;
		}

		/// <summary>
		/// Appends the limit in invariant digits, e.g. the base text followed by ?MaxLength=50, so
		/// the result never varies with culture.
		/// </summary>
		public override string ToString()
		{
			return base.ToString() + "?MaxLength=" + 
				mMaxLength.ToString(CultureInfo.InvariantCulture);
		}
	}
}
