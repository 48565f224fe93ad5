using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using Fax.Localization;

namespace Fax.Text
{
	/// <summary>
	/// Provides a standard command line with some common options like quite and usage support.
	/// </summary>
	public class StandardCommandLineBuilder : CommandLineBuilder
	{
		#region Constants

		/// <summary>
		/// Specifies a command argument which indicates if UI should be supressed.
		/// </summary>
		public const string QuietArgumentName = "-quiet";

		/// <summary>
		/// Specifies a command argument which requests a display of command line usage.
		/// </summary>
		public const string UsageArgumentName = "-?";

		/// <summary>
		/// Specifies an alternate command argument which requests a display of command line usage.
		/// </summary>
		public const string AltUsageArgumentName = "/?";

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardCommandLineBuilder"/> class.
		/// </summary>
		public StandardCommandLineBuilder()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardCommandLineBuilder"/> class.
		/// </summary>
		/// <param name="commandLine">The command line.</param>
		public StandardCommandLineBuilder(string commandLine) : base(commandLine)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardCommandLineBuilder"/> class.
		/// </summary>
		/// <param name="collection">The collection.</param>
		public StandardCommandLineBuilder(IEnumerable<string> collection) : base(collection)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the value of anonymous arguments.
		/// </summary>
		/// <returns></returns>
		public IList<string> GetAnonymousValues()
		{
			// Any argument not starting with "-" is counted, including "/?" and the first
			// argument.
			return GetAnonymousArguments("-", false);
		}

		/// <summary>
		/// Gets the name of the exe.
		/// </summary>
		/// <returns></returns>
		public string GetExeName()
		{
			// GetEntryAssembly returns null when called from unmanaged code, which would throw
			// here.
			return Path.GetFileName(Assembly.GetEntryAssembly().Location);
		}

		/// <summary>
		///  Gets or sets whether the 'quiet' argument is specified.
		/// </summary>
		public bool Quiet
		{
			get
			{
				// Throws CommandLineException when -quiet carries a value.
				return GetSwitch(QuietArgumentName);
			}
			set
			{
				SetSwitch(QuietArgumentName, value);
			}
		}

		/// <summary>
		/// Gets the -Quiet part of the usage string.
		/// </summary>
		/// <param name="format">The overall format to apply to this part.</param>
		/// <returns>The formatted usage.</returns>
		protected virtual string GetQuietUsage(string format)
		{
			var description = new LocalizedString(GetType(), "QuietDescription", "Suppress all user interfaces.");
			return String.Format(format, QuietArgumentName, description);
		}

		/// <summary>
		/// Gets the -? part of the usage string.
		/// </summary>
		/// <param name="format">The overall format to apply to this part.</param>
		/// <returns>The formatted usage.</returns>
		protected virtual string GetShowUsageUsage(string format)
		{
			var description = new LocalizedString(GetType(), "ShowUsageDescription", "Shows command line usage.");
			return String.Format(format, UsageArgumentName, description);
		}

		/// <summary>
		/// Gets or sets whether the '-?' argument is specified.
		/// </summary>
		public bool ShowUsage
		{
			get
			{
				// Both spellings are checked, and both lookups mark the argument as accessed when
				// it is found.
				return GetSwitch(UsageArgumentName) || GetSwitch(AltUsageArgumentName);
			}
			set
			{
				// Only "-?" is set or removed; clearing ShowUsage leaves "/?" in place.
				SetSwitch(UsageArgumentName, value);
			}
		}

		/// <summary>
		/// Gets the usage.
		/// </summary>
		/// <param name="applicationName">Name of the application.</param>
		/// <returns></returns>
		public virtual string GetUsage(string applicationName)
		{
			string usage = String.Format(new LocalizedString(GetType(), "CommandLineUsageTitle", "{0} Command Line Usage"), applicationName);
			// Lines use bare "\n", not Environment.NewLine.
			usage += "\n\n";

			const string Format = "{0}\t{1}";

			usage += OnGetUsage(Format);
			usage += "\n";

			usage += new LocalizedString(GetType(), "CommandLineUsageOptions", "Additional Options");
			usage += "\n\n";

			usage += OnGetOptionUsage(Format);
			return usage;
		}

		/// <summary>
		/// Called when overall command line usage is requested.
		/// </summary>
		/// <param name="format">The overall format to apply to the usage.</param>
		/// <returns>The additional command line usage. This is appended to the beginning of the '(-?) additional options' list.</returns>
		protected virtual string OnGetUsage(string format)
		{
			// Returns an empty string, so the usage text shows only the title followed by the
			// options.
			return "";
		}

		/// <summary>
		/// Called when additional command line usage is requested. This is formatted as an list of additional options.
		/// </summary>
		/// <param name="format">The overall format to the apply to the usage.</param>
		/// <returns></returns>
		protected virtual string OnGetOptionUsage(string format)
		{
			string usage = "";
			usage += GetQuietUsage(format);
			usage += "\n";
			usage += GetShowUsageUsage(format);
			return usage;
		}

		/// <summary>
		/// Tries the validate.
		/// </summary>
		/// <returns></returns>
		public bool TryValidate()
		{
			try
			{
				Validate();
				return true;
			}
			catch (Exception)
			{
				// Ignored intentionally.
				return false;
			}
		}

		/// <summary>
		/// Validates the command line arguments.
		/// </summary>
		/// <exception cref="CommandLineException">Thrown if processing the command line should not continue.</exception>
		public void Validate()
		{
			// Clears earlier accesses so that only lookups made during this validation count.
			ResetAccessed();

			// The usage request is thrown before OnValidate runs, so a usage request is never
			// checked for other errors.
			if (ShowUsage)
			{
				var ex = new CommandLineException();
				ex.IsUsageRequest = true;
				throw ex;
			}

			// Derived classes must read every argument they accept here; anything left unread
			// fails the check below.
			OnValidate();

			if (EnableUnaccessedArgumentCheck)
			{
				// Index 0 is excluded on the assumption that it holds the program path.
				var unaccessed = GetUnaccessedArguments(true);

				if (unaccessed.Count > 0)
				{
					var error = new LocalizedString(GetType(), "UnexpectedArguments", "The following arguments were not expected: {0}.");
					throw new CommandLineException(String.Format(error, StringExtensions.Join(",", unaccessed)));
				}
			}
		}

		/// <summary>
		/// Called during Valide().
		/// </summary>
		protected virtual void OnValidate()
		{
		}

		/// <summary>
		/// Gets whether or not to do unaccessed argument checks.
		/// </summary>
		protected virtual bool EnableUnaccessedArgumentCheck
		{
			get
			{
				return true;
			}
		}

		#endregion
	}
}
