// Stands in for CSLA .NET's Csla.Core.BusinessBase and Csla.BusinessBase<T>, with only what
// UpdateProject (012) and UserPreferences (012, bound and saved by 010) use: dirty tracking,
// property-changed notification, validation rules and broken rules (IDataErrorInfo), the
// rollback of bound edits (IEditableObject) and Save.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using Csla.Validation;

namespace Csla.Core
{
	[Serializable]
	public abstract class BusinessBase : INotifyPropertyChanged, IDataErrorInfo, IEditableObject
	{
		private bool mIsDirty;
		[NonSerialized]
		private ValidationRules mValidationRules;
		[NonSerialized]
		private byte[] mEditState;

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		public virtual bool IsDirty
		{
			get { return mIsDirty; }
		}

		public virtual bool IsValid
		{
			get { return BrokenRulesCollection.Count == 0; }
		}

		public virtual BrokenRulesCollection BrokenRulesCollection
		{
			get { return ValidationRules.BrokenRules; }
		}

		/// <summary>
		/// The rules are added on first use, also after the object was deserialized.
		/// </summary>
		protected ValidationRules ValidationRules
		{
			get
			{
				if (mValidationRules == null)
				{
					mValidationRules = new ValidationRules(this);
					AddBusinessRules();
				}
				return mValidationRules;
			}
		}

		protected virtual void AddBusinessRules()
		{
		}

		/// <summary>
		/// Checks the property's rules, marks the object dirty and raises PropertyChanged for it.
		/// </summary>
		protected void PropertyHasChanged(string propertyName)
		{
			ValidationRules.CheckRules(propertyName);
			mIsDirty = true;
			OnPropertyChanged(propertyName);
		}

		/// <summary>
		/// Public, because the editor marks a project dirty after writing its log.
		/// An empty property name in PropertyChanged means that any property may have changed.
		/// </summary>
		public void MarkDirty()
		{
			mIsDirty = true;
			OnPropertyChanged(string.Empty);
		}

		protected void MarkClean()
		{
			mIsDirty = false;
			OnPropertyChanged(string.Empty);
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		string IDataErrorInfo.Error
		{
			get
			{
				StringBuilder text = new StringBuilder();
				foreach (BrokenRule rule in BrokenRulesCollection)
				{
					if (text.Length > 0)
						text.AppendLine();
					text.Append(rule.Description);
				}
				return text.ToString();
			}
		}

		/// <summary>
		/// The description of the first broken rule of the property, or an empty string.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				foreach (BrokenRule rule in BrokenRulesCollection)
				{
					if (rule.Property == columnName)
						return rule.Description;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Data binding may begin an edit many times; the state of the first call is kept until
		/// the edit ends. The state is a serialized copy of the fields, so collections are restored too.
		/// </summary>
		void IEditableObject.BeginEdit()
		{
			if (mEditState != null)
				return;
			List<object> values = new List<object>();
			foreach (FieldInfo field in getEditableFields())
				values.Add(field.GetValue(this));
			using (MemoryStream stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, values.ToArray());
				mEditState = stream.ToArray();
			}
		}

		void IEditableObject.CancelEdit()
		{
			if (mEditState == null)
				return;
			object[] values;
			using (MemoryStream stream = new MemoryStream(mEditState))
				values = (object[])new BinaryFormatter().Deserialize(stream);
			mEditState = null;
			int i = 0;
			foreach (FieldInfo field in getEditableFields())
				field.SetValue(this, values[i++]);
			ValidationRules.CheckRules();
			OnPropertyChanged(string.Empty);
		}

		void IEditableObject.EndEdit()
		{
			mEditState = null;
		}

		private IEnumerable<FieldInfo> getEditableFields()
		{
			for (Type type = GetType(); type != typeof(object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(field.FieldType))
						yield return field;
				}
			}
		}
	}
}

namespace Csla
{
	[Serializable]
	public abstract class BusinessBase<T> : Core.BusinessBase where T : BusinessBase<T>
	{
		/// <summary>
		/// Writes the object through <see cref="DataPortal_Update"/> and marks it clean.
		/// </summary>
		public virtual T Save()
		{
			DataPortal_Update();
			MarkClean();
			return (T)this;
		}

		protected virtual void DataPortal_Update()
		{
			throw new NotSupportedException();
		}
	}
}
