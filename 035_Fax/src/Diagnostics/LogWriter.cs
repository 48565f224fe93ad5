/*
 * Forwards each WriteLine(string) call into a Log entry, using the writer's current Type and
 * Level, so text written through a TextWriter ends up in the log. Embedded newlines are collapsed
 * into one log line first.
 */
using System;
using System.IO;
using System.Text;

namespace Fax.Diagnostics
{
    public class LogWriter : TextWriter
    {
        public LogWriter(Log log)
        {
            Log = log;
            Type = LogType.Info;
            Level = LogLevel.Normal;
            EmbeddedNewLineReplacement = " ";
        }

        public override Encoding Encoding
        {
            get { return Encoding.Unicode; }
        }

        public override void WriteLine(string value)
        {
            base.WriteLine(value);

            // A null or empty replacement leaves embedded newlines in the text. Example: "a" +
            // Environment.NewLine + "b" with the default " " becomes "a b".
            if (!String.IsNullOrEmpty(EmbeddedNewLineReplacement))
            {
                value = value.Replace(Environment.NewLine, EmbeddedNewLineReplacement);
            }

            Log.Write(Type, Level, value);
        }

        public string EmbeddedNewLineReplacement { get; set; }
        public Log Log { get; set; }
        public LogLevel Level { get; set; }
        public LogType Type { get; set; }
    }
}
