/*
 * Shrinks a PowerShell script by dropping comments, blank lines and indentation and collapsing
 * runs of spaces, while copying string literals, here-strings and variable substitutions
 * unchanged. MinifyScript feeds the text through a MinifyHost, a single forward cursor with an
 * output buffer, and runs a chain of line-level steps, each returning the next step or null.
 * Within a line, ProcessSubs tries the token readers in a fixed order, and the readers call one
 * another recursively for nested parentheses, braces, brackets and substitutions. Inside such
 * groups, CheckExpressionSpace turns line breaks into ';' where a statement ends and keeps a space
 * only where two tokens would otherwise merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VcLicenseManager
{
    internal static class PowerShellMinifier
    {
        /// <summary>
        /// Wraps the script as a single forward cursor plus an output buffer. Once HasEnded is
        /// set, Current reads '\0', which no reader matches.
        /// </summary>
        private class MinifyHost : IParseHost, IDisposable
        {
            private IEnumerator<char> _input;
            private StringBuilder _output;
            private bool _hasEnded;

            /// <summary>
            /// Starts in the ended state, so Current reads '\0' until Start is called.
            /// </summary>
            public MinifyHost()
            {
                _output = new StringBuilder();
                _hasEnded = true;
            }

            /// <summary>
            /// Moves onto the first character; returns false for an empty script, in which case
            /// MinifyScript leaves the output empty.
            /// </summary>
            public bool Start(string script)
            {
                _input = script.GetEnumerator();

                bool hasMoved = _input.MoveNext();
                _hasEnded = !hasMoved;

                return hasMoved;
            }

            public bool HasEnded
            {
                get
                {
                    return _hasEnded;
                }
            }

            public char Current
            {
                get
                {
                    return _hasEnded ? '\0' : _input.Current;
                }
            }

            /// <summary>
            /// Every reader advances through here; once it returns false, HasEnded is true and the
            /// reader loops stop.
            /// </summary>
            public bool MoveNext()
            {
                bool hasMoved = _input.MoveNext();
                _hasEnded = !hasMoved;

                return hasMoved;
            }

            public void Output(char c)
            {
                _output.Append(c);
            }

            public override string ToString()
            {
                return _output.ToString();
            }

            public void Dispose()
            {
                if (_input != null)
                {
                    _input.Dispose();
                    _input = null;
                }
            }
        }
        #region Parser Steps

        /// <summary>
        /// First step of the chain: skips whitespace before the first token without writing a line
        /// break of its own. When ProcessSubs consumes a token the line continues in ProcessLine; a
        /// character no reader takes is stepped over.
        /// </summary>
        private static object ProcessTopLevelStartLine(IParseHost host)
        {
            while (!host.HasEnded)
            {
                if (!char.IsWhiteSpace(host.Current))
                {
                    if (ProcessSubs(host))
                    {
                        return new Func<IParseHost, object>(ProcessLine);
                    }
                }

                host.MoveNext();
            }

            return null;
        }

        /// <summary>
        /// Entered after a line break: skips indentation and blank lines and writes one CRLF only
        /// when another non-whitespace character turns up, so trailing blank lines vanish. For
        /// example, "a", two line breaks, four spaces and "b" become "a", CRLF, "b".
        /// </summary>
        private static object ProcessStartLine(IParseHost host)
        {
            while (!host.HasEnded)
            {
                if (!char.IsWhiteSpace(host.Current))
                {
                    host.Output('\r');
                    host.Output('\n');

                    if (ProcessSubs(host))
                    {
                        return new Func<IParseHost, object>(ProcessLine);
                    }
                }

                host.MoveNext();
            }

            return null;
        }

        /// <summary>
        /// Copies the tokens of one line through ProcessSubs. A line break hands over to
        /// ProcessStartLine and other whitespace to ProcessLineSpace, except that whitespace as the
        /// very last character is written and ends the chain. If no reader takes a character, the
        /// chain stops here.
        /// </summary>
        private static object ProcessLine(IParseHost host)
        {
            while (!host.HasEnded)
            {
                char current = host.Current;
                if (current == '\r' || current == '\n')
                {
                    if (host.MoveNext())
                    {
                        return new Func<IParseHost, object>(ProcessStartLine);
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (char.IsWhiteSpace(current))
                {
                    if (host.MoveNext())
                    {
                        return new Func<IParseHost, object>(ProcessLineSpace);
                    }

                    host.Output(current);
                    return null;
                }
                else
                {
                    if (!ProcessSubs(host))
                    {
                        return null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Collapses a run of spaces and tabs to one space, written only once the next token is
        /// found, so spaces before a line break are dropped; "a", a space, a tab, a space and "b"
        /// become "a b".
        /// </summary>
        private static object ProcessLineSpace(IParseHost host)
        {
            while (!host.HasEnded)
            {
                char current = host.Current;
                if (current == '\r' || current == '\n')
                {
                    if (host.MoveNext())
                    {
                        return new Func<IParseHost, object>(ProcessStartLine);
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (char.IsWhiteSpace(current))
                {
                    host.MoveNext();
                }
                else
                {
                    host.Output(' ');
                    if (!ProcessSubs(host))
                    {
                        break;
                    }

                    return new Func<IParseHost, object>(ProcessLine);
                }
            }

            return null;
        }

        /// <summary>
        /// Runs the steps as a loop instead of recursion: each step returns the next as an object,
        /// since a delegate type cannot name itself as its own return type, and null ends the run.
        /// </summary>
        private static void ProcessChain(IParseHost host, Func<IParseHost, object> first)
        {
            if (first == null)
            {
                return;
            }

            var handler = first;
            do
            {
                handler = (Func<IParseHost, object>)handler(host);
            }
            while (handler != null);
        }

        /// <summary>
        /// Tries the readers at the current character and reports whether one consumed it. Comments
        /// come first, and ReadText is last because it stops at every character the earlier readers
        /// start on; the char-returning readers use ' ' to mean nothing was read.
        /// </summary>
        private static bool ProcessSubs(IParseHost host)
        {
            return CheckComment(host)
                || ReadSubstitution(host) != ' '
                || CheckSingleQuote(host)
                || CheckDoubleQuote(host)
                || ReadSplat(host) != ' '
                || CheckBrace(host)
                || CheckBracket(host)
                || CheckCurlyBrace(host)
                || ReadText(host) != ' ';
        }

        /// <summary>
        /// Copies a '$' token: the name runs until whitespace, a quote or a closing bracket, and a
        /// '(', '{' or '[' met along the way is copied as a whole group and ends the token, as in
        /// "$(Get-Date)" or "$a[0]". Returns the last character written, which CheckGroup keeps as
        /// previous, or ' ' when the current character is not '$'.
        /// </summary>
        private static char ReadSubstitution(IParseHost host)
        {
            if (!CheckAndOutput(host, '$'))
            {
                return ' ';
            }

            char lastOutput = '$';
            while (!host.HasEnded)
            {
                char current = host.Current;

                if (CheckBrace(host))
                {
                    lastOutput = ')';
                    break;
                }
                else if (CheckCurlyBrace(host))
                {
                    lastOutput = '}';
                    break;
                }
                else if (CheckBracket(host))
                {
                    lastOutput = ']';
                    break;
                }
                else if (char.IsWhiteSpace(current) || current == '"' || current == '\''
                     || current == ')' || current == '}' || current == ']')
                {
                    break;
                }
                else
                {
                    host.Output(current);
                    lastOutput = current;
                    host.MoveNext();
                }
            }

            return lastOutput;
        }

        /// <summary>
        /// The result is false both when nothing matched and when the matched character was the
        /// script's last one, which is still written.
        /// </summary>
        private static bool CheckAndOutput(IParseHost host, params char[] chars)
        {
            if (!chars.Any(c => c == host.Current))
            {
                return false;
            }

            host.Output(host.Current);
            return host.MoveNext();
        }

        /// <summary>
        /// Copies a single-quoted string unchanged, treating a doubled quote as an escaped one: in
        /// 'it''s' the second quote is followed by a third, so both are written and copying
        /// continues until the quote after s. Returns true once the opening quote is taken, even if
        /// the string never closes.
        /// </summary>
        private static bool CheckSingleQuote(IParseHost host)
        {
            if (CheckAndOutput(host, '\''))
            {
                while (!host.HasEnded)
                {
                    char current = host.Current;

                    if (current == '\'')
                    {
                        host.Output(current);

                        if (!host.MoveNext())
                        {
                            // string is at the end somehow, break
                            break;
                        }

                        current = host.Current;
                        if (current != '\'')
                        {
                            // if output at end of loop, this is skipped
                            break;
                        }
                    }

                    host.Output(current);
                    host.MoveNext();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies a double-quoted string unchanged. A backtick and the character after it are
        /// copied together, so an escaped quote does not close the string, and '$' goes through
        /// ReadSubstitution, so the inner quotes of "$("x")" are read inside the subexpression and
        /// do not end the outer string.
        /// </summary>
        private static bool CheckDoubleQuote(IParseHost host)
        {
            if (CheckAndOutput(host, '\"'))
            {
                while (!host.HasEnded)
                {
                    char current = host.Current;

                    if (current == '`')
                    {
                        host.Output(current);

                        if (!host.MoveNext())
                        {
                            break;
                        }

                        current = host.Current;
                    }
                    else if (current == '\"')
                    {
                        host.Output(current);
                        host.MoveNext();
                        break;
                    }
                    else if (ReadSubstitution(host) != ' ')
                    {
                        continue;
                    }

                    host.Output(current);
                    host.MoveNext();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles tokens starting with '@': a here-string in either quote style, an array @(...),
        /// a hashtable @{...}, or else plain text such as a splatted name. Returns the last
        /// character written, or ' ' when the current character is not '@'.
        /// </summary>
        private static char ReadSplat(IParseHost host)
        {
            if (!CheckAndOutput(host, '@'))
            {
                return ' ';
            }

            char current = host.Current;
            char lastOutput = '@';

            if (current == '"' || host.Current == '\'')
            {
                char quote = current;
                host.Output(current);

                if (host.MoveNext())
                {
                    // newLine records that the character just copied was a line break; the
                    // here-string ends only at a quote that starts a line and is followed by '@'.
                    bool newLine = false;
                    while (!host.HasEnded)
                    {
                        current = host.Current;
                        // Only double-quoted here-strings honour backticks and substitutions;
                        // single-quoted ones are copied literally.
                        if (quote == '"')
                        {
                            if (current == '`')
                            {
                                host.Output(current);
                                if (!host.MoveNext())
                                {
                                    lastOutput = current;
                                    break;
                                }

                                current = host.Current;
                            }
                            else if (ReadSubstitution(host) != ' ')
                            {
                                newLine = false;
                                continue;
                            }
                        }

                        // A quote at a line start that is not followed by '@' is written, and the
                        // character after it falls through to the ordinary copy below.
                        if (newLine && current == quote)
                        {
                            host.Output(current);
                            if (!host.MoveNext())
                            {
                                lastOutput = current;
                                break;
                            }

                            current = host.Current;
                            if (current == '@')
                            {
                                host.Output(host.Current);
                                host.MoveNext();
                                lastOutput = '@';
                                break;
                            }
                        }

                        if (current == '\n' || current == '\r')
                        {
                            newLine = true;
                        }
                        else
                        {
                            newLine = false;
                        }

                        host.Output(current);
                        host.MoveNext();
                    }
                }
            }
            else if (CheckBrace(host))
            {
                lastOutput = ')';
            }
            else if (CheckCurlyBrace(host))
            {
                lastOutput = '}';
            }
            else
            {
                lastOutput = ReadText(host);
            }

            return lastOutput;
        }

        private static bool CheckBrace(IParseHost host)
        {
            return CheckGroup(host, '(', ')');
        }

        private static bool CheckCurlyBrace(IParseHost host)
        {
            return CheckGroup(host, '{', '}');
        }

        private static bool CheckBracket(IParseHost host)
        {
            return CheckGroup(host, '[', ']');
        }

        /// <summary>
        /// Copies a bracketed group with its nested groups, strings, substitutions and splats up to
        /// the matching close character. previous holds the last significant character written,
        /// which CheckExpressionSpace uses to turn whitespace into ';', a space or nothing. Returns
        /// true once the opening character is taken, even if the group never closes.
        /// </summary>
        private static bool CheckGroup(IParseHost host, char open, char close)
        {
            if (!CheckAndOutput(host, open))
            {
                return false;
            }

            char previous = ' ';
            while (!host.HasEnded)
            {
                char current = host.Current;

                if (current == close)
                {
                    host.Output(current);
                    host.MoveNext();
                    break;
                }
                else if (!CheckExpressionSpace(host, previous))
                {
                    // A comment is skipped up to its line break, which then ends the statement.
                    if (CheckComment(host))
                    {
                        continue;
                    }

                    if (CheckSingleQuote(host))
                    {
                        previous = '\'';
                        continue;
                    }

                    if (CheckDoubleQuote(host))
                    {
                        previous = '"';
                        continue;
                    }

                    if (CheckBrace(host))
                    {
                        previous = ')';
                        continue;
                    }

                    if (CheckCurlyBrace(host))
                    {
                        previous = '}';
                        continue;
                    }

                    if (CheckBracket(host))
                    {
                        previous = ']';
                        continue;
                    }

                    var next = ReadSubstitution(host);
                    if (next != ' ')
                    {
                        previous = next;
                        continue;
                    }

                    next = ReadSplat(host);
                    if (next != ' ')
                    {
                        previous = next;
                        continue;
                    }

                    next = ReadText(host);
                    if (next != ' ')
                    {
                        previous = next;
                        continue;
                    }

                    // Reached by a character no reader takes, such as a ')' inside braces, which
                    // is copied alone and becomes previous.
                    host.Output(current);
                    previous = current;
                    host.MoveNext();
                }
            }

            return true;
        }

        /// <summary>
        /// Copies a run of ordinary characters, operators included, up to whitespace or any
        /// character another reader starts or ends on, and returns the last one copied, or ' ' when
        /// the run is empty.
        /// </summary>
        private static char ReadText(IParseHost host)
        {
            char previous = ' ';
            while (!host.HasEnded)
            {
                char current = host.Current;
                if (char.IsWhiteSpace(current) || current == '#' || current == '$'
                     || current == '\'' || current == '"' || current == '@'
                     || current == '(' || current == ')'
                     || current == '{' || current == '}'
                     || current == '[' || current == ']')
                {
                    break;
                }

                host.Output(current);
                previous = current;
                host.MoveNext();
            }

            return previous;
        }

        /// <summary>
        /// Consumes a whitespace run inside a group and returns true, or returns false without
        /// moving when the current character is not whitespace. A run holding a line feed writes at
        /// most one ';' and no space, so "{a", a line break, two spaces and "b}" become "{a;b}". A
        /// run without one writes a single space only where dropping it would merge two tokens.
        /// </summary>
        private static bool CheckExpressionSpace(IParseHost host, char previous)
        {
            if (!char.IsWhiteSpace(host.Current))
            {
                return false;
            }

            bool onlyNewlines = true;
            // A line that ends in a comma or a pipe goes on to the next one.
            bool needsTerminator = previous != ' ' && previous != ';' && previous != ',' && previous != '|';
            while (!host.HasEnded)
            {
                char current = host.Current;
                if (current == '\n')
                {
                    if (needsTerminator)
                    {
                        host.Output(';');
                        needsTerminator = false;
                    }

                    onlyNewlines = false;
                    if (host.MoveNext())
                    {
                        continue;
                    }

                    break;
                }

                if (char.IsWhiteSpace(current))
                {
                    host.MoveNext();
                    continue;
                }

                if (!onlyNewlines)
                {
                    break;
                }

                // After a word or closing quote, a space is kept before a word, variable,
                // parameter or operator, as in "$a -eq 1"; before '=' it is dropped, so "$a = 1"
                // becomes "$a=1".
                if (char.IsLetterOrDigit(previous) || previous == '_' || previous == '\'' || previous == '"')
                {
                    if (!char.IsLetterOrDigit(current) && current != '_' && current != '$' && current != '@' && current != '-' && current != '+' && current != '\'' && current != '"' && current != '/'
                        && current != '*' && current != '?' && current != '.' && current != '\\' && current != '~')
                    {
                        break;
                    }

                    host.Output(' ');
                    break;
                }

                // After '-' or '+', a space survives only before the same sign or '=', so "$a -
                // -1" does not become "$a--1".
                if (previous == '-')
                {
                    if (current != '-' && current != '=')
                    {
                        break;
                    }

                    host.Output(' ');
                    break;
                }

                if (previous == '+')
                {
                    if (current != '+' && current != '=')
                    {
                        break;
                    }

                    host.Output(' ');
                    break;
                }

                // After '/', '*' or '%', a space is kept only before '=', so the two do not fuse
                // into an operator such as "/=".
                if (previous == '/' || previous == '*' || previous == '%')
                {
                    if (current != '=')
                    {
                        break;
                    }

                    host.Output(' ');
                    break;
                }

                break;
            }

            return true;
        }
        /// <summary>
        /// Skips from '#' to the end of the line, leaving the line break to the caller, so the
        /// statements before and after stay apart. Nothing is written. A '#' as the last character
        /// is left to other readers.
        /// </summary>
        private static bool CheckComment(IParseHost host)
        {
            if (host.Current != '#')
            {
                return false;
            }

            if (!host.MoveNext())
            {
                return false;
            }

            while (!host.HasEnded)
            {
                char current = host.Current;
                if (current == '\r' || current == '\n')
                {
                    break;
                }

                host.MoveNext();
            }

            return true;
        }

        #endregion

        /// <summary>
        /// An empty script gives an empty string; the output is read before the host is disposed.
        /// </summary>
        public static string MinifyScript(string script)
        {
            using (var host = new MinifyHost())
            {
                if (host.Start(script))
                {
                    ProcessChain(host, ProcessTopLevelStartLine);
                }

                return host.ToString();
            }
        }
    }
}
