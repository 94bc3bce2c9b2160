/*
 * Holds CSLA validation rule methods. Each takes the business object and its RuleArgs, reads the
 * named string property by reflection, and on failure writes a localized message into
 * e.Description and returns false. The message names the property by its first non-default
 * DisplayNameAttribute, or by its plain name if there is none.
 */
using System;
using System.Globalization;
using System.Reflection;
using Csla.Validation;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <devdoc>
	///		<para>Validation rules.</para>
	///	</devdoc>
	internal static class UpdateRules
	{
		internal static bool StringRequired(object target, RuleArgs e)
		{
			// Check contents are provided
			PropertyInfo property = getProperty(target, e, typeof(string));
			string value = getValue<string>(target, property);

			if (value == null || value.Length == 0 || hasUntrimmableCharacters(value) == false)
			{
				e.Description = String.Format(CultureInfo.CurrentCulture,
					Resources.Validation_StringRequired, getPropertyDisplayName(property));

				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Includes zero-width and no-break characters, so text made only of them counts as
		/// missing.
		/// </summary>
		private static char[] mTrimmableChars = new char[]
		{
			'\u0009',	// h-tab
			'\u000A',	// LF
			'\u000B',	// v-tab
			'\u000C',	// FF
			'\u000D',	// CR
			'\u0020',	// space
			'\u00A0',	// nbsp
			'\u2000',   // enquad
			'\u2001',   // emquad
			'\u2002',   // enspace
			'\u2003',   // emspace
			'\u2004',   // em3space
			'\u2005',   // em4space
			'\u2006',   // em6space
			'\u2007',   // figurespace
			'\u2008',   // puncspace
			'\u2009',   // thinspace
			'\u200A',   // hairspace
			'\u200B',   // zero-width space
			'\u3000',   // idsp
			'\uFEFF',   // zero-width no-break space
		};

		/// <devdoc>
		///		<para>Checks a string to see if it contains any non-trimmable characters.</para>
		///	</devdoc>
		private static bool hasUntrimmableCharacters(string value)
		{
			for (int i = 0; i < value.Length; i++)
			{
				char onechar = value[i];
				int j;
				for (j = 0; j < mTrimmableChars.Length; j++)
				{
					if (onechar == mTrimmableChars[j])
					{
						break;
					}
				}

				// The inner loop reached the end without a match, so this character is not
				// trimmable.
				if (j == mTrimmableChars.Length)
				{
					return true;
				}
			}

			return false;
		}

		internal static bool StringLength(object target, RuleArgs e)
		{
			// Check length of string
			PropertyInfo property = getProperty(target, e, typeof(string));
			string value = getValue<string>(target, property);

			// The rule must be registered with StringMaxLengthRuleArgs, or this cast throws
			// InvalidCastException.
			int maxLength = ((StringMaxLengthRuleArgs) e).MaxLength;

			// Null passes because only StringRequired rejects missing text. For example, with a
			// limit of 10 an 11-character value fails and the message reports 10.
			if (value != null && value.Length > maxLength)
			{
				e.Description = String.Format(CultureInfo.CurrentCulture,
					Resources.Validation_StringTooLong, getPropertyDisplayName(property), maxLength);

				return false;
			}

			return true;
		}

		private static PropertyInfo getProperty(object target, RuleArgs e, Type propertyType)
		{
			// Returns null unless the target has a public instance property with this name and a
			// string type, in which case getValue then throws.
			return target.GetType().GetProperty(e.PropertyName,
				BindingFlags.Instance | BindingFlags.Public,
				Type.DefaultBinder, propertyType, Type.EmptyTypes, null);
		}

		private static T getValue<T>(object target, PropertyInfo property)
		{
			return (T) property.GetValue(target,
				BindingFlags.Instance | BindingFlags.Public,
				Type.DefaultBinder, null, null);
		}

		private static string getPropertyDisplayName(PropertyInfo property)
		{
			// Inherited attributes are included, and an attribute equal to
			// DisplayNameAttribute.Default is skipped.
			object[] attributes = property.GetCustomAttributes(typeof(System.ComponentModel.DisplayNameAttribute), true);
			if (attributes.Length != 0)
			{
				for (int i = 0; i < attributes.Length; i++)
				{
					System.ComponentModel.DisplayNameAttribute dna = 
						(System.ComponentModel.DisplayNameAttribute) attributes[i];

					if (!dna.IsDefaultAttribute())
					{
						return dna.DisplayName;
					}
				}
			}

			return property.Name;
		}
	}
}
