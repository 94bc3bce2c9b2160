using System;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.Engine.Conditionals
{
	/// <summary>
	/// The value of an evaluated expression. As true or false: a boolean is itself; a number is true
	/// unless 0; text "true" or "false" (any case) or a number in text reads as such; null is false.
	/// Any other value throws InvalidOperationException.
	/// </summary>
	public class EvaluationResult
	{
		private readonly object mValue;

		public EvaluationResult(object value)
		{
			mValue = value;
		}

		public object Value
		{
			get { return mValue; }
		}

		public bool IsTrue
		{
			get
			{
				bool flag;
				decimal number;
				if (mValue == null)
					return false;
				if (TryGetBoolean(mValue, out flag))
					return flag;
				if (TryGetNumber(mValue, out number))
					return number != 0;
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The value \"{0}\" is neither true nor false.", mValue));
			}
		}

		internal static bool TryGetBoolean(object value, out bool result)
		{
			if (value is bool)
			{
				result = (bool)value;
				return true;
			}
			return bool.TryParse(value as string, out result);
		}

		internal static bool TryGetNumber(object value, out decimal result)
		{
			string text = value as string;
			if (text != null)
				return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out result);

			result = 0;
			if (value == null || value is bool || !(value is IConvertible) || value is DateTime || value is char)
				return false;
			try
			{
				result = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
				return true;
			}
			catch (SystemException)
			{
				return false;
			}
		}
	}
}
