using System;
using System.Collections.Generic;
using System.ComponentModel;
using Fax.Diagnostics;
using Fax.Storage;

namespace Fax.WinForms
{
    /// <summary>
    /// Serializable settings for a LogViewControl.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class LogViewControlSettings
    {
        #region Private Members

        /// <summary>
        /// Starts as an empty array rather than null, so a fresh settings object has no stored
        /// widths.
        /// </summary>
        private int[] columnWidths = new int[0];
        private int maximumLogEntries = 50000;
        private int maximumRetainedErrors = 10;
        private List<string> disabledCategories = new List<string>();

        #endregion

        /// <summary>
        /// Both lists start empty, not null. A plain new enables no levels; Create is the route
        /// that adds the default levels.
        /// </summary>
        public LogViewControlSettings()
        {
            EnabledLevels = new List<LogLevel>();
            CategoryPalette = new List<SerializableTuple<string, SerializableColor>>();

        }

        #region Public Properties

        /// <summary>
        /// Maximum number of most recent log entries to store.  This allows the user to catch
        /// errors and warnings that might have otherwise been purged.
        /// </summary>
        [Description("Maximum number of most recent log entries to store.  This allows the user to catch errors and warnings that might have otherwise been purged.")]
        [Category("View")]
        public int MaximumLogEntries
        {
            get { return maximumLogEntries; }
            set { maximumLogEntries = value; }
        }

        /// <summary>
        /// Maximum number of errors and/or warnings that will be retained when MaximumLogEntries is reached.
        /// This allows the user to catch
        /// errors and warnings that might have otherwise been purged.
        /// </summary>
        [Description("Maximum number of errors and/or warnings that will be retained when MaximumLogEntries is reached.  This allows the user to catch errors and warnings that might have otherwise been purged.")]
        [Category("View")]
        public int MaximumRetainedErrors
        {
            get { return maximumRetainedErrors; }
            set { maximumRetainedErrors = value; }
        }

        /// <summary>
        /// Width for each column in the log entry viewer.
        /// </summary>
        [Category("View")]
        [Description("Width for each column in the log entry viewer.")]
        public int[] ColumnWidths
        {
            get { return columnWidths; }
            set { columnWidths = value; }
        }

        /// <summary>
        /// Logging categories that are disabled
        /// </summary>
        [Category("View")]
        [Description("Logging categories that are disabled")]
        public List<string> DisabledCategories
        {
            get { return disabledCategories; }
            set { disabledCategories = value; }
        }

        /// <summary>
        /// Logging levels that are enabled
        /// </summary>
        [Category("View")]
        [Description("Logging levels that are enabled")]
        public List<LogLevel> EnabledLevels { get; set; }

        /// <summary>
        /// Colors for logging
        /// </summary>
        [Category("View")]
        [Description("Colors for logging")]
        public List<SerializableTuple<string, SerializableColor>> CategoryPalette { get; set; }

        #endregion

        /// <summary>
        /// An ExpandableObjectConverter shows this fixed text as the collapsed value in a property
        /// grid.
        /// </summary>
        public override string ToString()
        {
            return "Log Viewer Settings";
        }

        public static LogViewControlSettings Create()
        {
            // This collection initializer calls Add on the list the constructor already made
            // instead of replacing it, so EnabledLevels must be non-null here. The result is
            // exactly Critical and Normal.
            return new LogViewControlSettings {EnabledLevels = {LogLevel.Critical, LogLevel.Normal}};
        }
    }
}
