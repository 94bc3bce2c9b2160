/*
 * Holds one named condition property whose value is stored as a string or, for any other value
 * type, as a decimal, and shows it to data binding as text. Setting Value or ValueType raises
 * PropertyChanged, while RealValue reads and writes the stored object with no conversion or
 * notification.
 */
namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
	using System;
	using Ralbevio.LannoRex.Update.MakeUpdate.UI.Properties;
	using Ralbevio.LannoRex.Update.Engine;
	using System.ComponentModel;
	using System.Globalization;

	class ConditionSharedPropertyInfo : INotifyPropertyChanged
	{
		private string mName;
		private object mValue;
		private ConditionSharedPropertyType mValueType;

		public ConditionSharedPropertyInfo(string name)
		{
			this.mName = name;
		}

		public string Name
		{
			get { return this.mName; }
		}

		public string Value
		{
			get
			{
				string str = this.mValue as string;
				if (str != null)
				{
					return str;
				}
				else
				{
					return ((decimal)this.mValue).ToString(CultureInfo.CurrentCulture);
				}
			}
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}

				if (this.mValueType == ConditionSharedPropertyType.String)
				{
					this.mValue = value;
				}
				else
				{
					decimal decVal;
					// Text that does not parse as a current-culture number leaves the old value in
					// place, yet the change is still raised.
					if (decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out decVal))
					{
						this.mValue = decVal;
					}
				}

				this.OnPropertyChanged("Value");
			}
		}

		public object RealValue
		{
			get { return this.mValue; }
			set { this.mValue = value; }
		}

		public ConditionSharedPropertyType ValueType
		{
			get { return this.mValueType; }
			set
			{
				if (value != this.mValueType)
				{
					this.mValueType = value;
					// Passing Value through its own getter and setter converts the stored value to
					// the new type, e.g. the string "12" becomes decimal 12 when switching to a
					// number type.
					this.Value = this.Value;

					this.OnPropertyChanged("ValueType");
				}
			}
		}

		public ConditionSharedPropertyInfo Clone()
		{
			// Copies name, value and type only; PropertyChanged subscribers are not carried over.
			ConditionSharedPropertyInfo result = new ConditionSharedPropertyInfo(this.mName);
			result.mValue = this.mValue;
			result.mValueType = this.mValueType;
			return result;
		}

		private void OnPropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		private void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
