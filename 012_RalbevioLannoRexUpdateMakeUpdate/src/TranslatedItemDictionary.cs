/*
 * Maps each extra language of an UpdateProject, by culture name, to a translated value of type T.
 * The key set is not stored here: Keys, Count and ContainsKey read the project's ExtraLanguages,
 * while the values live in a private case-insensitive dictionary. Adding or removing keys is
 * unsupported, and the indexer setter is the only member that changes data. After a change it
 * notifies the project through HandleTranslatedPropertyChanged and calls virtual hooks so
 * subclasses can veto or react.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.MakeUpdate
{
	/// <devdoc>
	///		<para>
	///			Dictionary class that uses the contents of an <see cref="UpdateProject"/>ExtraLanguages
	///			property as the dictionary keys.
	///		</para>
	///	</devdoc>
	[Serializable]
	[Ralbevio.LannoRex.Update.Engine.PreserveVisibleNames]
	internal class TranslatedItemDictionary<T> : IDictionary<string, T>
	{
		/// <summary>
		/// Not serialized, so after deserialization SetProject must supply the project before any
		/// member that reads mProject is used.
		/// </summary>
		[NonSerialized]
		private UpdateProject mProject;
		[Ralbevio.LannoRex.Update.Engine.PreserveName]
		private string mIsDirtyPropertyName;
		/// <summary>
		/// Entries for languages later removed from the project stay here but are hidden from Keys,
		/// Values and Count, and they reappear if the language is added again.
		/// </summary>
		[Ralbevio.LannoRex.Update.Engine.PreserveName]
		private Dictionary<string, T> mDictionary;

		#region Constructors

		public TranslatedItemDictionary(UpdateProject project, string isDirtyPropertyName)
		{
			if (project == null) 
			{
				throw new ArgumentNullException("project");
			}

			mProject = project;
			mIsDirtyPropertyName = isDirtyPropertyName;

			mDictionary = new Dictionary<string, T>(
				StringComparer.OrdinalIgnoreCase);
		}

		#endregion

		#region Internal Methods

		internal void SetProject(UpdateProject project)
		{
			mProject = project;
		}

		#endregion

		#region Dictionary Management

		protected UpdateProject Project
		{
			get { return mProject; }
		}
		
		// Virtual methods

		protected virtual bool OnValueSetting(string key, T value)
		{
			// Subclasses return false to reject a change; the base class accepts every change.
			return true;
		}

		protected virtual void OnValueSet(string key, T value)
		{
		}
		#endregion

		#region IDictionary<string,T> Members

		public void Add(string key, T value)
		{
			throw new NotSupportedException();
		}

		public bool ContainsKey(string key)
		{
			return mProject.ExtraLanguages.Contains(key);
		}

		public ICollection<string> Keys
		{
			get
			{
				CultureInfo[] cultures = new CultureInfo[mProject.ExtraLanguages.Count];
				mProject.ExtraLanguages.CopyTo(cultures, 0);

				string[] names = new string[cultures.Length];
				for (int i = 0; i < names.Length; i++)
				{
					names[i] = cultures[i].Name;
				}

				return new ReadOnlyCollection<string>(names);
			}
		}

		public bool Remove(string key)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Stored values are checked before the project's languages. A stored value comes back with
		/// true even if the project no longer lists its key, and a listed language with nothing
		/// stored yields default(T) with true.
		/// </summary>
		public bool TryGetValue(string key, out T value)
		{
			if (mDictionary.TryGetValue(key, out value) == false)
			{
				value = default(T);
				return ContainsKey(key);
			}

			return true;
		}

		public ICollection<T> Values
		{
			get
			{
				// Sized by Count and filled in ExtraLanguages order, so a language with no stored
				// value contributes default(T).
				T[] values = new T[this.Count];
				int i = 0;
				foreach (CultureInfo culture in mProject.ExtraLanguages)
				{
					T value;
					if (mDictionary.TryGetValue(culture.Name, out value))
					{
						values[i] = value;
					}
					else
					{
						values[i] = default(T);
					}
					i++;
				}

				return new ReadOnlyCollection<T>(values);
			}
		}

		public virtual T this[string key]
		{
			get
			{
				if (ContainsKey(key))
				{
					Debug.Assert(mDictionary != null);

					T value;
					if (mDictionary.TryGetValue(key, out value))
					{
						return value;
					}
					else
					{
						return default(T);
					}
				}
				else
				{
					throw new KeyNotFoundException();
				}
			}
			set
			{
				if (ContainsKey(key))
				{
					// Assigning the current value, or default(T) to a language with nothing
					// stored, changes nothing and raises no notification; e.g. setting "Hello"
					// over "Hello" returns early.
					if (EqualityComparer<T>.Default.Equals(this[key], value) == false
						&& OnValueSetting(key, value))
					{
						mDictionary[key] = value;

						// A null property name skips the project notification, but OnValueSet
						// still runs.
						if (mIsDirtyPropertyName != null)
						{
							mProject.HandleTranslatedPropertyChanged(mIsDirtyPropertyName);
						}

						OnValueSet(key, value);
					}
				}
				else
				{
					throw new KeyNotFoundException();
				}
			}
		}

		#endregion

		#region ICollection<KeyValuePair<string,T>> Members

		void ICollection<KeyValuePair<string, T>>.Add(KeyValuePair<string, T> item)
		{
			throw new NotSupportedException();
		}

		void ICollection<KeyValuePair<string, T>>.Clear()
		{
			throw new NotSupportedException();
		}

		bool ICollection<KeyValuePair<string, T>>.Contains(KeyValuePair<string, T> item)
		{
			T value;
			return TryGetValue(item.Key, out value) && EqualityComparer<T>.Default.Equals(value, item.Value);
		}

		/// <summary>
		/// There is no bounds check: the array needs room for Count items from arrayIndex, or the
		/// write throws.
		/// </summary>
		public void CopyTo(KeyValuePair<string, T>[] array, int arrayIndex)
		{
			int i = arrayIndex;
			foreach (string key in this.Keys)
			{
				array[i++] = new KeyValuePair<string, T>(key, this[key]);
			}
		}

		public int Count
		{
			get { return mProject.ExtraLanguages.Count; }
		}

		/// <summary>
		/// Reports writable because the indexer setter is allowed, even though Add, Remove and
		/// Clear throw NotSupportedException.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		bool ICollection<KeyValuePair<string, T>>.Remove(KeyValuePair<string, T> item)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IEnumerable<KeyValuePair<string,T>> Members

		/// <summary>
		/// Keys are captured when enumeration starts, and each value is read through the indexer,
		/// which throws KeyNotFoundException if a language is removed mid-enumeration.
		/// </summary>
		public IEnumerator<KeyValuePair<string, T>> GetEnumerator()
		{
			foreach (string key in this.Keys)
			{
				yield return new KeyValuePair<string, T>(key, this[key]);
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}
}
