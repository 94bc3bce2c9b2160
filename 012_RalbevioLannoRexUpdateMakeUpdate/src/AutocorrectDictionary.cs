/*
 * A serializable Hashtable subclass. Every override forwards straight to the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	[Serializable]
	public class AutocorrectDictionary : Hashtable
	{
		public AutocorrectDictionary()
			: base()
		{
		}

		/// <summary>
		/// The serialization constructor lets binary deserialization rebuild the table through
		/// Hashtable.
		/// </summary>
		protected AutocorrectDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public override object this[object key]
		{
			get
			{
				return base[key];
			}
			set
			{
				base[key] = value;
			}
		}

		public override void Add(object key, object value)
		{
			base.Add(key, value);
		}

		public override void Remove(object key)
		{
			base.Remove(key);
		}

		public override void Clear()
		{
			base.Clear();
		}
	}
}
