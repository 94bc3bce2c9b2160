namespace Ralbevio.LannoRex.Update.Engine.Conditionals.Expressions
{
	/// <summary>
	/// A number (decimal), a string or a boolean written in the condition.
	/// </summary>
	public class ConstantValue : Expression
	{
		private readonly object mValue;

		public ConstantValue(object value)
		{
			mValue = value;
		}

		public override EvaluationResult Evaluate(EvaluationContext context)
		{
			return new EvaluationResult(mValue);
		}
	}
}
