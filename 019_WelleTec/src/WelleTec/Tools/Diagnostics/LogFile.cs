using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace WelleTec.Tools.Diagnostics {
    /// <summary>
    /// Log file class
    /// </summary>
    public class LogFile : IDisposable {

        /// <summary>
        /// Log file StreamWriter.
        /// </summary>
        private StreamWriter logWriter;

        /// <summary>
        /// Private backing store for the FlushAfterWrites property. A flag set through
        /// constructor parameter only, determining whether the log file is flushed after
        /// each write operation. 
        /// </summary>
        private readonly bool flushAfterWrites;

        /// <summary>
        /// Log file constructor.
        /// </summary>
        /// <param name="logFile">Log file name.</param>
        /// <param name="flushAfterWrites">Indicator of whether or not to flush the buffer after each write.</param>
        public LogFile(string logFile, bool flushAfterWrites) {
            // Fixed at construction; there is no setter.
            this.flushAfterWrites = flushAfterWrites;

            // Any failure in creating the folder or file is rethrown as a plain Exception that
            // carries only the message text.
            try {
                //create the containing folder (if it doesn't exist)
                string dir = Path.GetDirectoryName(logFile);
                // A bare file name has no folder part, so nothing is created for it and the file
                // is opened in the current directory.
                if (!String.IsNullOrEmpty(dir) && !Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }

                //create the logWriter instance
                logWriter = new StreamWriter(new FileStream(logFile, FileMode.Create, FileAccess.Write, FileShare.Read));
            } catch(Exception e) {
                // The original exception type and stack trace are lost; callers see only this
                // message.
                throw new Exception(String.Format("Unable to create log file: {0}", e.Message));
            }
        }

        /// <summary>
        /// Close.
        /// </summary>
        public void Close() {
            //flush and close writer stream
            logWriter.Flush();
            // After Close, the writer is null, so any later Write or WriteLine throws; Dispose
            // checks for this and skips.
            logWriter.Close();

            //reinitialize logWriter
            logWriter = null;
        }

        /// <summary>
        /// Write a line to the logfile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public void WriteLine(string message) {
            // The newline appended here is Environment.NewLine, so the normalisation in Write
            // leaves it unchanged.
            Write(message + Environment.NewLine);
        }

        /// <summary>
        /// Write an actual message to the logFile.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public void Write(string message) {
            //search the message for any lone '\n' and replace w/ '\r\n'
            Regex r = new Regex("(?<!\r)\n");
            // Converts only a bare LF into CRLF; existing CRLF pairs are left alone thanks to the
            // lookbehind.
            message = r.Replace(message, Environment.NewLine);

            //write out to the log the stringized version of time and the message
            string messageToWrite = String.Format("{0}: {1}", DateTime.Now.ToString("u"), message);
            // Only the start of the message is timestamped; continuation lines inside it carry no
            // timestamp.
            logWriter.Write(messageToWrite);

            //immediately write out if so desired
            if (this.flushAfterWrites) {
                // Without a flush, text can sit in the writer's buffer until Close, and another
                // process reading the shared file will not see it yet.
                logWriter.Flush();
            }
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose() {
            //if we're holding the stream open (normal), close it
            if (this.logWriter != null) {
                // The null check makes Dispose safe to call again, or after Close.
                this.Close();
            }
        }

        /// <summary>
        /// Builds a timestamped log file name in the specialized temp directory (see IO.Directory.GetSpecializedTempPath())
        /// </summary>
        /// <param name="prefix">A prefix to give the auto-gen'd file name</param>
        public static string GetTimestampedTempFilename(string prefix) {
            //auto-gen a file from the prefix
            string logFileName = String.Format("{0} {1}.log", prefix, FilenameSafeTimeStamp);
            //get a dir we can dump this data into
            string tempDir = IO.Directory.GetSpecializedTempPath();
            //combine the two to create a logfile from a prefix in an appropriate location
            return Path.Combine(tempDir, logFileName);
        }

        /// <summary>
        /// Create a logfile from the a prefix and assembly name.
        /// </summary>
        /// <param name="prefix">The prefix to provide to the auto-dump file</param>
        public static string GetAutoFilename(string prefix) {
            //Obtain name of the assembly ala GetAssemblyName
            return GetAutoFilename(prefix, System.Reflection.Assembly.GetEntryAssembly());
        }

        /// <summary>
        /// Create a logfile from the a prefix and assembly name.
        /// </summary>
        /// <param name="prefix">The prefix to provide to the auto-dump file</param>
        /// <param name="assembly">Reference to the assembly</param>
        public static string GetAutoFilename(string prefix, System.Reflection.Assembly assembly) {

            //Obtain name of the assembly ala GetAssemblyName
            string name = assembly.FullName;        //full name format: [name], [version]
            // FullName has the form "name, Version=..., ..."; only the text before the first comma
            // is used.
            int comma = name.IndexOf(',');          //don't want FullName, FullName not good for files
            // A comma at position 0 or no comma at all leaves the whole name unchanged.
            if(comma > 0) {
                name = name.Substring(0, comma);    //get only the name part of the assembly name
            }
            //auto-gen a logfile name
            return GetTimestampedTempFilename(prefix + name);
        }

        /// <summary>
        /// Utility
        /// </summary>
        public static string FilenameSafeTimeStamp {
            // The "u" format gives a sortable UTC-style stamp such as "2000-01-02 03:04:05Z",
            // which becomes "2000-01-02 03;04;05Z".
            [DebuggerStepThrough]
            get {
				// Colons are not allowed in file names, so they are replaced with semi-colons
				// (the format is YYYY-MM-DD HH:MM:SSZ)
                return System.DateTime.Now.ToString("u").Replace(':', ';');
            }
        }
	}
}
