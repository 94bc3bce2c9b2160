namespace Ralbevio.LannoRex.Update.Engine.Conditionals.Expressions
{
	/// <summary>
	/// A reference to a shared property, written <c>$(Name)</c>.
	/// </summary>
	public class SharedPropertyValue : Expression
	{
		private readonly string mName;

		public SharedPropertyValue(string name)
		{
			mName = name;
		}

		public string Name
		{
			get { return mName; }
		}

		public override EvaluationResult Evaluate(EvaluationContext context)
		{
			return new EvaluationResult(context.GetSharedProperty(mName));
		}
	}
}
