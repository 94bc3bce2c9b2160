/*
 * Parses a condition by recursive descent, one method per binding level. Build reads the first
 * token into the shared ParsingContext.Current. Each level then calls the next tighter one and
 * loops on its own operator, so chains of || and && build left-nested OperatorExpression nodes.
 * Every parse method starts with Current on its first token and returns with Current on the first
 * token it did not consume; parseValue keeps this rule by reading one more token after each value
 * or closing parenthesis.
 */
using System.Globalization;
using Ralbevio.LannoRex.Update.Engine.Conditionals.Expressions;

namespace Ralbevio.LannoRex.Update.Engine.Conditionals
{
	/// <summary>
	/// Builds the expression tree of a condition. From the loosest binding: <c>or</c> (<c>||</c>),
	/// <c>and</c> (<c>&amp;&amp;</c>), <c>not</c> (<c>!</c>), one comparison (<c>== != &lt; &lt;= &gt; &gt;=</c>),
	/// then a value or a condition in parentheses. Empty text gives no expression (null).
	/// </summary>
	public static class ExpressionBuilder
	{
		private static readonly string[] mComparisons = { "==", "!=", "<", "<=", ">", ">=" };

		public static Expression Build(ParsingContext context, Tokenizer tokenizer)
		{
			context.Current = tokenizer.Read();
			if (context.Current.Kind == TokenKind.End)
				return null;

			Expression expression = parseOr(context, tokenizer);
			// Any token left over after the top-level parse, such as a stray ")", is an error
			// instead of being ignored.
			if (context.Current.Kind != TokenKind.End)
				throw unexpected(context.Current);
			return expression;
		}

		private static Expression parseOr(ParsingContext context, Tokenizer tokenizer)
		{
			Expression left = parseAnd(context, tokenizer);
			while (isOperator(context.Current, "||"))
			{
				context.Current = tokenizer.Read();
				// The loop makes chains left-associative: "a || b || c" builds ((a || b) || c).
				left = new OperatorExpression("||", left, parseAnd(context, tokenizer));
			}
			return left;
		}

		private static Expression parseAnd(ParsingContext context, Tokenizer tokenizer)
		{
			Expression left = parseNot(context, tokenizer);
			while (isOperator(context.Current, "&&"))
			{
				context.Current = tokenizer.Read();
				left = new OperatorExpression("&&", left, parseNot(context, tokenizer));
			}
			return left;
		}

		private static Expression parseNot(ParsingContext context, Tokenizer tokenizer)
		{
			if (isOperator(context.Current, "!"))
			{
				context.Current = tokenizer.Read();
				// Recursing into parseNot allows "not not x". The null left side is what Children
				// and Evaluate treat as the unary form.
				return new OperatorExpression("!", null, parseNot(context, tokenizer));
			}

			Expression left = parseValue(context, tokenizer);
			Token token = context.Current;
			// At most one comparison is taken, and it binds tighter than "!": "!a == b" is !(a ==
			// b). In "1 < 2 < 3", 1 < 2 is built and Current is left on the second "<". No caller
			// loop accepts it, so Build throws Unexpected "<".
			if (token.Kind == TokenKind.Operator && System.Array.IndexOf(mComparisons, token.Value) >= 0)
			{
				context.Current = tokenizer.Read();
				return new OperatorExpression((string)token.Value, left, parseValue(context, tokenizer));
			}
			return left;
		}

		private static Expression parseValue(ParsingContext context, Tokenizer tokenizer)
		{
			Token token = context.Current;
			Expression value;
			switch (token.Kind)
			{
				case TokenKind.Number:
				case TokenKind.String:
				case TokenKind.Boolean:
					value = new ConstantValue(token.Value);
					break;
				case TokenKind.SharedProperty:
					value = new SharedPropertyValue((string)token.Value);
					break;
				case TokenKind.OpenParenthesis:
					context.Current = tokenizer.Read();
					value = parseOr(context, tokenizer);
					// parseOr stops at the first token it cannot use, so a well-formed group
					// leaves Current on ")".
					if (context.Current.Kind != TokenKind.CloseParenthesis)
						throw (context.Current.Kind == TokenKind.End) ? new SyntaxException("A closing parenthesis is missing.", context.Current.Position) : unexpected(context.Current);
					break;
				default:
					throw (token.Kind == TokenKind.End) ? new SyntaxException("The condition ends where a value is expected.", token.Position) : unexpected(token);
			}
			// This steps past the value, or past the ")" of a group, so callers see the following
			// token.
			context.Current = tokenizer.Read();
			return value;
		}

		private static bool isOperator(Token token, string op)
		{
			return token.Kind == TokenKind.Operator && (string)token.Value == op;
		}

		private static SyntaxException unexpected(Token token)
		{
			// Text is the raw source slice, so the message shows what was written, such as "AND"
			// or a string with its quotes.
			return new SyntaxException(string.Format(CultureInfo.CurrentCulture, "Unexpected \"{0}\".", token.Text), token.Position);
		}
	}
}
