using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Fax.Localization;

namespace Fax.Text {

	/// <summary> Provides a command line construction and parsing support. </summary>
	public class CommandLineBuilder {
		private readonly List<string> arguments = new List<string>();
		/// <summary>
		/// Indexes read through Find or the indexer; GetUnaccessedIndices reports the rest.
		/// Positions are not shifted when Remove deletes an earlier argument.
		/// </summary>
		private readonly HashSet<int> queriedIndexes = new HashSet<int>();

		/// <summary>
		/// The first separator is the one written by MakeArgument; all of them are recognized when
		/// splitting.
		/// </summary>
		private readonly char[] separators = DefaultSeparators;
		private readonly bool ignoreCase = true;
		/// <summary>
		/// Replaces a bare quote inside a value that must be wrapped in quotes because it has
		/// spaces.
		/// </summary>
		private readonly string escapedQuote = @"\""";

		/// <summary> Initializes a new instance of the <see cref="CommandLineBuilder"/> class. </summary>
		public CommandLineBuilder() {
		}

		/// <summary> Initializes a new instance of the <see cref="CommandLineBuilder"/>
		/// class with the specified command line.</summary>
		/// <param name="commandLine">The command line.</param>
		public CommandLineBuilder(string commandLine) {
			// Uses the default case-insensitive comparison, "=" separator and backslash-quote
			// escape.
			Append(ParseCommandLine(commandLine));
		}

		/// <summary> Initializes a new instance of the <see cref="CommandLineBuilder"/> class. </summary>
		/// <param name="collection">The collection.</param>
		public CommandLineBuilder(IEnumerable<string> collection) : this() {
			Append(collection);
		}

		/// <summary> Initializes a new instance of the <see cref="CommandLineBuilder"/> class. </summary>
		/// <param name="ignoreCase">if set to <c>true</c> ignore the case.</param>
		/// <param name="escapedQuote">The escaped quote.</param>
		/// <param name="separators">The separators.</param>
		/// <exception cref="ArgumentNullException">If the specified <paramref name="escapedQuote"/> is null.</exception>
		/// <exception cref="ArgumentNullException">If the specified <paramref name="separators"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If the specified <paramref name="separators"/> is empty.</exception>
		/// <exception cref="ArgumentOutOfRangeException">If the specified <paramref name="separators"/> contains the space character.</exception>
		public
		CommandLineBuilder(bool ignoreCase, string escapedQuote, char[] separators) {
			if (null == escapedQuote) {
				throw new ArgumentNullException("escapedQuote");
			}
			if (null == separators) {
				throw new ArgumentNullException("separators");
			}
			// At least one separator is needed because MakeArgument always writes separators[0].
			if (separators.Length == 0) {
				throw new ArgumentOutOfRangeException("separators", new LocalizedString(GetType(), "MustContainAtLeastOneCharacter", "Must contain at least one character."));
			}
			foreach (var item in separators) {
				// A space separator would split tokens that ParseCommandLine already split on
				// spaces.
				if (item == ' ') {
					throw new ArgumentOutOfRangeException("separators",
						new LocalizedString(GetType(), "SeparatorCannotBeSpace", "The space character cannot be used as a separator."));
				}
			}

			this.ignoreCase = ignoreCase;
			this.escapedQuote = escapedQuote;
			this.separators = separators;
		}

		#region Appending
		/// <summary>
		/// Appends the specified argument.
		/// </summary>
		/// <param name="argument">The argument.</param>
		public void
		Append(string argument) {
			// Trimmed, checked and quoted as needed; duplicates are kept, but Find only ever sees
			// the first argument with a given name.
			var goodArgument = PrepareArgument(argument);
			arguments.Add(goodArgument);
		}

		/// <summary> Appends the specified name. </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public void
		Append(string name, object value) {
			var goodName = PrepareName(name);
			var goodValue = PrepareValue(value);

			// The name has no quoting while the value is quoted if it has spaces, e.g. name "-out"
			// and value "a b" give -out="a b".
			var argument = MakeArgument(goodName, goodValue);
			arguments.Add(argument);
		}

		/// <summary> Appends the specified collection. </summary>
		/// <param name="collection">The collection.</param>
		public void
		Append(IEnumerable<string> collection) {
			foreach (var item in collection) {
				Append(item);
			}
		}
		#endregion Appending
		#region Accessing arguments
		/// <summary> Provides indexed access to the specified command line argument position. </summary>
		/// <param name="position">The position.</param>
		/// <exception cref="ArgumentOutOfRangeException">If the <paramref name="position"/> is invalid.</exception>
		/// <returns></returns>
		public string
		this[int position] {
			get {
				if (position < 0 || position >= Count) {
					throw new ArgumentOutOfRangeException("position");
				}
				var ret = arguments[position];
				// Reading by position also counts as access for the unaccessed-argument check.
				queriedIndexes.Add(position);
				return ret;
			}
		}

		/// <summary> Determines whether the specified argument exists. </summary>
		/// <param name="name">The argument name.</param>
		/// <returns>
		/// 	<c>true</c> if the specified argument exists; otherwise, <c>false</c>.
		/// </returns>
		public bool
		Contains(string name) {
			int index; string value;
			return Find(name, out index, out value);
		}

		/// <summary> Determines whether the specified argument exists and contains a value. </summary>
		/// <param name="name">The argument name.</param>
		/// <returns>
		/// 	<c>true</c> if the specified argument exists and contains a value; otherwise, <c>false</c>.
		/// </returns>
		public bool
		ContainsValue(string name) {
			int index; string value;
			var ret = Find(name, out index, out value);
			return ret && (null != value);
		}

		/// <summary> Gets the argument info. </summary>
		/// <param name="name">The argument name.</param>
		/// <returns></returns>
		public ArgumentInfo
		Lookup(string name) {
			int index; string value;
			var ret = Find(name, out index, out value);
			// For a missing name the position is -1 and the value null.
			return new ArgumentInfo(name, ret, index, value);
		}

		/// <summary> Gets the argument iinfo for all the arguments and switches. </summary>
		/// <returns></returns>
		public List<ArgumentInfo>
		GetArguments() {
			var ret = new List<ArgumentInfo>();
			var index = 0;
			foreach (var item in arguments) {
				string name, value;
				// Names keep their prefix and quoted bare arguments lose their quotes.
				Split(item, out name, out value);
				// Positions here are the current list positions, which shift after Remove.
				ret.Add(new ArgumentInfo(name, true, index++, value));
			}
			return ret;
		}
		#endregion Acccessing arguments

		#region Setting values
		/// <summary>
		/// Gets the value of the specified argument.
		/// </summary>
		/// <typeparam name="T">The type of the
		/// value to convert the argument name to.</typeparam>
		/// <param name="name">The argument name.</param>
		/// <returns>The converted value of the specified argument name.</returns>
		/// <exception cref="CommandLineException">If the argument is missing, or its value is missing or cannot be converted.</exception>
		public T
		GetValue<T>(string name) {
			int index; string value;
			var found = Find(name, out index, out value);
			if (!found) {
				// Unlike the overloads with a default, a missing argument is an error here.
				throw new CommandLineException(string.Format(MissingArgumentError, name));
			}

			if (null == value) {
				throw new CommandLineException(string.Format(MissingValueError, name));
			}

			return ConvertValue(name, value, default(T));
		}

		/// <summary> Gets the value of the specified argument. </summary>
		/// <typeparam name="T">The type of the
		/// value to convert the argument name to.</typeparam>
		/// <param name="name">The argument name.</param>
		/// <param name="defaultValue">The value to use if the argument could not be found.</param>
		/// <returns>The converted value of the specified argument name.</returns>
		/// <exception cref="CommandLineException">If the argument or its value cannot be converted.</exception>
		public T
		GetValue<T>(string name, T defaultValue) {
			return GetValue(name, defaultValue, true);
		}

		/// <summary> Gets the value of the specified argument. </summary>
		/// <typeparam name="T">The type of the
		/// value to convert the argument name to.</typeparam>
		/// <param name="name">The argument name.</param>
		/// <param name="defaultValue">The value to use if the argument could not be found or has no value.</param>
		/// <param name="throwExceptionIfValueMissing">if set to <c>true</c> throw an exception if value is missing.</param>
		/// <returns>The converted value of the specified argument name.</returns>
		/// <exception cref="CommandLineException">If the argument or its value cannot be converted.</exception>
		public T
		GetValue<T>(string name, T defaultValue, bool throwExceptionIfValueMissing) {
			int index; string value;
			// A missing argument falls through to the default; only a present argument without a
			// value may throw.
			if ((Find(name, out index, out value) && value == null) && throwExceptionIfValueMissing) {
				throw new CommandLineException(string.Format(MissingValueError, name));
			}
			
			// When the value is null, the default is returned as it is.
			return ConvertValue(name, value, defaultValue);
		}

		/// <summary>
		/// Gets the value of the specified switch.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		/// <exception cref="CommandLineException">If the specified switch has a value.</exception>
		public bool
		GetSwitch(string name) {
			int index; string value;
			var ret = Find(name, out index, out value);
			// A name written with a value is an error for a switch, not just false.
			if (ret && value != null) {
				throw new CommandLineException(string.Format(UnexpectedValueError, name));
			}
			return ret;
		}
		
		/// <summary> Sets the value of the specified argument. </summary>
		/// <typeparam name="T">The type of the
		/// <param name="name">The argument name.</param>
		/// <param name="value">The value.</param>
		/// value.</typeparam>
		public void
		SetValue<T>(string name, T value) {
			// Assume value is specified without any quotes.
			var goodValue = PrepareValue(value.ToString());

			int index; string oldValue;
			// An existing argument is edited in place, keeping its position and any access mark.
			if (Find(name, out index, out oldValue)) {
				var oldArgument = arguments[index];
				if (oldValue != null) {
					// Everything up to and including the original separator is kept, so its name
					// spelling and separator character stay as first written.
					var separatorIndex = oldArgument.IndexOfAny(separators);
					arguments[index] = oldArgument.Substring(0, separatorIndex + 1) + goodValue;
				} else {
					arguments[index] = MakeArgument(name, goodValue);
				}
			} else {
				// Append prepares the raw value again, which gives the same text as goodValue.
				Append(name, value);
			}
		}
		
		/// <summary> Sets the value of the specified switch. </summary>
		/// <param name="name">The argument name.</param>
		/// <param name="value">if set to <c>true</c> add the switch, otherwise remove it. </param>
		/// <exception cref="CommandLineException">If the specified switch has a value.</exception>
		public void
		SetSwitch(string name, bool value) {
			if (value) {
				int index; string oldValue;
				var found = Find(name, out index, out oldValue);
				if (found) {
					if (oldValue != null) {
						// Switch with value assigned became a switch.
						Remove(name);
						Append(name); // Switch was there, no value, just set it again.
					} // Else: Already a valid switch.
				} else {
					Append(name);
				}
			} else {
				Remove(name);
			}
		}
		#endregion Setting values

		#region Removing and tracking
		/// <summary>
		/// Removes the specified argument regardless if it is a switch or an argument.
		/// </summary>
		/// <param name="name">The argument name.</param>
		/// <returns><c>true</c> if the if the specified argument name existed; otherwise, <c>false</c>.</returns>
		public bool
		Remove(string name) {
			int index; string value;
			var ret = Find(name, out index, out value);
			if (ret) {
				// Only the first match is removed; later duplicates stay.
				arguments.RemoveAt(index);
			}
			return ret;
		}

		/// <summary>
		/// Gets the unaccessed argument indexes.
		/// </summary>
		/// <param name="ignoreFirstArgument">if set to <c>true</c> ignore the first argument, which is the application name.</param>
		/// <returns></returns>
		public List<int>
		GetUnaccessedIndices(bool ignoreFirstArgument) {
			var ret = new List<int>();
			// Index 0 is skipped when the first argument is the application name.
			for (var i = ignoreFirstArgument ? 1 : 0; i < Count; i++) {
				if (!queriedIndexes.Contains(i)) {
					ret.Add(i);
				}
			}
			return ret;
		}

		/// <summary>
		/// Gets the unaccessed arguments.
		/// </summary>
		/// <param name="ignoreFirstArgument">if set to <c>true</c> ignore the first argument, which is the application name.</param>
		/// <returns></returns>
		public List<string>
		GetUnaccessedArguments(bool ignoreFirstArgument) {
			var ret = new List<string>();
			var unaccessedIndices = GetUnaccessedIndices(ignoreFirstArgument);
			foreach (var i in unaccessedIndices) {
				// The indexer marks each index as accessed, so a second call returns an empty list
				// unless ResetAccessed runs in between.
				ret.Add(this[i]);
			}
			return ret;
		}

		/// <summary>
		/// Gets the anonymous arguments (those that do not start with the specified prefix).
		/// </summary>
		/// <param name="prefix">The prefix.</param>
		/// <param name="ignoreFirstArgument">if set to <c>true</c> ignore the first argument.</param>
		/// <returns>A list of arguments without name.</returns>
		public IList<string>
		GetAnonymousArguments(string prefix, bool ignoreFirstArgument = false) {
			// Arguments whose name lacks the prefix; the first argument (the application name) is
			// skipped when ignoreFirstArgument is set.
			var ret = 
				(from argInfo in GetArguments()
				where !argInfo.Name.StartsWith(prefix) && !(ignoreFirstArgument && argInfo.Position == 0)
				orderby argInfo.Position
				select argInfo.Name).ToList();
			return ret;
		}

		/// <summary> Resets the builder argument accessed indicators. </summary>
		public void
		ResetAccessed() {
			queriedIndexes.Clear();
		}

		/// <summary> Clears all command line arguments and switches. </summary>
		public void
		Clear() {
			// Access marks are kept; ResetAccessed clears them separately.
			arguments.Clear();
		}
		#endregion Remove and track

		#region Getting and setting the command line
		/// <summary> Returns a <see cref="System.String"/> that represents the arguments, including the application name. </summary>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		public override string
		ToString() {
			var ret = new StringBuilder();
			foreach (var argument in arguments) {
				if (ret.Length > 0) {
					ret.Append(" ");
				}
				ret.Append(argument);
			}
			return ret.ToString();
		}

		/// <summary> Gets or sets the command line. </summary>
		/// <value>The command line.</value>
		public string
		CommandLine {
			get { return ToString(); }
			set {
				Clear();
				// The parsed tokens go through Append, so they are trimmed, checked and quoted
				// again.
				Append(ParseCommandLine(value));
			}
		}
		#endregion

		/// <summary> Gets the number of arguments. </summary>
		/// <value>The count.</value>
		public int
		Count {
			get { return arguments.Count; }
		}

		/// <summary> Gets a value indicating whether arguments are case insensitive. </summary>
		/// <value><c>true</c> if [ignore case]; otherwise, <c>false</c>.</value>
		public bool
		IgnoreCase {
			get { return ignoreCase; }
		}

		/// <summary> Gets the escaped quote string used when command line contains quotes. </summary>
		/// <value>The escaped quote.</value>
		public string
		EscapedQuote {
			get { return escapedQuote; }
		}

		/// <summary> Gets the name/value separators. </summary>
		/// <value>The separators.</value>
		public char[]
		Separators {
			get { return separators; }
		}

		// Helpers:
		/// <summary>
		/// Locate the argument and optional value associated with the specified name.
		/// </summary>
		/// <param name="name">The argument name.</param>
		/// <param name="index">The argument index.</param>
		/// <param name="value">The argument value if it exists. <c>null</c> otherwise.</param>
		/// <returns><c>true</c> if the argument was found; otherwise, <c>false</c>.</returns>
		private bool
		Find(string name, out int index, out string value) {
			var exists = false;
			// Invariant culture, so matching does not vary with the machine's culture.
			var comparison = IgnoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;
			string argValue = null;
			var argIndex = 0;
			string nameFound;
			foreach (var argument in arguments) {
				Split(argument, out nameFound, out argValue);
				// Comparison is on the whole name, prefix included.
				if (string.Compare(name, nameFound, comparison) == 0) {
					exists = true;
					break;
				}
				++argIndex;
			}
			index = exists ? argIndex : -1;
			value = exists ? argValue : null;
			if (exists) {
				// Any successful lookup, including Contains, counts as access.
				queriedIndexes.Add(index);
			}
			return exists;
		}

		/// <summary> Ensures the argument value is quoted if it contains spaces. </summary>
		/// <param name="arg">The argument to modify.</param>
		/// <returns></returns>
		private string
		EnsureQuoted(string arg) {
			// Only values containing a space are wrapped; e.g. say "hi" there becomes "say \"hi\"
			// there" in quotes with the default escape. Values already wrapped are left as they
			// are.
			if (arg.Contains(" ") && !IsQuoted(arg)) {
				if (arg.Contains("\"")) {
					arg = arg.Replace("\"", escapedQuote);
				}
				arg = '"' + arg + '"';
			}
			return arg;
		}

		/// <summary> Builds an argument from good value and name. </summary>
		/// <param name="goodName">The name must be fixed up before being passed in.</param>
		/// <param name="goodValue">The value must be fixed up before being passed in.</param>
		/// <returns></returns>
		private string
		MakeArgument(string goodName, string goodValue) {
			// Always writes the first separator: "-a" and "1" give "-a=1" by default.
			return goodName + separators[0] + goodValue;
		}

		/// <summary> Prepares a name to be embedded into an argument. </summary>
		/// <param name="name">The argument name.</param>
		/// <exception cref="ArgumentNullException">If the specified <paramref name="name"/> is null.</exception>
		/// <exception cref="ArgumentException">
		/// If the specified <paramref name="name"/> is empty or
		/// consists entirely of spaces or contains spaces.
		/// </exception>
		/// <returns></returns>
		private static string
		PrepareName(string name) {
			if (name == null) {
				throw new ArgumentNullException("name");
			}

			// Trim.
			var ret = name.Trim();
			if (ret == string.Empty) {
				throw new ArgumentException("Name cannot be empty or or consist entirely of spaces.");
			}
			// A space would make the name split into two tokens when the command line is parsed
			// again.
			if (ret.Contains(" ")) {
				throw new ArgumentException("Name cannot contain spaces.");
			}

			return ret;
		}

		/// <summary> Prepares an argument to be added to the builder. </summary>
		/// <param name="argument">The argument to be prepared.</param>
		/// <exception cref="ArgumentNullException">If the specified <paramref name="argument"/> is null.</exception>
		/// <exception cref="ArgumentException">
		/// If the specified <paramref name="argument"/> is empty or
		/// consists entirely of spaces or contains an invalid argument name.
		/// </exception>
		/// <returns></returns>
		private string
		PrepareArgument(string argument) {
			if (argument == null) {
				throw new ArgumentNullException("argument");
			}

			// Trim.
			var ret = argument.Trim();
			if (ret == string.Empty) {
				throw new ArgumentException("Argument cannot be empty or consist entirely of spaces.");
			}
			
			// Does it contain name separator?
			string name, value; Split(ret, out name, out value);
			// Without a separator the whole text is one name and may be quoted, e.g. a path with
			// spaces.
			if (null == value) {
				ret = EnsureQuoted(name);
			} else {
				// Only the part before the first separator must be free of spaces.
				if (name.Contains(" ")) {
					throw new ArgumentException("Argument name cannot contain spaces.");
				}
				ret = MakeArgument(name, EnsureQuoted(value));
			}

			return ret;
		}

		/// <summary>
		/// Prepares the value to be added to an argument.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <exception cref="ArgumentNullException">If the specified <paramref name="value"/> is null.</exception>
		/// <returns></returns>
		private string
		PrepareValue(object value) {
			if (null == value) {
				throw new ArgumentNullException("value");
			}

			// Trim.
			var ret = value.ToString().Trim();

			// No need to make sure value contains no name separator. We prepend the value with a name always.
			ret = EnsureQuoted(ret);
			return ret;
		}

		/// <summary> Splits the specified arg into name and value. </summary>
		/// <param name="argument">The argument to split.</param>
		/// <param name="name">The argument name.</param>
		/// <param name="value">The argument value. <c>null</c> if no <see cref="Separators"/> are found.</param>
		protected void
		Split(string argument, out string name, out string value) {
			// A fully quoted argument is a name with no value even if it holds a separator, e.g.
			// "\"a=b\"" yields name a=b.
			if (IsQuoted(argument)) {
				name = argument.Substring(1, argument.Length - 2);
				value = null;
				return;
			}
			// The first separator splits the text, so the value may contain more separators:
			// "-x=a=b" gives value "a=b".
			var index = argument.IndexOfAny(separators);
			if (index == -1) {
				name = argument;
				value = null;
			} else {
				name = argument.Substring(0, index);
				value = argument.Substring(index + 1);
				// Only the outer quotes are stripped; escaped quotes inside stay escaped.
				if (IsQuoted(value)) {
					value = value.Substring(1, value.Length - 2);
				}
			}
		}

		/// <summary>
		/// Determines whether the argument is quoted.
		/// </summary>
		/// <param name="argument">The argument to check.</param>
		/// <returns>
		/// 	<c>true</c> if the argument is quoted; otherwise, <c>false</c>.
		/// </returns>
		private static bool
		IsQuoted(string argument) {
			// A lone quote character does not count as quoted; the length check also keeps
			// indexing in range for empty text.
			return 
				argument.Length >= 2 &&
				argument[0] == '"' &&
				argument[argument.Length - 1] == '"';
		}

		/// <summary> Converts the value to the specified type. </summary>
		/// <typeparam name="T">The type to convert the value to.</typeparam>
		/// <param name="name">The argument name. This is used for error reporting.</param>
		/// <param name="value">The value to convert.</param>
		/// <param name="defaultValue">The value to use if value is missing.</param>
		/// <exception cref="CommandLineException">The value cannot be converted to the specified type.</exception>
		/// <returns>The converted value or the default value if value is <c>null</c>.</returns>
		private static T
		ConvertValue<T>(string name, string value, T defaultValue) {
			if (null == value) {
				return defaultValue;
			}

			var ret = default(T);
			if (null != value) {
				try {
					// Enum names are case sensitive here, and numeric text is also accepted by
					// Enum.Parse.
					if (typeof(T).IsEnum) {
						ret = (T)Enum.Parse(typeof(T), value);
					} else if (typeof(T) == typeof(Guid)) {
						ret = (T)(object)Guid.Parse(value);
					} else if (typeof(T) == typeof(Version)) {
						ret = (T)(object)Version.Parse(value);
					} else {
						// Convert.ChangeType uses the current culture, so number formats follow
						// the machine's settings.
						ret = (T)Convert.ChangeType(value, typeof(T));
					}
				} catch (Exception ex) {
					// Every parse failure becomes a CommandLineException naming the argument, the
					// target type and the text.
					throw new CommandLineException(string.Format(ConversionError, name, typeof(T).Name, value), ex);
				}
			}

			return ret;
		}

		/// <summary> Parses the specified command line. </summary>
		/// <param name="commandLine">The command line.</param>
		/// <exception cref="ArgumentNullException">If the specified <paramref name="commandLine"/> is null.</exception>
		/// <returns></returns>
		public static string[]
		ParseCommandLine(string commandLine) {
			if (null == commandLine) {
				throw new ArgumentNullException("commandLine");
			}
			// Three alternatives in priority order: tokens with balanced quotes that may hold
			// spaces, a token with an opening quote that runs to the end of the text, and plain
			// space-separated tokens.
			var regEx = new 
				Regex("([^ \"]*\"[^\"]+\"[^ \"]*)+" +
				"|([^ \"]*\"[^\"$]+$)" +
				"|([^ ]+)");
			var parts = regEx.Matches(commandLine);
			var ret = new string[parts.Count];
			var index = 0;
			foreach (Match part in parts) {
				// Tokens keep their quotes; Split or StripQuotes removes them later.
				ret[index++] = part.Value;
			}
			return ret;
		}
		
		/// <summary> Strips the quotes from an argument. </summary>
		/// <param name="argument">The argument to strip quotes from.</param>
		/// <returns></returns>
		public static string
		StripQuotes(string argument) {
			var ret = argument;
			if (IsQuoted(argument)) {
				ret = argument.Substring(1, argument.Length - 2);
			}
			return ret;
		}

		/// <summary>
		/// Imports a command file.
		/// </summary>
		/// <param name="commandFile">The command file to import.</param>
		public void
		Include(string commandFile) {
			// Each line is read as a command line, so line breaks separate tokens as spaces do.
			var contents = File.ReadAllLines(commandFile);
			Append(contents.SelectMany(ParseCommandLine));
		}

		/// <summary>
		/// Gets the arguments.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string>
		GetArgumentsList() {
			// Returns the live list, so a caller can see later changes through it.
			return arguments;
		}

		private static readonly char[] DefaultSeparators = new [] {'='};

		// Errors.
		static readonly LocalizedString MissingArgumentError = new LocalizedString(typeof(CommandLineBuilder), "MissingArgumentError", "Argument '{0}' was not found.");
		static readonly LocalizedString MissingValueError = new LocalizedString(typeof(CommandLineBuilder), "MissingValueError", "Argument '{0}' does not have a value assigned to it.");
		static readonly LocalizedString UnexpectedValueError = new LocalizedString(typeof(CommandLineBuilder), "UnexpectedValueError", "Argument '{0}' should not have a value assigned to it.");
		static readonly LocalizedString ConversionError = new LocalizedString(typeof(CommandLineBuilder), "ConversionError", "Argument '{0}' expects a value of type '{1}' but the specified value is '{2}'.");
	}
}
