using System;
using System.ComponentModel;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	// Contains methods used to assist to the UI.
	static class UIUtility
	{
		#region Methods

		// Gets the display name of an enum value.
		internal static string GetEnumDisplayName(object value)
		{
			// Get the attributes applied to the value's enum type
			// field name.
			object[] attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(Engine.ResourceFieldDisplayNameAttribute), false);
			// Only the first matching attribute is used; with none, the enum's own name is
			// returned.
			if((attributes != null) && (attributes.Length > 0))
				foreach(Attribute attribute in attributes)
				{
					// The type filter in GetCustomAttributes already guarantees this, so the check
					// never fails.
					if(attribute is Engine.ResourceFieldDisplayNameAttribute)
						// This is the display name, so return its value.
						return ((Engine.ResourceFieldDisplayNameAttribute)attribute).DisplayName;
				} // foreach(Attribute attribute in attributes)

			// Just return the enum value's string representation.
			return value.ToString();
		} // GetEnumDisplayName

		// Trims a leading '/' or '\' character from the path.
		internal static string TrimLeadingSlash(string path)
		{
			// Trim the leading backslash character.
			if(path.Length > 0)
				if((path[0] == '\\') || (path[0] == '/'))
					return path.Substring(1);

			// Return the string as is.
			return path;
		} // TrimLeadingSlash

		#endregion
	} // class UIUtility
} // namespace Ralbevio.LannoRex.Update.MakeUpdate
