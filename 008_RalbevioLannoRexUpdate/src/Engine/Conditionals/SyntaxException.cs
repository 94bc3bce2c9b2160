using System;

namespace Ralbevio.LannoRex.Update.Engine.Conditionals
{
	/// <summary>
	/// A condition that cannot be parsed; <see cref="Position"/> tells where in the text.
	/// </summary>
	[Serializable]
	public class SyntaxException : Exception
	{
		private readonly TextPosition mPosition;

		public SyntaxException(string message, TextPosition position)
			: base(message)
		{
			mPosition = position;
		}

		protected SyntaxException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public TextPosition Position
		{
			get { return mPosition; }
		}
	}

	/// <summary>
	/// A place in the text of a condition: <see cref="Column"/> is the offset of the character from the start.
	/// </summary>
	[Serializable]
	public struct TextPosition
	{
		private readonly int mColumn;

		public TextPosition(int column)
		{
			mColumn = column;
		}

		public int Column
		{
			get { return mColumn; }
		}
	}
}
