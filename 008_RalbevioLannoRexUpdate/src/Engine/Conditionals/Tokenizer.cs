/*
 * Turns condition text into tokens, one per call to Read, moving forward only; a Tokenizer
 * therefore serves a single parse. Read skips whitespace and records the start offset as the
 * token's Position. It chooses a branch by the first character and moves mIndex past the token.
 * Finally it sets Text to the consumed slice. Aliases become one form: "=" becomes "==", "<>"
 * becomes "!=", and the words and, or and not become "&&", "||" and "!". ExpressionBuilder
 * therefore only checks for those forms.
 */
using System;
using System.Globalization;

namespace Ralbevio.LannoRex.Update.Engine.Conditionals
{
	internal enum TokenKind
	{
		/// <summary>
		/// End is the first member, so a new Token, whose Kind is left at its default, is an End
		/// token.
		/// </summary>
		End,
		Number,
		String,
		Boolean,
		SharedProperty,
		Operator,
		OpenParenthesis,
		CloseParenthesis
	}

	internal sealed class Token
	{
		public TokenKind Kind;
		public string Text;
		public object Value;
		public TextPosition Position;
	}

	/// <summary>
	/// Splits the text of a condition into tokens: numbers (<c>12</c>, <c>-1.5</c>), strings in double or
	/// single quotes (a doubled quote stands for itself), <c>true</c> and <c>false</c>, shared-property
	/// references <c>$(Name)</c>, the operators <c>== = != &lt;&gt; &lt; &lt;= &gt; &gt;= ! &amp;&amp; ||</c>,
	/// the words <c>and</c>, <c>or</c> and <c>not</c> (in any case), and parentheses.
	/// </summary>
	public class Tokenizer
	{
		/// <summary>
		/// Two-character operators come before their one-character prefixes. Otherwise "&lt;="
		/// would be read as "&lt;" followed by "=", and "&lt;&gt;" as "&lt;" followed by "&gt;".
		/// </summary>
		private static readonly string[] mOperators = { "==", "!=", "<>", "<=", ">=", "&&", "||", "=", "<", ">", "!" };
		private readonly string mText;
		private int mIndex;

		public Tokenizer(string text)
		{
			mText = text ?? string.Empty;
		}

		internal Token Read()
		{
			while (mIndex < mText.Length && char.IsWhiteSpace(mText[mIndex]))
				mIndex++;

			Token token = new Token { Position = new TextPosition(mIndex) };
			if (mIndex >= mText.Length)
				return token;

			char c = mText[mIndex];
			int start = mIndex;
			if (c == '(' || c == ')')
			{
				mIndex++;
				token.Kind = (c == '(') ? TokenKind.OpenParenthesis : TokenKind.CloseParenthesis;
			}
			else if (c == '$' && mIndex + 1 < mText.Length && mText[mIndex + 1] == '(')
			{
				// The name runs up to the first ")" and is trimmed, so "$( Ver )" gives "Ver".
				// "$()", "$( )" or a missing ")" throws.
				int end = mText.IndexOf(')', mIndex);
				string name = (end < 0) ? string.Empty : mText.Substring(mIndex + 2, end - mIndex - 2).Trim();
				if (name.Length == 0)
					throw new SyntaxException("A shared property reference needs a name and a closing parenthesis: $(Name).", token.Position);
				mIndex = end + 1;
				token.Kind = TokenKind.SharedProperty;
				token.Value = name;
			}
			else if (c == '"' || c == '\'')
			{
				System.Text.StringBuilder value = new System.Text.StringBuilder();
				while (true)
				{
					mIndex++;
					if (mIndex >= mText.Length)
						throw new SyntaxException("The string is not closed.", token.Position);
					// A doubled quote of the opening kind adds one quote: 'it''s' gives it's. The
					// other quote kind needs no doubling: "it's".
					if (mText[mIndex] == c)
					{
						if (mIndex + 1 < mText.Length && mText[mIndex + 1] == c)
							mIndex++;
						else
							break;
					}
					value.Append(mText[mIndex]);
				}
				// This steps past the closing quote.
				mIndex++;
				token.Kind = TokenKind.String;
				token.Value = value.ToString();
			}
			else if (char.IsDigit(c) || ((c == '-' || c == '.') && mIndex + 1 < mText.Length && char.IsDigit(mText[mIndex + 1])))
			{
				// A leading "-" or "." counts only when a digit follows directly, so "-1.5" is one
				// token while "- 1" fails on "-". The scan takes any run of digits and dots, so
				// "1.2.3" is read as one token and then rejected by TryParse.
				mIndex++;
				while (mIndex < mText.Length && (char.IsDigit(mText[mIndex]) || mText[mIndex] == '.'))
					mIndex++;
				decimal number;
				if (!decimal.TryParse(mText.Substring(start, mIndex - start), NumberStyles.Number, CultureInfo.InvariantCulture, out number))
					throw new SyntaxException(string.Format(CultureInfo.CurrentCulture, "\"{0}\" is not a number.", mText.Substring(start, mIndex - start)), token.Position);
				token.Kind = TokenKind.Number;
				token.Value = number;
			}
			else if (char.IsLetter(c))
			{
				// Words take letters and digits, so "true1" is an unknown word rather than true
				// followed by 1. Lowercasing makes "AND" and "True" work.
				while (mIndex < mText.Length && char.IsLetterOrDigit(mText[mIndex]))
					mIndex++;
				string word = mText.Substring(start, mIndex - start).ToLowerInvariant();
				switch (word)
				{
					case "true":
					case "false":
						token.Kind = TokenKind.Boolean;
						token.Value = (word == "true");
						break;
					case "and":
					case "or":
					case "not":
						token.Kind = TokenKind.Operator;
						token.Value = (word == "and") ? "&&" : (word == "or") ? "||" : "!";
						break;
					default:
						throw new SyntaxException(string.Format(CultureInfo.CurrentCulture, "Unknown word \"{0}\"; shared properties are written $(Name) and text in quotes.", mText.Substring(start, mIndex - start)), token.Position);
				}
			}
			else
			{
				foreach (string op in mOperators)
				{
					// This checks whether the operator's characters appear at mIndex. The first
					// operator in mOperators order that matches wins.
					if (string.CompareOrdinal(mText, mIndex, op, 0, op.Length) == 0)
					{
						mIndex += op.Length;
						token.Kind = TokenKind.Operator;
						token.Value = (op == "=") ? "==" : (op == "<>") ? "!=" : op;
						break;
					}
				}
				if (token.Kind != TokenKind.Operator)
					throw new SyntaxException(string.Format(CultureInfo.CurrentCulture, "Unexpected character '{0}'.", c), token.Position);
			}

			// Text keeps the source exactly as written, including quotes and case, for error
			// messages. An End token returns earlier, so its Text stays null.
			token.Text = mText.Substring(start, mIndex - start);
			return token;
		}
	}
}
