/*
 * Parses a string of semicolon-separated name=value pairs into a case-sensitive dictionary that
 * callers read through DataTable. The constructor makes one pass over the text with a small state
 * machine. A token is either a run of non-whitespace characters or a double-quoted string in which
 * a backslash makes the next character literal. A pair is stored once its value ends. Pairs
 * without a usable name or without '=' are dropped, and a later duplicate name overwrites an
 * earlier one. For example, RequiresVSClosed=true; UseUac="yes please" yields
 * RequiresVSClosed="true" and UseUac="yes please".
 */
using System.Collections.Generic;
using System.Text;

namespace Ralbevio.LannoRex.Update.MakeUpdate.UI
{
    internal class MakeUpdateCustomData
    {
        /// <summary>
        /// Key names a caller can look up in DataTable; the lookup is case-sensitive because the
        /// table uses ordinal comparison.
        /// </summary>
        public const string RequiresVSClosed = "RequiresVSClosed";
        public const string UseUac = "UseUac";

        /// <summary>
        /// Before states skip whitespace and wait for a token to start, In states collect
        /// characters into the builder, and After states ignore input until the next separator.
        /// </summary>
        private enum State
        {
            BeforeName,
            InQuotedName,
            InUnquotedName,
            AfterName,
            BeforeValue,
            InQuotedValue,
            InUnquotedValue,
            AfterValue
        }

        /// <summary>
        /// Filled only by the constructor; DataTable hands out this same instance, so changes made
        /// through it affect this object.
        /// </summary>
        Dictionary<string, string> mDataTable;
        public Dictionary<string, string> DataTable
        {
            get { return mDataTable; }
        }

        public MakeUpdateCustomData(string text)
        {

            // A null text is treated like an empty one, so the loop never runs and the table stays
            // empty.
            text = text ?? string.Empty;

            // Writes go through the indexer, so a repeated name replaces the earlier value instead
            // of throwing.
            mDataTable = new Dictionary<string, string>(System.StringComparer.Ordinal);

            State state = State.BeforeName;
            // The builder is reused for every token and is cleared by setting Length to 0 when a
            // token starts.
            StringBuilder builder = new StringBuilder(32);
            // Holds the parsed name until its value is stored; while it is null or empty, nothing
            // is written to the table.
            string name = null;
            bool escape = false;
            for(int i = 0; i<text.Length; i++)
            {
                var c = text[i];

                switch(state)
                {
                    case State.BeforeName:
                    case State.BeforeValue:
                        // Both Before states share this branch because the same characters start
                        // either a name or a value; only the target state differs.
                        if(c == '"')
                        {
                            if(state == State.BeforeName)
                            {
                                state = State.InQuotedName;
                            }
                            else
                            {
                                state = State.InQuotedValue;
                            }
                            builder.Length = 0;
                            continue;
                        }
                        else if(c == '=')
                        {
                            if(state == State.BeforeName)
                            {
                                // An '=' with no name before it leaves the name empty, so the pair
                                // is never stored; "=x;a=1" yields only a.
                                name = string.Empty;
                            }
                            state = State.AfterName;
                            continue;
                        }
                        else if(c == ';')
                        {
                            if (state == State.BeforeValue)
                            {
                                // A ';' right after '=' stores an empty value, so "a=;b=1" yields
                                // a="" and b="1".
                                if(!string.IsNullOrEmpty(name))
                                {
                                    mDataTable[name] = string.Empty;
                                }
                                name = null;
                            }
                            state = State.BeforeName;
                            name = null;
                            continue;
                        }
                        else if(char.IsWhiteSpace(c))
                        {
                            continue;
                        }
                        else
                        {
                            // Any other character starts an unquoted token and becomes its first
                            // character.
                            if(state == State.BeforeName)
                            {
                                state = State.InUnquotedName;
                            }
                            else
                            {
                                state = State.InUnquotedValue;
                            }
                            builder.Length = 0;
                            builder.Append(c);
                            continue;
                        }
                    case State.InQuotedName:
                        // No escape sequences are translated: the character after a backslash is
                        // appended as-is, so \" gives a quote and \n gives n.
                        if(!escape)
                        {
                            if(c == '\\')
                            {
                                escape = true;
                                continue;
                            }
                            else if(c == '"')
                            {
                                // A quoted name may contain spaces, '=' and ';', because only an
                                // unescaped quote ends it.
                                name = builder.ToString();
                                state = State.AfterName;
                                continue;
                            }
                            else
                            {
                                builder.Append(c);
                                continue;
                            }
                        }
                        else
                        {
                            builder.Append(c);
                            escape = false;
                            continue;
                        }

                    case State.InQuotedValue:
                        if(!escape)
                        {
                            if(c == '\\')
                            {
                                escape = true;
                                continue;
                            }
                            else if(c == '"')
                            {
                                var value = builder.ToString();

                                // The value is stored only when a non-empty name precedes it; the
                                // name is cleared either way, so the value cannot be reused.
                                if (!string.IsNullOrEmpty(name))
                                {
                                    mDataTable[name] = value;
                                }
                                name = null;
                                state = State.AfterValue;
                                continue;
                            }
                            else
                            {
                                builder.Append(c);
                                continue;
                            }
                        }
                        else
                        {
                            builder.Append(c);
                            escape = false;
                            continue;

                        }
                    case State.InUnquotedName:
                        if(c == '=')
                        {
                            // '=' right after an unquoted name moves straight to the value without
                            // passing through AfterName.
                            name = builder.ToString();
                            state = State.BeforeValue;
                            continue;
                        }
                        else if(c == ';')
                        {
                            // A name ended by ';' without '=' is discarded, so "flag;a=1" stores
                            // only a.
                            state = State.BeforeName;
                            continue;
                        }
                        else if(char.IsWhiteSpace(c))
                        {
                            // Whitespace also ends the name; AfterName then waits for '=', which
                            // lets "a = b" parse as a="b".
                            name = builder.ToString();
                            state = State.AfterName;
                            continue;
                        }
                        else
                        {
                            builder.Append(c);
                            continue;
                        }

                    case State.InUnquotedValue:
                        if(c == ';')
                        {
                            var value = builder.ToString();

                            if(!string.IsNullOrEmpty(name))
                            {
                                mDataTable[name] = value;
                            }
                            name = null;
                            state = State.BeforeName;
                            continue;
                        }
                        else if(char.IsWhiteSpace(c))
                        {
                            // An unquoted value ends at the first whitespace, and AfterValue skips
                            // the rest up to ';': "a=b c;d=1" yields a="b" and d="1".
                            var value = builder.ToString();

                            if(!string.IsNullOrEmpty(name))
                            {
                                mDataTable[name] = value;
                            }
                            name = null;
                            state = State.AfterValue;
                            continue;
                        }
                        else
                        {
                            builder.Append(c);
                            continue;
                        }
                    // Everything except '=' and ';' is ignored here; ';' ends a name without '=',
                    // so it never gets a value.
                    case State.AfterName:
                        if (c == '=')
                        {
                            state = State.BeforeValue;
                        }
                        else if (c == ';')
                        {
                            name = null;
                            state = State.BeforeName;
                        }
                        continue;
                    case State.AfterValue:
                        // Text after a closing quote or after a space-ended value is ignored until
                        // ';' starts the next pair.
                        if (c == ';')
                        {
                            state = State.BeforeName;
                        }
                        continue;
                }
            }

            // Stores the last pair when the text ends without ';'. A quoted value with no closing
            // quote keeps what was collected, so a="xy gives "xy". A trailing "a=" stores an empty
            // value, and a name left in AfterName is dropped.
            if(!string.IsNullOrEmpty(name))
            {
                if(state == State.InUnquotedValue || state == State.InQuotedValue)
                {
                    var value = builder.ToString();
                    mDataTable[name] = value;
                }
                else if(state == State.BeforeValue)
                {
                    mDataTable[name] = string.Empty;
                }
            }

        }
    }
}
