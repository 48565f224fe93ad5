using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Fax.Localization;

namespace Fax.Text {
	/// <summary>
	/// Provides a base class for command lines that must support common functionality.
	/// </summary>
	public class StandardCommandLineBuilder : CommandLineBuilder {
		/// <summary>
		/// Names include their prefix because Find compares the whole name.
		/// </summary>
		public const string 
			QuietArgumentName = "-quiet";
		public const string 
			UsageArgumentName = "-?";
		public const string 
			AltUsageArgumentName = "/?";

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardCommandLineBuilder"/> class.
		/// </summary>
		public StandardCommandLineBuilder() : base() {
			
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardCommandLineBuilder"/>
		/// class with the specified command line.
		/// </summary>
		/// <param name="commandLine">The command line.</param>
		public StandardCommandLineBuilder(string commandLine) : base(commandLine) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="StandardCommandLineBuilder"/> class.
		/// </summary>
		/// <param name="collection">The collection.</param>
		public StandardCommandLineBuilder(IEnumerable<string> collection) : base(collection) {
		}

		/// <summary>
		/// Gets the anonymous values.
		/// </summary>
		/// <returns></returns>
		public IList<string>
		GetAnonymousValues() {
			// Every argument not starting with "-" counts, including the application name at index
			// 0 and values written with "/".
			return GetAnonymousArguments("-", false);
		}

		/// <summary>
		/// Gets the exe name.
		/// </summary>
		/// <returns></returns>
		public string
		GetExeName() {
			// Entry assembly, not the executing one; GetEntryAssembly returns null when there is
			// no managed entry point, as in some test hosts.
			return Path.GetFileName(Assembly.GetEntryAssembly().Location);
		}

		#region Common arguments
		/// <summary>
		/// Gets or sets a value that enables or disables all forms of user interaction.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [quiet]; otherwise, <c>false</c>.
		/// </value>
		public bool
		Quiet {
			// Reading this marks the switch as accessed and throws if it was given a value.
			get { return GetSwitch(QuietArgumentName); }
			set { SetSwitch(QuietArgumentName, value); }
		}
		
		/// <summary>
		/// Gets the quiet usage.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <returns></returns>
		protected virtual string
		GetQuietUsage(string format) {
			var desc = new LocalizedString(GetType(), "QuietDescription", "Suppress all user interfaces.");
			// The format takes the argument name as {0} and the description as {1}.
			return string.Format(format, QuietArgumentName, desc);
		}

		/// <summary>
		/// Gets the show usage usage.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <returns></returns>
		protected virtual string
		GetShowUsageUsage(string format) {
			var desc = new LocalizedString(GetType(), "ShowUsageDescription", "Shows command line usage.");
			return string.Format(format, UsageArgumentName, desc);
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show usage help.
		/// </summary>
		/// <value><c>true</c> if [show usage]; otherwise, <c>false</c>.</value>
		public bool ShowUsage {
			// Either spelling turns usage on, but the setter only adds or removes "-?".
			get { return GetSwitch(UsageArgumentName) || GetSwitch(AltUsageArgumentName); }
			set { SetSwitch(UsageArgumentName, value); }
		}

		/// <summary>
		/// Gets the usage.
		/// </summary>
		/// <param name="applicationName">Name of the application.</param>
		/// <returns></returns>
		public virtual string
		GetUsage(string applicationName) {
			// Title.
			var ret = string.Format(
				new LocalizedString(GetType(), "CommandLineUsageTitle", "{0} Command Line Usage"),
				applicationName);
			ret += "\n\n";

			// Description.
			const string format = "{0}\t{1}";
			// Derived builders supply their own argument lines here using the same
			// name-tab-description format.
			ret += OnGetUsage(format);
			ret += "\n";

			// Options.
			ret += new LocalizedString(GetType(), "CommandLineUsageOptions", "Additional Options");
			ret += "\n\n";
			ret += OnGetOptionUsage(format);

			return ret;
		}

		/// <summary>
		/// Implementers can add code to add extra usage text.
		/// </summary>
		/// <param name="format">The format.</param>
		protected virtual string
		OnGetUsage(string format) {
			return "";
		}

		/// <summary>
		/// Gets the additional options usage.
		/// </summary>
		/// <param name="format">The format.</param>
		protected virtual string
		OnGetOptionUsage(string format) {
			var ret = "";
			ret += GetQuietUsage(format);
			ret += "\n";
			ret += GetShowUsageUsage(format);
			return ret;
		}

		#endregion

		/// <summary>
		/// Tries to validate this instance.
		/// </summary>
		/// <returns></returns>
		public bool
		TryValidate() {
			// Any failure counts, including the usage request thrown by Validate.
			try {
				Validate();
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Validates this instance.
		/// </summary>
		public void
		Validate() {
			// Marks are cleared first so only arguments read during this validation count as
			// accessed.
			ResetAccessed();
			if (ShowUsage) {
				// A usage request wins over every other check and is signalled as an exception
				// flagged IsUsageRequest.
				throw new CommandLineException() { IsUsageRequest = true };
			}

			// Derived checks must read each argument they accept, or it is reported as unexpected
			// below.
			OnValidate();

			if (EnableUnaccessedArgumentCheck) {
				// The application name at index 0 is skipped.
				var unaccessed = GetUnaccessedArguments(true);
				if (unaccessed.Count > 0) {
					var error = new LocalizedString(GetType(), "UnexpectedArguments", "The following arguments were not expected: {0}.");
					throw new CommandLineException(string.Format(error, StringExtensions.Join(",", unaccessed)));
				}
			}
		}

		/// <summary>
		/// Derived classes can add their own validation code here.
		/// </summary>
		protected virtual void
		OnValidate() {
		}

		/// <summary>
		/// Gets a value indicating whether to enable automatic unaccessed argument validity check.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [enable unaccessed argument check]; otherwise, <c>false</c>.
		/// </value>
		protected virtual bool
		EnableUnaccessedArgumentCheck {
			// Derived builders that accept free-form arguments can turn this check off.
			get { return true; }
		}
	}
}
