/*
 * Turns an Exceptional and its nested errors into text in two forms. The user form walks a tree
 * with ExceptionIterator, which yields depth-tagged ExceptionDescriptor items from collection,
 * batch, loader and inner errors. FormatUser then keeps all of them, only the first, or only the
 * last, one per line, with the indent passed through Multiply by level. The debug form follows
 * only the InnerError chain and writes the type, the message and a re-indented stack trace for
 * each exception. The FormatUser, FormatDebug and FormatTarget overloads only fill in defaults and
 * funnel into these two paths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using Fax.Collections;
using Fax.ComponentModel.Design;
using Fax.Diagnostics;

namespace Fax.Text
{
    /// <summary>
    /// Contains methods to format exceptions for presentation to users and for debug logging purposes.
    /// </summary>
    public static class ExceptionFormatter
    {
        /// <summary>
        /// The default user separator and the debug line ending both fall back to the platform
        /// newline.
        /// </summary>
        static readonly string DefaultSeparator = Environment.NewLine;
        public static string DefaultUserMessageSeparator
        {
            get { return DefaultSeparator; }
        }
        /// <summary>
        /// A single bullet and a space, built anew on each get; AppendException passes it through
        /// Multiply with the descriptor's level.
        /// </summary>
        public static string DefaultUserMessageIndent
        {
            get { return new string('●', 1) + " "; }
        }

        public static string FormatUser(Exceptional exception)
        {
            return FormatUser(exception, DefaultUserMessageSeparator);
        }

        /// <summary>
        /// Yields a depth-first, pre-order walk. It gives the error itself at level, then the
        /// members of an ExceptionCollection, the members of a BatchException, the loader
        /// exceptions of a ReflectionTypeLoadException, and finally the inner error, all of them at
        /// level plus one. For A wrapping B wrapping C the output is A at 0, B at 1 and C at 2.
        /// </summary>
        static IEnumerable<ExceptionDescriptor> ExceptionIterator(Exceptional error, int level)
        {
            // A BatchException itself is never yielded, but the level still rises, so its members
            // sit one level deeper than the batch would have; a top-level batch yields its members
            // at level 1.
            if (!(error.Exception is BatchException))
            {
                yield return new ExceptionDescriptor(error, level);
            }
            ++level;
            var exceptionCollection = error.Exception as ExceptionCollection;
            if (exceptionCollection != null && exceptionCollection.Exceptions != null)
            {
                foreach (Exception inner in exceptionCollection.Exceptions)
                {
                    foreach (var descriptor in ExceptionIterator(inner, level))
                    {
                        yield return descriptor;
                    }
                }
            }
            var batch = error.Exception as BatchException;
            if (batch != null && batch.Exceptions != null)
            {
                foreach (var inner in batch.Exceptions)
                {
                    foreach (var descriptor in ExceptionIterator(inner, level))
                    {
                        yield return descriptor;
                    }
                }
            }
            var reflection = error.Exception as ReflectionTypeLoadException;
            if(reflection != null)
            {
                foreach (var inner in reflection.LoaderExceptions)
                {
                    foreach (var descriptor in ExceptionIterator(inner, level))
                    {
                        yield return descriptor;
                    }
                }
            }
            // The inner error comes after any collection or batch members, so a wrapper's children
            // appear before its inner chain.
            if (error.InnerError != null)
            {
                foreach (var descriptor in ExceptionIterator(error.InnerError, level))
                {
                    yield return descriptor;
                }
            }
        }

        /// <summary>
        /// Public entry point; the walk starts at level 0.
        /// </summary>
        public static IEnumerable<ExceptionDescriptor> ExceptionIterator(Exceptional error)
        {
            return ExceptionIterator(error, 0);
        }

        public static string FormatUser(Exceptional exception, string separator)
        {
            return FormatUser(exception, DefaultUserMessageIndent, separator);
        }

        public static string FormatUser(Exceptional exception, string indent, string lineSeparator)
        {
            return FormatUser(exception, ExceptionFormatterFilter.All, indent, lineSeparator);
        }

        public static string FormatUser(Exceptional exception, ExceptionFormatterFilter filter)
        {
            return FormatUser(exception, filter, DefaultUserMessageIndent, DefaultUserMessageSeparator);
        }

        /// <summary>
        /// Builds the user text in one pass over the walk. Outermost writes the first yielded
        /// descriptor and stops, and All writes every one. Innermost writes the current item only
        /// once MoveNext reports the end. That item is the last in walk order, the tail of the last
        /// branch, which need not be the deepest one. An empty walk, such as a top-level
        /// BatchException with no members, gives an empty string.
        /// </summary>
        public static string FormatUser(Exceptional exception, ExceptionFormatterFilter filter, string indent, string lineSeparator)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }
            if(lineSeparator == null)
            {
                throw new ArgumentNullException("lineSeparator");
            }
            var builder = new StringBuilder();
            // The enumerator is driven by hand so that Innermost can look one step ahead before it
            // decides to write.
            var iterator = ExceptionIterator(exception).GetEnumerator();
            var moveNext = iterator.MoveNext();
            while (moveNext)
            {
                var item = iterator.Current;
                if (filter == ExceptionFormatterFilter.Outermost)
                {
                    AppendException(builder, item, lineSeparator, indent);
                    break;
                }
                if (filter == ExceptionFormatterFilter.All)
                {
                    AppendException(builder, item, lineSeparator, indent);
                }
                moveNext = iterator.MoveNext();
                if (filter == ExceptionFormatterFilter.Innermost && !moveNext)
                {
                    AppendException(builder, item, lineSeparator, indent);
                    break;
                }
            }
            return builder.ToString();
        }

        static void AppendException(StringBuilder builder, ExceptionDescriptor item, string lineSeparator, string indent)
        {
            // The separator goes only between entries, so the result neither starts nor ends with
            // one.
            if (builder.Length > 0)
            {
                builder.Append(lineSeparator);
            }
            // A null indent writes messages flush left at every level.
            if (indent != null)
            {
                builder.Append(indent.Multiply(item.Level));
            }
            // Each message is trimmed, so its own leading or trailing newlines do not add to the
            // separator.
            builder.Append(item.Message.Trim());
        }

        public static string FormatDebug(Exceptional exception)
        {
            return FormatDebug(exception, 0, "\t", DefaultSeparator);
        }

        /// <summary>
        /// Follows only the InnerError chain, not collection or batch members, and indents each
        /// inner exception one level deeper than its outer one.
        /// </summary>
        public static string FormatDebug(Exceptional exception, int indentLevel, string indentString, string eol)
        {
            var builder = new StringBuilder();
            AppendException(builder, indentLevel, indentString, eol, exception, true);
            return builder.ToString();
        }
        public static string FormatTarget(Exceptional exception)
        {
            return FormatTarget(exception, DefaultSeparator);
        }

        /// <summary>
        /// Gives the same output as FormatUser with this separator, the default indent and the All
        /// filter.
        /// </summary>
        public static string FormatTarget(Exceptional exception, string separator)
        {
            return FormatUser(exception, separator);
        }
        /// <summary>
        /// Writes only the last descriptor of the walk, with the default indent and separator.
        /// </summary>
        public static string FormatInnermostUser(Exceptional exception)
        {
            return FormatUser(exception, ExceptionFormatterFilter.Innermost);
        }

        /// <summary>
        /// Writes "ErrorType: Message" and eol, then the stack trace lines at the same indent; the
        /// eol before the recursion ends the stack trace's last line, which AppendStackTrace leaves
        /// open.
        /// </summary>
        static void AppendException(StringBuilder builder, int indentLevel, string indentString, string eol, Exceptional exception, bool recurseInner)
        {
            AppendIndent(builder, indentLevel, indentString);
            builder.Append(exception.ErrorType);
            builder.Append(": ");
            builder.Append(exception.Message);
            builder.Append(eol);
            AppendStackTrace(builder, exception.StackTrace, indentLevel, indentString, eol);
            // Raised after the stack trace, so only the nested exception gets the deeper indent.
            indentLevel++;
            if (recurseInner)
            {
                if (exception.InnerError != null)
                {
                    builder.Append(eol);
                    AppendException(builder, indentLevel, indentString, eol, exception.InnerError, true);
                }
            }
        }

        /// <summary>
        /// Re-indents a stack trace string on its own; a null or empty input comes out as the
        /// placeholder line.
        /// </summary>
        public static string ReformatStackTrace(string original, int indentLevel, string indentString, string eol)
        {
            if (String.IsNullOrEmpty(original))
            {
                original = "";
            }
            var builder = new StringBuilder();
            AppendStackTrace(builder, original, indentLevel, indentString, eol);
            return builder.ToString();
        }

        /// <summary>
        /// Splits on Environment.NewLine rather than on eol, strips leading whitespace from each
        /// line, adds the indent and joins the lines with eol, with no eol after the last one. With
        /// indentLevel 1, a tab indent and eol LF, "   at A" NewLine "   at B" becomes tab "at A"
        /// LF tab "at B". A trailing newline in the input leaves one final indented empty line.
        /// </summary>
        static void AppendStackTrace(StringBuilder builder, string original, int indentLevel, string indentString, string eol)
        {
            if (String.IsNullOrEmpty(original))
            {
                original = "No stack trace available.";
            }
            var atEnd = false;
            var begin = 0;
            while (!atEnd)
            {
                // Only leading whitespace is skipped; trailing spaces on a line are kept.
                while (begin < original.Length && Char.IsWhiteSpace(original[begin]))
                {
                    begin++;
                }
                var end = original.IndexOf(Environment.NewLine, begin, StringComparison.Ordinal);
                if (end < 0)
                {
                    end = original.Length;
                    atEnd = true;
                }
                AppendIndent(builder, indentLevel, indentString);
                builder.Append(original, begin, end - begin);
                if (!atEnd)
                {
                    builder.Append(eol);
                }
                // Stepping past the newline can move begin to the string's length; IndexOf accepts
                // that start and returns -1, which gives the empty last line.
                begin = end + Environment.NewLine.Length;
            }
        }

        /// <summary>
        /// A zero or negative level appends nothing.
        /// </summary>
        static void AppendIndent(StringBuilder builder, int indentLevel, string indentString)
        {
            for (; indentLevel > 0; indentLevel--)
            {
                builder.Append(indentString);
            }
        }
    }

    /// <summary>
    /// Pairs an Exceptional with its depth from ExceptionIterator; Message reads through to the
    /// Exceptional each time and stores nothing itself.
    /// </summary>
    public class ExceptionDescriptor
    {
        public ExceptionDescriptor(Exceptional error, int level)
        {
            this.Exceptional = error;
            Level = level;
        }

        public Exceptional Exceptional { get; private set; }
        public string Message { get { return this.Exceptional.Message; } }
        public int Level { get; private set; }

        public override string ToString()
        {
            return String.Format("Level {0}: {1}", Level, Message);
        }
    }
}
