using System;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// Marks a type whose visible member names must be kept as written (they are bound or looked up
	/// by name).
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class PreserveVisibleNamesAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks one member whose name must be kept as written.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class PreserveNameAttribute : Attribute
	{
	}

	/// <summary>
	/// The text shown for an enum member in the editor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class ResourceFieldDisplayNameAttribute : Attribute
	{
		private readonly string mDisplayName;

		public ResourceFieldDisplayNameAttribute(string displayName)
		{
			mDisplayName = displayName;
		}

		public string DisplayName
		{
			get { return mDisplayName; }
		}
	}
}
