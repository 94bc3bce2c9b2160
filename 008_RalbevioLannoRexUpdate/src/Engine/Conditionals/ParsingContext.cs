namespace Ralbevio.LannoRex.Update.Engine.Conditionals
{
	/// <summary>
	/// The state of one parse: the token that <see cref="ExpressionBuilder"/> looks at next.
	/// </summary>
	public class ParsingContext
	{
		internal Token Current;
	}
}
