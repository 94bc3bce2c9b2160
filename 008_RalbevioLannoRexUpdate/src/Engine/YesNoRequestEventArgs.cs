using System;

namespace Ralbevio.LannoRex.Update.Engine
{
	/// <summary>
	/// A yes/no question an action asks the user; <see cref="Response"/> stays null if nobody answers.
	/// </summary>
	public class YesNoRequestEventArgs : EventArgs
	{
		private readonly string mMessage;

		public YesNoRequestEventArgs(string message)
		{
			mMessage = message;
		}

		public string Message
		{
			get { return mMessage; }
		}

		public bool? Response { get; set; }
	}
}
