using System.Collections.Generic;

namespace Ralbevio.LannoRex.Update.Engine.Conditionals.Expressions
{
	/// <summary>
	/// A node of a parsed condition.
	/// </summary>
	public abstract class Expression
	{
		public abstract EvaluationResult Evaluate(EvaluationContext context);

		/// <summary>
		/// Every node of type T in this tree, this one included, left to right.
		/// </summary>
		public List<T> GetExpressionItems<T>() where T : Expression
		{
			List<T> items = new List<T>();
			collect(items);
			return items;
		}

		internal virtual IEnumerable<Expression> Children
		{
			get { return new Expression[0]; }
		}

		private void collect<T>(List<T> items) where T : Expression
		{
			T item = this as T;
			if (item != null)
				items.Add(item);
			foreach (Expression child in Children)
				child.collect(items);
		}
	}
}
