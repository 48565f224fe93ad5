/*
 * Formats build messages as "file(location): type code: message". Each Error and Warning overload
 * builds a prefix from SourceFile, an optional FileLocation, the log type and a code, then passes
 * it with the message and args to the base WriteFormat. The inherited two-argument Error and
 * Warning are hidden behind versions that fail to compile, so callers must give a code.
 */
using System;
using System.Globalization;
using Fax.Localization;
using Fax.Text;
using System.Runtime.CompilerServices;

namespace Fax.Diagnostics
{
    public class MsBuildLog : Log
    {
        public MsBuildLog(string name, string description)
            : base(name, description)
        {
            // Until a file is assigned, the prefix starts with an empty name followed by ": ".
            this.SourceFile = "";
        }

        public string SourceFile { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Error(LogLevel level, FileLocation location, string code, object message, params object[] args)
        {
            // The prefix and message are joined into one string before the args are applied, so
            // any format placeholders in the prefix are processed too.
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
            // A null location gives the prefix form without parentheses.
            return WriteFormat(1, LogType.Error, level, GetPrefix(LogType.Error, null, code) + message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Warning(LogLevel level, string code, object message, params object[] args)
        {
            return WriteFormat(1, LogType.Warning, level, GetPrefix(LogType.Warning, null, code) + message, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete( "This method cannot be called as it does not allow specification of enough information for build logging and is provided solely to hook calls to the base class", true )]
        new public string Error( LogLevel level, object message, params object[] args )
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("This method cannot be called as it does not allow specification of enough information for build logging and is provided solely to hook calls to the base class", true)]
        new public string Warning(LogLevel level, object message, params object[] args)
        {
            return null;
        }

        string GetPrefix( LogType type, FileLocation location, string code)
        {
            // A Line of 0 counts as no location. For example, with SourceFile "a.proj", a type
            // printing as Error and code "X1", this yields "a.proj: Error X1: ".
            if( location == null || location.Line == 0 )
                return String.Format("{0}: {1} {2}: ", SourceFile, type, code );
            return String.Format("{0}({1}): {2} {3}: ", SourceFile, location, type, code );
        }

        public class FileLocation
        {
            public int Line { get; set; }
            public int Line2 { get; set; }
            public int Column { get; set; }

            public override string ToString()
            {
                if( Line == 0 )
                    return "";
                if( Line2 != 0 )
                    return String.Format( "{0}-{1}", Line, Line2 );
                if( Column != 0 )
                    return String.Format( "{0},{1}", Line, Column );
                return Line.ToString( CultureInfo.InvariantCulture );
            }
        }
    }
}
