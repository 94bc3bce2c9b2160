/*
 * Evaluates one node of a parsed condition. The logical operators read their children through
 * IsTrue, using C#'s short-circuit: when the left side decides "||" or "&&", the right side is
 * never evaluated, and a value on that side that would throw in IsTrue raises no error. A
 * comparison first reduces both sides to one order number (negative, zero or positive), then maps
 * that number to the operator's result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.Engine.Conditionals.Expressions
{
	/// <summary>
	/// <c>||</c>, <c>&amp;&amp;</c>, <c>!</c> (no left side) or a comparison. Two numbers (or text that
	/// reads as numbers) compare as numbers; a boolean or a value that is not set (null) only for
	/// equality; anything else as text ignoring case.
	/// </summary>
	public class OperatorExpression : Expression
	{
		private readonly string mOperator;
		private readonly Expression mLeft;
		private readonly Expression mRight;

		public OperatorExpression(string op, Expression left, Expression right)
		{
			mOperator = op;
			mLeft = left;
			mRight = right;
		}

		internal override IEnumerable<Expression> Children
		{
			// For "!" only the right side is a child. This keeps GetExpressionItems from visiting
			// a null left side.
			get { return (mLeft == null) ? new Expression[] { mRight } : new Expression[] { mLeft, mRight }; }
		}

		public override EvaluationResult Evaluate(EvaluationContext context)
		{
			switch (mOperator)
			{
				case "||":
					return new EvaluationResult(mLeft.Evaluate(context).IsTrue || mRight.Evaluate(context).IsTrue);
				case "&&":
					return new EvaluationResult(mLeft.Evaluate(context).IsTrue && mRight.Evaluate(context).IsTrue);
				case "!":
					return new EvaluationResult(!mRight.Evaluate(context).IsTrue);
			}

			object a = mLeft.Evaluate(context).Value;
			object b = mRight.Evaluate(context).Value;
			bool equalityOnly = (mOperator == "==" || mOperator == "!=");
			decimal x, y;
			bool p, q;
			bool aIsBoolean = EvaluationResult.TryGetBoolean(a, out p);
			bool bIsBoolean = EvaluationResult.TryGetBoolean(b, out q);
			int order;
			// Numbers win first, and text that reads as a number counts as one. So "10" > 9
			// compares 10 with 9 and is true, where a text comparison would put "10" before "9".
			if (EvaluationResult.TryGetNumber(a, out x) && EvaluationResult.TryGetNumber(b, out y))
			{
				order = x.CompareTo(y);
			}
			else if (aIsBoolean || bIsBoolean || a == null || b == null)
			{
				if (!equalityOnly)
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "\"{0}\" and \"{1}\" can only be compared with == or !=.", a, b));
				// Two booleans are equal when their values match. A boolean against anything else,
				// or null against a non-null value, is always unequal (order 1). Two nulls are
				// equal.
				order = (aIsBoolean && bIsBoolean) ? ((p == q) ? 0 : 1) : ((a == null && b == null) ? 0 : 1);
			}
			else
			{
				// Text comparison ignores case, so "Abc" == "aBC" is true. Values of other types
				// are first turned into text with the invariant culture.
				order = string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
			}

			switch (mOperator)
			{
				case "==": return new EvaluationResult(order == 0);
				case "!=": return new EvaluationResult(order != 0);
				case "<": return new EvaluationResult(order < 0);
				case "<=": return new EvaluationResult(order <= 0);
				case ">": return new EvaluationResult(order > 0);
				// The default branch handles ">=", the last comparison operator.
				default: return new EvaluationResult(order >= 0);
			}
		}
	}
}
