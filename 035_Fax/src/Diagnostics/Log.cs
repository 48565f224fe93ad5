/*
 * Formats log messages and hands them, as LogEntry objects, to a listener collection; a subclass
 * adds a file-location prefix to errors and warnings. The public Write, Error, Warning and Info
 * methods check IsEnabled, then pass a stack-frame depth of 1 into the protected WriteFormat or
 * the private Write. Each of those methods, and OnWrite, adds one to the depth, so the count
 * handed to LogEntry covers every frame inside this class; NoInlining keeps those frames real.
 * WriteFormat expands exception arguments and formats the text. Write applies the level and type
 * limits and derives a key. OnWrite rewrites string text, runs the filters and writes to the
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Fax.Localization;
using Fax.Text;

namespace Fax.Diagnostics
{
    [DebuggerNonUserCode]
    [CLSCompliant(true)]
    public class Log
    {
        /// <summary>
        /// This separator goes between the user-facing message and the debug-formatted exception
        /// details that WriteFormat appends.
        /// </summary>
        private readonly string diagnosticsDelimiter = Environment.NewLine + Environment.NewLine + "DIAGNOSTICS: ";

        private readonly string name;
        private readonly string description;
        private readonly string processName;
        private readonly int processId;
        private readonly LogFilterCollection filters;

        public Log(string name, string description)
            : this(name, description, Applications.ApplicationServices.Get<Logger>())
        {
        }

        /// <summary>
        /// The chained constructor runs first and sets listeners and process info. Only then is
        /// this log registered in the logger's Sources and the logger's current maximum level and
        /// type copied once into this log.
        /// </summary>
        public Log(string name, string description, Logger logger)
            : this(name, description, logger.Listeners)
        {
            logger.Sources.Add(this);

            MaximumLevel = logger.MaximumLevel;
            MaximumType = logger.MaximumType;
        }

        public Log(string name, string description, LogListenerCollection listeners)
        {
            Listeners = listeners;
            this.name = name;
            this.description = description;

            IsEnabled = true;

            // The process name and id are read once here and stamped on every entry; the Process
            // object is disposed right away because only these two values are kept.
            using (var p = Process.GetCurrentProcess())
            {
                processName = p.ProcessName;
                processId = p.Id;
            }

            filters = new LogFilterCollection();
            CallerLoggingOptions = CallerLoggingOptions.Basic;
        }

        public bool IsEnabled { get; set; }

        public LogListenerCollection Listeners { get; set; }

        public string ProcessName
        {
            get { return processName; }
        }

        public int ProcessId
        {
            get { return processId; }
        }

        public string Name
        {
            get { return name; }
        }

        public string Description
        {
            get { return description; }
        }

        public CallerLoggingOptions CallerLoggingOptions { get; set; }

        public LogLevel MaximumLevel { get; set; }

        public LogType MaximumType { get; set; }

        public LogFilterCollection Filters
        {
            get { return filters; }
        }

        public string Prefix { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Write(LogType type, LogLevel level, object message)
        {
            // The 1 counts this public method's own frame; the private Write adds one more before
            // calling OnWrite.
            if (!IsEnabled) return;

            Write(1, type, level, message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string WriteFormat(LogType type, LogLevel level, object message, params object[] args)
        {
            // When disabled, this returns an empty string rather than null, so callers that use
            // the returned text need no null check.
            if (!IsEnabled) return string.Empty;
            return WriteFormat(1, type, level, message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Error(LogLevel level, object message, params object[] args)
        {
            if (!IsEnabled) return string.Empty;
            return WriteFormat(1, LogType.Error, level, message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Warning(LogLevel level, object message, params object[] args)
        {
            if (!IsEnabled) return string.Empty;
            return WriteFormat(1, LogType.Warning, level, message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Info(LogLevel level, object message, params object[] args)
        {
            if (!IsEnabled) return string.Empty;
            return WriteFormat(1, LogType.Info, level, message, args);
        }

        /// <summary>
        /// Pass in the number of stack frames to ignore such that the first stack frame is the caller of this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Write(int stackFrameDepth, LogType type, LogLevel level, object message, string key = null)
        {
            // An entry is dropped when its level or type compares greater than the configured
            // maximum; this happens before any key is computed or text localized.
            if (level > MaximumLevel || type > MaximumType)
            {
                return;
            }

            if (message == null)
            {
                message = "(null)";
            }

            // The key must be taken before a LocalizedString is replaced by its text below,
            // because GetKey reads the pool and key from the LocalizedString itself.
            if (key == null)
            {
                key = GetKey(message);
            }

            var localized = message as LocalizedString;
            if (localized != null)
            {
                // Listeners receive the result of Get() rather than the LocalizedString object.
                message = localized.Get();
            }

            ++stackFrameDepth;
            OnWrite(stackFrameDepth, level, type, message, key);
        }

        /// <summary>
        /// Pass in the number of stack frames to ignore such that the first stack frame is the caller of this method.
        /// </summary>
        /// <returns>The message written.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string WriteFormat(int stackFrameDepth, LogType type, LogLevel level, object message, params object[] args)
        {
            if (!IsEnabled) return "";

            ++stackFrameDepth;

            IEnumerable<string> exceptionDescriptions = null;

            string diagnostics = "";
            int i;
            // Each Exception argument is replaced in args by its user-facing text, so the format
            // string prints that. Its debug text is collected into diagnostics, and the exception
            // object itself is written as a separate entry.
            for (i = 0; i < args.Length; i++)
            {
                var argEx = args[i] as Exception;

                if (argEx != null)
                {
                    args[i] = ExceptionFormatter.FormatUser(argEx);

                    diagnostics += Environment.NewLine +
                        ExceptionFormatter.FormatDebug(argEx);

                    // That extra entry goes through the same limit check at Diagnostic level, so
                    // it appears only when MaximumLevel allows Diagnostic.
                    Write(stackFrameDepth, type, LogLevel.Diagnostic, argEx);

                    // Only the last Exception argument's chain ends up in the key, because each
                    // later exception overwrites exceptionDescriptions.
                    exceptionDescriptions =
                        ExceptionFormatter.ExceptionIterator(argEx)
                        .Select(FormatExceptionKey);
                }
            }

            // GetKey gets the original message object, so a LocalizedString still yields a key
            // even though the message becomes a plain string below.
            var key = GetKey(message, exceptionDescriptions);

            try
            {
                if (args.Length > 0)
                {
                    // If the placeholders don't match args, string.Format throws here and the
                    // catch keeps the unformatted text, so a bad format does not stop the entry
                    // from being written.
                    message = string.Format(message.ToString(), args);
                }
            }
            catch (Exception)
            {
                // keep the raw, unformatted message
            }

            // For example, "Open failed" becomes "Open failed", two newlines, "DIAGNOSTICS: ", a
            // newline, then the debug text of each exception.
            if (!string.IsNullOrEmpty(diagnostics))
            {
                message += diagnosticsDelimiter + diagnostics;
            }

            Write(stackFrameDepth, type, level, message, key);

            return message.ToString();
        }

        /// <summary>
        /// Builds one key part per exception from its type name, adding ErrorCode for
        /// ExternalException and printing negative codes in hex. For example, a COMException with
        /// code -2147024894 gives "COMException0x80070002", and a Win32Exception with code 5 gives
        /// "Win32Exception5".
        /// </summary>
        private static string FormatExceptionKey(ExceptionDescriptor ex)
        {
            var key = new StringBuilder();
            key.Append(ex.Exceptional.Item.GetType().Name);

            var e = ex.Exceptional.Item as ExternalException;
            if (e != null)
            {
                key.AppendFormat(e.ErrorCode < 0 ? "0x{0:X}" : "{0}", e.ErrorCode);
            }

            return key.ToString();
        }

        /// <summary>
        /// Only LocalizedString messages get a key: the pool and key are concatenated, then the
        /// exception parts are joined with dots. For example, pool "P", key "K" and one
        /// COMException give "PK.COMException0x80070002". Any other message gives null.
        /// </summary>
        private static string GetKey(object message, IEnumerable<string> exceptionDescriptions = null)
        {
            var localized = message as LocalizedString;

            string key = localized != null ? localized.Pool + localized.Key : null;

            if (key != null && exceptionDescriptions != null)
            {
                key += "." + string.Join(".", exceptionDescriptions);
            }

            return key;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnWrite(int stackFrameDepth, LogLevel level, LogType type, object message, string key)
        {
            if (!IsEnabled) return;

            var threadId = Thread.CurrentThread.ManagedThreadId;
            var now = DateTime.Now;

            // Rewriting applies only to string messages; other objects, such as the exception
            // written at Diagnostic level, pass through untouched.
            if (message is string)
            {
                var textMessage = message as string;
       
                // Replaces three spellings of one word with "hardware" or "Hardware" before the
                // prefix is added. The replacements are case-sensitive, so other casings remain.
                textMessage = textMessage.Replace("aculab", "hardware");
                textMessage = textMessage.Replace("Aculab", "Hardware");
                textMessage = textMessage.Replace("Acculab", "Hardware");
                
                if (Prefix != null)
                {
                    textMessage = Prefix + textMessage;
                }

                message = textMessage;
            }

            // The + 1 counts OnWrite's own frame.
            var entry = new LogEntry(
                stackFrameDepth + 1,
                now,
                processName,
                processId,
                threadId,
                Name,
                CallerLoggingOptions,
                type,
                level,
                message,
                key);

            // Filters see the fully built entry, including the rewritten text, and can drop it
            // before any listener is called.
            if (!filters.IsAllowed(entry))
            {
                return;
            }

            Listeners.Write(entry);
        }
    }

    /// <summary>
    /// A Log whose errors and warnings start with the source file, an optional location, the type
    /// and a code. The base Error and Warning overloads that lack a code are hidden by members that
    /// are obsolete as errors.
    /// </summary>
    public class MsBuildLog : Log
    {
        public MsBuildLog(string name, string description) : base(name, description)
        {
            SourceFile = "";
        }

        public string SourceFile { get; set; }

        public class FileLocation
        {
            public int Line { get; set; }

            public int Line2 { get; set; }

            public int Column { get; set; }

            public override string ToString()
            {
                if (Line == 0)
                {
                    return "";
                }

                if (Line2 != 0)
                {
                    return string.Format("{0}-{1}", Line, Line2);
                }

                if (Column != 0)
                {
                    return string.Format("{0},{1}", Line, Column);
                }

                return Line.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Error(LogLevel level, FileLocation location, string code, object message, params object[] args)
        {
            // IsEnabled is checked inside WriteFormat. Adding the prefix turns message into a
            // plain string, so GetKey produces no key for these entries.
            return WriteFormat(1, LogType.Error, level, GetPrefix(LogType.Error, location, code) + message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Warning(LogLevel level, FileLocation location, string code, object message, params object[] args)
        {
            return WriteFormat(1, LogType.Warning, level, GetPrefix(LogType.Warning, location, code) + message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Error(LogLevel level, string code, object message, params object[] args)
        {
            return WriteFormat(1, LogType.Error, level, GetPrefix(LogType.Error, null, code) + message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Warning(LogLevel level, string code, object message, params object[] args)
        {
            return WriteFormat(1, LogType.Warning, level, GetPrefix(LogType.Warning, null, code) + message, args);
        }

        /// <summary>
        /// Obsolete with error set to true makes any call through an MsBuildLog-typed reference a
        /// compile error. A call through a Log reference still reaches the base method, because new
        /// hides it rather than overriding it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("This method cannot be called as it does not allow specification of enough information for build logging and is provided solely to hook calls to the base class", true)]
        public new string Error(LogLevel level, object message, params object[] args)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("This method cannot be called as it does not allow specification of enough information for build logging and is provided solely to hook calls to the base class", true)]
        public new string Warning(LogLevel level, object message, params object[] args)
        {
            return null;
        }

        private string GetPrefix(LogType type, FileLocation location, string code)
        {
            if (location == null || location.Line == 0)
            {
                return string.Format("{0}: {1} {2}: ", SourceFile, type, code);
            }

            return string.Format("{0}({1}): {2} {3}: ", SourceFile, location, type, code);
        }
    }
}
