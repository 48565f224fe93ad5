namespace WelleTec.Tools.Diagnostics {
    /// <summary>
    /// Log file listener class.
    /// </summary>
    public class EzLogFileListener : EzTraceListener {

        /// <summary>
        /// The log file
        /// </summary>
        private readonly LogFile logFile;

        /// <summary>
        /// Trace format
        /// </summary>
        EzTraceFormat traceFormat;

        #region constructors

        /// <summary>
        /// Log file listener constructor.
        /// </summary>
        /// <param name="logFile">The log file to initialize with.</param>
        public EzLogFileListener(LogFile logFile)
            : this(logFile, EzTraceFormat.Category | EzTraceFormat.ThreadName) {

            // Assigns the same value the chained constructor already set. The default format is
            // category and thread name.
            this.logFile = logFile;         //default format: category and thread name
        }

        /// <summary>
        /// Log file listener constructor.
        /// </summary>
        /// <param name="logFile">The log file to listen to.</param>
        /// <param name="traceFormat">The trace format.</param>
        public EzLogFileListener(LogFile logFile, EzTraceFormat traceFormat) {
            // The listener owns this file and closes it on Dispose.
            this.logFile = logFile;
            this.TraceFormat = traceFormat;
        }

        #endregion

        #region public properties

        /// <summary>
        /// The log file
        /// </summary>
        public LogFile LogFile {
            get {
                return this.logFile;
            }
        }

        /// <summary>
        /// Gets or sets the trace format.
        /// </summary>
        public EzTraceFormat TraceFormat {
            get {
                return this.traceFormat;
            }
            set {
                this.traceFormat = value;
            }
        }
        #endregion

        #region overrides

        /// <summary>
        /// Write a line out to the log file.
        /// </summary>
        /// <param name="line">The trace line to write out.</param>
        protected override void Output(EzTraceLine line) {
            // The base class handles its part before the file write.
            base.Output(line);

            // Formats with an indent of 1. LogFile.Write adds its own timestamp in front of the
            // text.
            this.logFile.Write(line.Format(1, true, this.TraceFormat));
        }

        /// <summary>
        /// Dispose of member variables
        /// </summary>
        /// <param name="disposing">Disposal state</param>
        protected override void Dispose(bool disposing) {
            // Disposing this listener also closes the log file, so the same LogFile must not be
            // shared with other writers.
            this.logFile.Dispose();

            base.Dispose(disposing);
        }

        #endregion
    }
}
