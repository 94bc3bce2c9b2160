using System;
using System.Collections.ObjectModel;

namespace Ralbevio.LannoRex.Update.Engine.Core.Design
{
	/// <summary>
	/// The errors that make an action unusable, in the order its builder found them.
	/// </summary>
	[Serializable()]
	public class ValidationErrorCollection : Collection<ValidationError>
	{
		public void AddError(string errorText)
		{
			Add(new ValidationError(errorText));
		}
	}

	/// <summary>
	/// One error of an action, as shown to the user.
	/// </summary>
	[Serializable()]
	public class ValidationError
	{
		private string mErrorText;

		public ValidationError(string errorText)
		{
			mErrorText = errorText;
		}

		public string ErrorText
		{
			get { return mErrorText; }
		}
	}
}
