using System;
using Ralbevio.LannoRex.Update.MakeUpdate.Properties;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <devdoc>
	///		<para>
	///			Attribute used to get localizable strings from the resource file.
	///		</para>
	///	</devdoc>
	internal sealed class ResourceDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
	{
		/// <devdoc>
		///		<para>
		///			Default constructor, used when the same property name is used
		///			as the resource key name.
		///		</para>
		///	</devdoc>
		public ResourceDisplayNameAttribute()
			: base()
		{
		}

		/// <devdoc>
		///		<para>
		///			Constructor, used to specify a different string resource key name
		///			to the property name.
		///		</para>
		///	</devdoc>
		public ResourceDisplayNameAttribute(string displayNameResource) : base(displayNameResource)
		{
		}

		
		#region Private Overrides
		
		/// <summary>
		/// DisplayNameValue holds a resource key, not display text; a key that is missing from the
		/// resources yields null.
		/// </summary>
		public override string DisplayName
		{
			get
			{
				return Resources.ResourceManager.GetString(DisplayNameValue);
			}
		}

		#endregion
	}
}
