using Fax.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;

namespace Fax.Text
{
    using System;
    using System.Text;

    /// <summary>
    /// Text formatting extensions for <see cref="Exception"/> types.
    /// </summary>

    public static class ExceptionFormatter
    {
        static readonly string DefaultSeparator = Environment.NewLine;

        /// <summary>
        /// Gets string that seperates exceptions when formatted for the user.
        /// </summary>

        public static string DefaultUserMessageSeparator
        {
            get { return DefaultSeparator; }
        }

        /// <summary>
        /// Gets string used at the start of each sequential exception when layout
        /// is done over multiple lines.
        /// </summary>

        public static string DefaultUserMessageIndent
        {
            get { return new string('●', 1) + ' '; }
        }

        /// <summary>
        /// Formats error message of the given <see cref="Exception"/> object into a 
        /// user-friendly form.
        /// </summary>

        public static string FormatUser(Exceptional exception)
        {
            return FormatUser(exception, DefaultUserMessageSeparator);
        }

        /// <summary>
        /// Yields the error itself at the given level, then everything nested under it at level +
        /// 1, depth first, so callers see parents before their children.
        /// </summary>
        private static IEnumerable<ExceptionDescriptor> ExceptionIterator(Exceptional error, int level)
        {
            // A BatchException acts only as a container: it is not yielded itself, but its
            // children are still yielded one level deeper than it would have been.
            if (!(error.Exception is BatchException))
            {
                yield return new ExceptionDescriptor(error,level);
            }

            level++;

            #region ExceptionCollection

            var exceptionCollection = error.Exception as ExceptionCollection;

            if (exceptionCollection != null && exceptionCollection.Exceptions != null)
            {
                foreach (Exception innererror in exceptionCollection.Exceptions)
                {
                    // Each nested Exception is cast to Exceptional, so this relies on a conversion
                    // from Exception to Exceptional being defined.
                    foreach (var descriptor in ExceptionIterator((Exceptional)innererror, level))
                    { 
                        yield return descriptor;
                    }
                }  
            }
            #endregion

            #region BatchException

            var batchException = error.Exception as BatchException;

            if (batchException != null && batchException.Exceptions != null)
            {
                foreach (var innererror in batchException.Exceptions)
                {
                    foreach (var descriptor in ExceptionIterator((Exceptional)innererror, level))
                    {
                        yield return descriptor;
                    }
                }
            }
            #endregion

            #region    TypeLoaderException
            var typeLoadException = error.Exception as ReflectionTypeLoadException;

            // LoaderExceptions are treated as children, so a type-load failure lists every failing
            // type and not only the wrapper.
            if (typeLoadException != null )
            {
                foreach (var ex in typeLoadException.LoaderExceptions)
                {
                    foreach (var innerException in ExceptionIterator((Exceptional)ex, level))
                    {
                        yield return innerException;
                    }
                }
            }
            #endregion


            // The inner error is walked after the collection children, so it appears at the same
            // level as them.
            if (error.InnerError != null)
            {
                foreach (var descriptor in ExceptionIterator(error.InnerError,level))
                {
                    yield return descriptor;
                }
            }
        }

        /// <summary>
        /// Enumerates the given error together with all of its nested errors
        /// and their nesting levels.
        /// </summary>
        /// <param name="error">The error to enumerate</param>
        public static IEnumerable<ExceptionDescriptor> ExceptionIterator(Exceptional error)
        {
            return ExceptionIterator(error,0);           
        }

        /// <summary>
        /// Formats error message of the given <see cref="Exception"/> object into a 
        /// user-friendly form using a starting indent and specific line- and inner message
        /// separator.
        /// </summary>

        public static string FormatUser(Exceptional exception, string separator)
        {
            return FormatUser(exception, DefaultUserMessageIndent, separator);
        }

        /// <summary>
        /// Formats error message of the given <see cref="Exception"/> object into a 
        /// user-friendly form using a specific starting indent, line separator, 
        /// and inner message separator.
        /// </summary>

        public static string FormatUser(Exceptional exception, string indent, string lineSeparator)
        {
            return FormatUser(exception, ExceptionFormatterFilter.All, indent, lineSeparator);
        }

        public static string FormatUser(Exceptional exception, ExceptionFormatterFilter filter)
        {
            return FormatUser(exception, filter, DefaultUserMessageIndent, DefaultUserMessageSeparator);
        }

        /// <summary>
        /// Filter rules: Outermost appends only the first descriptor, Innermost only the last one
        /// enumerated, and All appends every one. Any other filter value produces an empty string.
        /// </summary>
        public static string FormatUser(Exceptional exception, ExceptionFormatterFilter filter, string indent, string lineSeparator)
        {
            // The indent can be null, which means no indenting

            if (exception == null)
                throw new ArgumentNullException("exception");

            if (lineSeparator == null)
                throw new ArgumentNullException("lineSeparator");

            var builder = new StringBuilder();

            var errorEnumerator = ExceptionIterator(exception).GetEnumerator();

            bool hasMoreErrors = errorEnumerator.MoveNext();
            while (hasMoreErrors)
            {
                var error = errorEnumerator.Current;
        
                // Outermost stops after the first descriptor, so the nested errors are never
                // enumerated.
                if (filter == ExceptionFormatterFilter.Outermost)
                {
                    AppendException(builder, error, lineSeparator, indent);
                    break;
                }

                if (filter == ExceptionFormatterFilter.All)
                {
                    AppendException(builder, error, lineSeparator, indent);
                }
            
                // The enumerator is advanced before the Innermost check, because only a false
                // MoveNext shows that the current descriptor is the last one.
                hasMoreErrors = errorEnumerator.MoveNext();
            
                if (filter == ExceptionFormatterFilter.Innermost && (!hasMoreErrors))
                {
                    AppendException(builder, error, lineSeparator, indent);
                    break;
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// The separator goes between entries and never before the first one. The indent is
        /// repeated Level times, so with the default indent a level-2 error starts with two
        /// bullets.
        /// </summary>
        private static void AppendException(StringBuilder builder, ExceptionDescriptor item, String lineSeparator, String indent)
        {
            if (builder.Length > 0)
            {
                builder.Append(lineSeparator);
            }
            if (indent != null)
            {
                builder.Append(StringExtensions.Multiply(indent, item.Level));
            }
            builder.Append(item.Message.Trim());
        }

        /// <summary>
        /// Formats error message of the given <see cref="Exception"/> object into a 
        /// developer-friendly form.
        /// </summary>

        public static string FormatDebug(Exceptional exception)
        {
            return FormatDebug(exception, 0, "\t", DefaultSeparator);
        }

        /// <summary>
        /// Formats error message of the given <see cref="Exception"/> object into a 
        /// developer-friendly form.
        /// </summary>
        
        public static string FormatDebug(Exceptional exception, int indentLevel, string indentString, string eol)
        {
            var builder = new StringBuilder();
            AppendException(builder, indentLevel, indentString, eol, exception, /* recurseInner = */ true);
            return builder.ToString();
        }

        /// <summary>
        /// Formats error message of the given <see cref="Exception"/> object into a 
        /// form suitable for recording in a trail, log or the Windows event log.
        /// </summary>

        public static string FormatTarget(Exceptional exception)
        {
            return FormatTarget(exception, DefaultSeparator);
        }

        /// <summary>
        /// Formats error message of the given <see cref="Exception"/> object into a 
        /// form suitable for recording in a trail, the Windows event log, etc.
        /// </summary>

        public static string FormatTarget(Exceptional exception, string separator)
        {
            return FormatUser(exception, separator);
        }

        /// <summary>
        /// Formats error message of the given <see cref="Exception"/> object into a 
        /// user-friendly form.
        /// </summary>

        public static string FormatInnermostUser(Exceptional exception)
        {
            return FormatUser(exception, ExceptionFormatterFilter.Innermost);
        }

        /// <summary>
        /// Writes "ErrorType: Message", then the stack trace. It follows only InnerError, one
        /// indent level deeper for each one, and ignores collection children.
        /// </summary>
        private static void AppendException(StringBuilder builder, int indentLevel, string indentString, string eol, Exceptional exception, bool recurseInner)
        {
            AppendIndent(builder, indentLevel, indentString);
            builder.Append(exception.ErrorType);
            builder.Append(": ");
            builder.Append(exception.Message);
            builder.Append(eol);
            AppendStackTrace(builder, exception.StackTrace, indentLevel, indentString, eol);
            // The increment comes after the stack trace is written, so only the inner error gets
            // the deeper indent.
            indentLevel++;

            if (recurseInner && exception.InnerError != null)
            {
                builder.Append(eol);
                AppendException(builder, indentLevel, indentString, eol, exception.InnerError, /* recurseInner = */ true);
            }
        }

        /// <summary>
        /// Generates a <see cref="String"/> object containing a reformatted
        /// version of a given <see cref="Exception"/> object's stack trace.
        /// </summary>
        /// <param name="original">The stack trace to reformat, typically from an <see cref="Exception"/> object.</param>
        /// <param name="indentLevel">The initial level of indentation to use in formatting.</param>
        /// <param name="indentString">The string to use for indentation.</param>
        /// <param name="eol">The string to use for all end-of-line sequences.</param>
        public static string ReformatStackTrace(string original, int indentLevel, string indentString, string eol)
        {
            if (string.IsNullOrEmpty(original))
            {
                original = string.Empty;
            }

            StringBuilder builder = new StringBuilder();
            AppendStackTrace(builder, original, indentLevel, indentString, eol);
            return builder.ToString();
        }

        /// <summary>
        /// Writes each stack-trace line with its own leading whitespace replaced by the given
        /// indent. Lines are split on Environment.NewLine only, and eol is never written after the
        /// last line.
        /// </summary>
        private static void AppendStackTrace(StringBuilder builder, string original, int indentLevel, string indentString, string eol)
        {
            // A null or empty trace is replaced by placeholder text, so the output always has at
            // least one line.
            if (string.IsNullOrEmpty(original))
            {
                original = "No stack trace available.";
            }

            bool lastLineActual = false;

            for (int lineStart = 0; ; )
            {
                // Ignore leading whitespace since we are 
                // controlling indentation.

                while (lineStart < original.Length && char.IsWhiteSpace(original[lineStart]))
                {
                    lineStart++;
                }

                // Ordinal search, so the split does not depend on the current culture.
                int actualLineEnd = original.IndexOf(Environment.NewLine, lineStart, StringComparison.Ordinal);

                if (actualLineEnd < 0)
                {
                    // We have reached the end and have a left over last line. Note this in a flag
                    // so we can properly avoid appending the end-of-line string.

                    actualLineEnd = original.Length;
                    lastLineActual = true;
                }

                //
                // Append indent, line content and eol.
                //

                AppendIndent(builder, indentLevel, indentString);
                builder.Append(original, lineStart, actualLineEnd - lineStart);

                if (!lastLineActual)
                {
                    // Only append the end-of-line string if it not the last line.

                    builder.Append(eol);
                }

                // Move forward to begin reading the next line.

                lineStart = actualLineEnd + Environment.NewLine.Length;

                if (lastLineActual)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Zero or a negative level appends nothing.
        /// </summary>
        private static void AppendIndent(StringBuilder builder, int indentLevel, string indentString)
        {
            while (indentLevel-- > 0)
            {
                builder.Append(indentString);
            }
        }
    }

    public class ExceptionDescriptor
    {
        public ExceptionDescriptor(Exceptional error,int level)
        {
            Exceptional = error;
            Level = level;
        }

        public Exceptional Exceptional { get; private set; }

        public string Message
        {
            get
            {
                return Exceptional.Message;
            }
        }

        public int Level { get; private set; }

        public override string ToString()
        {
            return string.Format("Level {0}: {1}", Level, Message);
        }
    }
}
