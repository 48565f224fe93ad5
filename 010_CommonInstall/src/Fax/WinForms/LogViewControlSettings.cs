/*
 * Holds the log viewer's options: entry limits, column widths, disabled categories, enabled levels
 * and per-category colors. ExpandableObjectConverter lets a PropertyGrid show an instance as an
 * expandable node. The Category and Description attributes give that grid its grouping and help
 * text. The parameterless constructor leaves the level list empty, while Create adds Critical and
 * Normal as starting levels.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Fax.Diagnostics;

namespace Fax.WinForms
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class LogViewControlSettings
	{
		/// <summary>
		/// Starts as an empty array rather than null, so its Length can be read before any widths
		/// have been stored.
		/// </summary>
		private int[] columnWidths = new int[0];
		/// <summary>
		/// Defaults are 50000 entries and 10 retained errors. The setters below do no range checks,
		/// so zero or negative values are stored unchanged.
		/// </summary>
		private int maximumLogEntries = 50000;
		private int maximumRetainedErrors = 10;
		private List<string> disabledCategories = new List<string>();

		/// <summary>
		/// Creates both auto-property lists so they are not null after construction. EnabledLevels
		/// starts empty here, unlike in Create.
		/// </summary>
		public LogViewControlSettings()
		{
			EnabledLevels = new List<LogLevel>();
			CategoryPalette = new List<Storage.SerializableTuple<string, Storage.SerializableColor>>();
		}

		[Description("Maximum number of most recent log entries to store.  This allows the user to catch errors and warnings that might have otherwise been purged.")]
		[Category("View")]
		public int MaximumLogEntries
		{
			get
			{
				return maximumLogEntries;
			}
			set
			{
				maximumLogEntries = value;
			}
		}

		[Description("Maximum number of errors and/or warnings that will be retained when MaximumLogEntries is reached.  This allows the user to catch errors and warnings that might have otherwise been purged.")]
		[Category("View")]
		public int MaximumRetainedErrors
		{
			get
			{
				return maximumRetainedErrors;
			}
			set
			{
				maximumRetainedErrors = value;
			}
		}

		[Category("View")]
		[Description("Width for each column in the log entry viewer.")]
		public int[] ColumnWidths
		{
			get
			{
				return columnWidths;
			}
			set
			{
				columnWidths = value;
			}
		}

		[Category("View")]
		[Description("Logging categories that are disabled")]
		public List<string> DisabledCategories
		{
			get
			{
				return disabledCategories;
			}
			set
			{
				disabledCategories = value;
			}
		}

		[Category("View")]
		[Description("Logging levels that are enabled")]
		public List<LogLevel> EnabledLevels
		{
			get;
			set;
		}

		[Category("View")]
		[Description("Colors for logging")]
		public List<Storage.SerializableTuple<string, Storage.SerializableColor>> CategoryPalette
		{
			get;
			set;
		}

		/// <summary>
		/// Gives the collapsed PropertyGrid node a fixed label instead of the type name.
		/// </summary>
		public override string ToString()
		{
			return "Log Viewer Settings";
		}

		/// <summary>
		/// Default settings for first use: only Critical and Normal are enabled, and every other
		/// level stays off until it is added to EnabledLevels.
		/// </summary>
		public static LogViewControlSettings Create()
		{
			LogViewControlSettings retValue = new LogViewControlSettings();

			retValue.EnabledLevels.Add(LogLevel.Critical);
			retValue.EnabledLevels.Add(LogLevel.Normal);

			return retValue;
		}
	}
}
