using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using Fax.Localization;

namespace Fax.Text
{
	/// <summary>
	/// Information about arguments in a command line.
	/// </summary>
	public struct ArgumentInfo
	{
		/// <summary>
		/// Position is -1 and Value is null when Exists is false.
		/// </summary>
		private readonly string name;
		private readonly bool exists;
		private readonly int position;
		private readonly string valueString;

		internal ArgumentInfo(string name, bool exists, int position, string valueString)
		{
			this.name = name;
			this.exists = exists;
			this.position = position;
			this.valueString = valueString;
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets whether the argument exists.
		/// </summary>
		public bool Exists
		{
			get { return exists; }
		}

		/// <summary>
		/// Gets the position.
		/// </summary>
		/// <value>The position.</value>
		public int Position
		{
			get { return position; }
		}

		/// <summary>
		/// Gets whether the argument has a value.
		/// </summary>
		public bool HasValue
		{
			get { return valueString != null; }
		}

		/// <summary>
		/// Gets the value string.
		/// </summary>
		/// <value>The value.</value>
		public string Value
		{
			get { return valueString; }
		}
	}

	/// <summary>
	/// Allows you to build custom command line argument strings.
	/// </summary>
	/// <remarks>
	/// This classes provides an easy to use interface for building, reading, and manipulating raw arguments. It will 
	/// handle quoting things that have spaces and efficiently escape quotes wherever they occur in arguments. 
	/// There is not event handling since I didn't see the point for that.
	/// </remarks>
	public class CommandLineBuilder
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineBuilder"/> class.
		/// </summary>
		public CommandLineBuilder()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineBuilder"/> class using the default <see cref="Separators"/>.
		/// </summary>
		/// <param name="commandLine">The command line.</param>
		public CommandLineBuilder(string commandLine)
		{
			// This constructor uses the field defaults: separator '=', ignoring case, and
			// backslash-quote as the escaped quote.
			Append(ParseCommandLine(commandLine));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineBuilder"/> class using the default <see cref="Separators"/>.
		/// </summary>
		/// <param name="collection">The collection.</param>
		public CommandLineBuilder(IEnumerable<string> collection)
			: this()
		{
			Append(collection);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineBuilder"/> class.
		/// </summary>
		/// <param name="ignoreCase">if set to <c>true</c> case is ignored when searching for arguments.</param>
		/// <param name="escapedQuote">The quote character and any associated escape characters for quotes within arguments.</param>
		/// <param name="separators">The separators used to separate arguments.</param>
		public CommandLineBuilder(bool ignoreCase, string escapedQuote, char[] separators)
		{
			if (escapedQuote == null)
			{
				throw new ArgumentNullException("escapedQuote");
			}

			if (separators == null)
			{
				throw new ArgumentNullException("separators");
			}

			if (separators.Length == 0)
			{
				// Separators[0] is the separator written by MakeArgument, so at least one is
				// required.
				throw new ArgumentOutOfRangeException("separators", new LocalizedString(GetType(), "MustContainAtLeastOneCharacter", "Must contain at least one character."));
			}

			foreach (char separator in separators)
			{
				if (separator == ' ')
				{
					// A space separator would clash with ParseCommandLine splitting on spaces and
					// with quoting values that contain spaces.
					throw new ArgumentOutOfRangeException("separators", new LocalizedString(GetType(), "SeparatorCannotBeSpace", "The space character cannot be used as a separator."));
				}
			}

			this.ignoreCase = ignoreCase;
			this.escapedQuote = escapedQuote;
			this.separators = separators;
		}

		/// <summary>
		/// Appends the specified argument.
		/// </summary>
		/// <param name="argument">The argument.</param>
		public void Append(string argument)
		{
			// The argument is trimmed and quoted before it is stored; null, empty or all-space
			// input throws.
			string cleanArgument = PrepareArgument(argument);
			arguments.Add(cleanArgument);
		}

		/// <summary>
		/// Appends a trivially named argument.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public void Append(string name, object value)
		{
			string cleanName = PrepareName(name);
			string cleanValue = PrepareValue(value);
			string argument = MakeArgument(cleanName, cleanValue);
			arguments.Add(argument);
		}

		/// <summary>
		/// Appends the specified collection.
		/// </summary>
		/// <param name="collection">The collection.</param>
		public void Append(IEnumerable<string> collection)
		{
			foreach (string argument in collection)
			{
				Append(argument);
			}
		}

		/// <summary>
		/// Gets the list of arguments.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<string> GetArgumentsList()
		{
			return arguments;
		}

		/// <summary>
		/// Gets the argument by position.
		/// </summary>
		/// <param name="position">The position.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentOutOfRangeException">position</exception>
		public string this[int position]
		{
			get
			{
				if (position < 0 || position >= Count)
				{
					throw new ArgumentOutOfRangeException("position");
				}

				string argument = arguments[position];
				// Reading by index marks the position as accessed, just as a lookup by name does.
				queriedIndexes.Add(position);
				return argument;
			}
		}

		/// <summary>
		/// Determines whether the specified name exists.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public bool Contains(string name)
		{
			int index;
			string value;
			// Find marks the match as accessed, so checking for existence also counts as using the
			// argument.
			return Find(name, out index, out value);
		}

		/// <summary>
		/// Determines whether [contains value] [the specified name].
		/// </summary>
		/// <param name="name">The argument name.</param>
		/// <returns>If the argument has a value; otherwise <c>false</c>.</returns>
		public bool ContainsValue(string name)
		{
			int index;
			string valueString;
			bool result = Find(name, out index, out valueString);
			return result && valueString != null;
		}

		/// <summary>
		/// Looks up an argument.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public ArgumentInfo Lookup(string name)
		{
			int index;
			string value;
			bool result = Find(name, out index, out value);
			// A missing name gives Exists false, Position -1 and a null Value.
			return new ArgumentInfo(name, result, index, value);
		}

		/// <summary>
		/// Gets the argument ist.
		/// </summary>
		/// <returns>The list of arguments.</returns>
		public List<ArgumentInfo> GetArguments()
		{
			var list = new List<ArgumentInfo>();
			int index = 0;

			foreach (string arg in arguments)
			{
				string name;
				string value;
				// This splits the argument but calls no Find, so listing arguments does not mark
				// them accessed.
				Split(arg, out name, out value);
				list.Add(new ArgumentInfo(name, true, index++, value));
			}

			return list;
		}

		/// <summary>
		/// Gets the value for the specified name.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		/// <exception cref="CommandLineException">Thrown if argument does not exist or a value could not be parsed from the argument.</exception>
		public T GetValue<T>(string name)
		{
			int index;
			string value;
			bool found = Find(name, out index, out value);

			if (!found)
			{
				throw new CommandLineException(String.Format(MissingArgumentError, name));
			}

			if (value == null)
			{
				throw new CommandLineException(String.Format(MissingValueError, name));
			}

			return ConvertValue(name, value, default(T));
		}

		/// <summary>
		/// Gets the value for the specified name.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="name">The name.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <returns></returns>
		/// <exception cref="CommandLineException">Thrown if the argument has no value or a value could not be parsed from the argument.</exception>
		public T GetValue<T>(string name, T defaultValue)
		{
			return GetValue(name, defaultValue, true);
		}

		/// <summary>
		/// Gets the value for the specified name.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="name">The name.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="throwExceptionIfValueMissing">if set to <c>true</c> an exception is thrown when the argument exists without a value.</param>
		/// <returns></returns>
		/// <exception cref="CommandLineException">Thrown if the argument has no value and this is not allowed, or a value could not be parsed from the argument.</exception>
		public T GetValue<T>(string name, T defaultValue, bool throwExceptionIfValueMissing)
		{
			int index;
			string value;

			// When the argument is absent, value stays null and ConvertValue falls back to the
			// default value.
			if (Find(name, out index, out value) && value == null)
			{
				if (throwExceptionIfValueMissing)
				{
					throw new CommandLineException(String.Format(MissingValueError, name));
				}
			}

			return ConvertValue(name, value, defaultValue);
		}

		/// <summary>
		/// Gets the value of a named switch.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>If and only if the switch exists and has no value associated with it.</returns>
		/// <exception cref="CommandLineException">Thrown if argument has a value attached to it.</exception>
		public bool GetSwitch(string name)
		{
			int index;
			string value;
			bool found = Find(name, out index, out value);

			// An argument that carries a value is an error for a switch and is not treated as
			// false.
			if (found && value != null)
			{
				throw new CommandLineException(String.Format(UnexpectedValueError, name));
			}

			return found;
		}

		/// <summary>
		/// Sets the value for the specified name.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public void SetValue<T>(string name, T value)
		{
			// A null value throws NullReferenceException here, before PrepareValue's null check
			// runs.
			string cleanValue = PrepareValue(value.ToString());
			int index;
			string currentValue;

			// Set the value of an existing argument.
			if (Find(name, out index, out currentValue))
			{
				string currentArgument = arguments[index];

				if (currentValue != null)
				{
					// Update the current value without changing the current argument format.
					int separator = currentArgument.IndexOfAny(separators);
					arguments[index] = currentArgument.Substring(0, separator + 1) + cleanValue;
				}
				else
				{
					// THis argument is in a state of flux between a switch and an argument, so just assign it in standard way.
					arguments[index] = MakeArgument(name, cleanValue);
				}
			}
			else
			{
				// Create a new argument.
				Append(name, value);
			}
		}

		/// <summary>
		/// Sets the associated switch.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">if set to <c>true</c> create the switch; otherwise false to remove it.</param>
		public void SetSwitch(string name, bool value)
		{
			if (value)
			{
				int index;
				string currentValue;
				bool found = Find(name, out index, out currentValue);

				if (found)
				{
					if (currentValue != null)
					{
						// A valued argument becomes a bare switch by removing it and then
						// appending it again at the end, which changes its position.
						Remove(name);
						Append(name);
					}
				}
				else
				{
					Append(name);
				}
			}
			else
			{
				this.Remove(name);
			}
		}

		/// <summary>
		/// Removes the specified argument.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public bool Remove(string name)
		{
			int index;
			string value;
			bool found = Find(name, out index, out value);

			if (found)
			{
				// Only the first match is removed, and later indexes shift down by one while
				// queriedIndexes keeps the old positions.
				arguments.RemoveAt(index);
			}

			return found;
		}

		/// <summary>
		/// Gets the list of arguments that haven't be queried directly yet.
		/// </summary>
		/// <param name="ignoreFirstArgument">if set to <c>true</c> the first argument is ignored since it doesn't contain parameters.</param>
		/// <returns>The list of un-accessed arguments.</returns>
		public List<int> GetUnaccessedIndices(bool ignoreFirstArgument)
		{
			var list = new List<int>();

			// Index 0 is skipped when asked, since it usually holds the program path.
			for (int i = (!ignoreFirstArgument ? 0 : 1); i < Count; ++i)
			{
				if (!queriedIndexes.Contains(i))
				{
					list.Add(i);
				}
			}

			return list;
		}

		/// <summary>
		/// Gets the list of arguments that haven't be queried directly yet.
		/// </summary>
		/// <param name="ignoreFirstArgument">if set to <c>true</c> the first argument is ignored since it doesn't contain parameters.</param>
		/// <returns>The list of un-accessed arguments.</returns>
		public List<string> GetUnaccessedArguments(bool ignoreFirstArgument)
		{
			var list = new List<string>();

			var indexes = GetUnaccessedIndices(ignoreFirstArgument);

			foreach (int index in indexes)
			{
				// Going through the indexer marks each returned argument as accessed, so a second
				// call returns nothing until ResetAccessed.
				list.Add(this[index]);
			}

			return list;
		}

		/// <summary>
		/// Gets anonymous arguments, that is arguments without the command format prefix.
		/// </summary>
		/// <param name="prefix">The command prefix (the '/' in '/V' for example).</param>
		/// <param name="ignoreFirstArgument">if set to <c>true</c> the first argument is ignored since it doesn't contain parameters.</param>
		/// <returns>The list of anonymous arguments.</returns>
		public IList<string> GetAnonymousArguments(string prefix, bool ignoreFirstArgument)
		{
			// The first argument is skipped when ignoreFirstArgument is set; any other argument whose
			// name lacks the prefix is returned.
			return GetArguments().Where(arg => !arg.Name.StartsWith(prefix) && !(ignoreFirstArgument && arg.Position == 0)).OrderBy(arg => arg.Position).Select(arg => arg.Name).ToList();
		}

		/// <summary>
		/// Resets all query items.  Normally this is not needed unless you are using GetUnaccessedArguments.
		/// </summary>
		public void ResetAccessed()
		{
			queriedIndexes.Clear();
		}

		/// <summary>
		/// Clears this instance.
		/// </summary>
		public void Clear()
		{
			// queriedIndexes is left as it is, so old positions can still count as accessed after
			// new arguments are added.
			arguments.Clear();
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			var sb = new StringBuilder();

			foreach (string argument in arguments)
			{
				if (sb.Length > 0)
				{
					sb.Append(" ");
				}

				sb.Append(argument);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Gets or sets the command line.
		/// </summary>
		public string CommandLine
		{
			get
			{
				return ToString();
			}

			set
			{
				Clear();
				Append(ParseCommandLine(value));
			}
		}

		/// <summary>
		/// Gets the count.
		/// </summary>
		public int Count
		{
			get
			{
				return arguments.Count;
			}
		}

		/// <summary>
		/// Gets the ignore case.
		/// </summary>
		public bool IgnoreCase
		{
			get
			{
				return ignoreCase;
			}
		}

		/// <summary>
		/// Gets the escaped quote.
		/// </summary>
		public string EscapedQuote
		{
			get
			{
				return escapedQuote;
			}
		}

		/// <summary>
		/// Gets the separators.
		/// </summary>
		public char[] Separators
		{
			get
			{
				return separators;
			}
		}

		/// <summary>
		/// Looks for exact name in the command line.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="index">The index.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		private bool Find(string name, out int index, out string value)
		{
			bool found = false;
			// Names compare ordinally, ignoring case by default.
			StringComparison comp = IgnoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			string currentValue = null;

			int i = 0;
			foreach (string argument in arguments)
			{
				string currentName;
				Split(argument, out currentName, out currentValue);

				// The first argument in order wins, so a duplicate name later on is never seen.
				if (String.Compare(name, currentName, comp) == 0)
				{
					found = true;
					break;
				}

				++i;
			}

			index = found ? i : -1;
			value = found ? currentValue : null;

			// Mark it queried.
			if (found)
			{
				queriedIndexes.Add(index);
			}

			return found;
		}

		/// <summary>
		/// Ensures the argument is quoted if it contains spaces.
		/// </summary>
		/// <param name="arg">The argument.</param>
		/// <returns></returns>
		private string EnsureQuoted(string arg)
		{
			// Only spaces cause quoting; an argument with tabs or quotes alone is left bare.
			if (arg.Contains(" "))
			{
				if (!IsQuoted(arg))
				{
					if (arg.Contains("\""))
					{
						// Inner quotes are escaped before wrapping, for example a "b" becomes "a
						// \"b\"" with the default escape.
						arg = arg.Replace("\"", escapedQuote);
					}

					arg = '"' + arg + '"';
				}
			}

			return arg;
		}

		/// <summary>
		/// Makes the argument string out of it's proper components.
		/// </summary>
		/// <param name="goodName">The good name.</param>
		/// <param name="goodValue">The good value.</param>
		/// <returns></returns>
		private string MakeArgument(string goodName, string goodValue)
		{
			// Always written with the first separator, for example name "x" and value "1" give
			// "x=1".
			return goodName + separators[0] + goodValue;
		}

		/// <summary>
		/// Prepares the name for storage or lookup.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">Thrown if name is null.</exception>
		/// <exception cref="System.ArgumentException">Thrown if name is empty or consists entirely of spaces after trimming.</exception>
		private static string PrepareName(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			string cleanName = name.Trim();

			if (cleanName == String.Empty)
			{
				throw new ArgumentException("Name cannot be empty or or consist entirely of spaces.");
			}

			// Checked after trimming, so only inner spaces are rejected.
			if (cleanName.Contains(" "))
			{
				throw new ArgumentException("Name cannot contain spaces.");
			}

			return cleanName;
		}

		/// <summary>
		/// Prepares the argument for storage.
		/// </summary>
		/// <param name="argument">The argument.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">Thrown if argument is null.</exception>
		/// <exception cref="System.ArgumentException">Thrown if argument is empty or consists entirely of spaces after trimming.</exception>
		private string PrepareArgument(string argument)
		{
			if (argument == null)
			{
				throw new ArgumentNullException("argument");
			}

			string cleanArgument = argument.Trim();
			if (cleanArgument == String.Empty)
			{
				throw new ArgumentException("Argument cannot be empty or consist entirely of spaces.");
			}

			string name;
			string value;
			Split(cleanArgument, out name, out value);

			if (value == null)
			{
				// With no separator the whole argument is the name, so a bare path with spaces is
				// quoted instead of rejected.
				cleanArgument = EnsureQuoted(name);
			}
			else
			{
				if (name.Contains(" "))
				{
					throw new ArgumentException("Argument name cannot contain spaces.");
				}

				// The stored form always uses separators[0], so "x:1" is stored as "x=1" when both
				// separators are allowed.
				cleanArgument = MakeArgument(name, EnsureQuoted(value));
			}

			return cleanArgument;
		}

		/// <summary>
		/// Prepares the value for storage.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		/// <exception cref="System.ArgumentNullException">Thrown if value is null.</exception>
		private string PrepareValue(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}

			string cleanValue = value.ToString().Trim();
			cleanValue = EnsureQuoted(cleanValue);
			return cleanValue;
		}

		/// <summary>
		/// Splits an argument into it's name and value parts.
		/// </summary>
		/// <param name="argument">The argument.</param>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		protected void Split(string argument, out string name, out string value)
		{
			// A fully quoted argument is a bare name even if it contains a separator; for example
			// "\"a=b\"" gives name a=b and no value.
			if (IsQuoted(argument))
			{
				name = argument.Substring(1, argument.Length - 2);
				value = null;
				return;
			}

			int index = argument.IndexOfAny(separators);

			if (index == -1)
			{
				name = argument;
				value = null;
				return;
			}

			name = argument.Substring(0, index);
			value = argument.Substring(index + 1);

			// Only one outer pair of quotes is removed, and escaped inner quotes are left as they
			// are.
			if (IsQuoted(value))
			{
				value = value.Substring(1, value.Length - 2);
			}
		}

		private static bool IsQuoted(string argument)
		{
			// A lone quote character is not counted as quoted, since at least two characters are
			// needed.
			return argument.Length >= 2 && argument[0] == '"' && argument[argument.Length - 1] == '"';
		}

		private static T ConvertValue<T>(string name, string value, T defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}

			T retval = default(T);

			if (value != null)
			{
				// Handle conversions of non-standard types.
				try
				{
					// Enum.Parse is case-sensitive here and also accepts numeric strings.
					if (typeof(T).IsEnum)
					{
						return (T)Enum.Parse(typeof(T), value);
					}

					if (typeof(T) == typeof(Guid))
					{
						return (T)(object)Guid.Parse(value);
					}

					if (typeof(T) == typeof(Version))
					{
						return (T)(object)Version.Parse(value);
					}

					// Convert.ChangeType uses the current culture, so number and date formats
					// depend on the machine running the code.
					retval = (T)Convert.ChangeType(value, typeof(T));
				}
				catch (Exception ex)
				{
					throw new CommandLineException(String.Format(ConversionError, name, typeof(T).Name, value), ex);
				}
			}

			return retval;
		}

		/// <summary>
		/// Separates a command line into separate arguments.
		/// </summary>
		/// <param name="commandLine">The command line.</param>
		/// <returns></returns>
		public static string[] ParseCommandLine(string commandLine)
		{
			if (commandLine == null)
			{
				throw new ArgumentNullException("commandLine");
			}

			// The first alternative matches runs that hold quoted sections, the second an unclosed
			// quote up to the end, and the third any run of non-spaces; quotes are kept in each
			// match.
			var regex = new Regex(@"([^ ""]*""[^""]+""[^ ""]*)+|([^ ""]*""[^""$]+$)|([^ ]+)");
			var matches = regex.Matches(commandLine);
			var retval = new string[matches.Count];
			int i = 0;

			foreach (Match match in matches)
			{
				retval[i++] = match.Value;
			}

			return retval;
		}

		/// <summary>
		/// Strips quotes from an argument.
		/// </summary>
		/// <param name="argument">The argument.</param>
		/// <returns></returns>
		public static string StripQuotes(string argument)
		{
			string retval = argument;

			if (IsQuoted(argument))
			{
				retval = argument.Substring(1, argument.Length - 2);
			}

			return retval;
		}

		public void Include(string commandFile)
		{
			// The file's arguments are appended after the current ones, so for duplicate names the
			// earlier arguments win in Find.
			string[] commandLines = File.ReadAllLines(commandFile);
			Append(commandLines.SelectMany(ParseCommandLine));
		}

		#region Fields

		private static readonly LocalizedString MissingArgumentError = new LocalizedString(typeof(CommandLineBuilder), "MissingArgumentError", "Argument '{0}' was not found.");
		private static readonly LocalizedString MissingValueError = new LocalizedString(typeof(CommandLineBuilder), "MissingValueError", "Argument '{0}' does not have a value assigned to it.");
		private static readonly LocalizedString UnexpectedValueError = new LocalizedString(typeof(CommandLineBuilder), "UnexpectedValueError", "Argument '{0}' should not have a value assigned to it.");
		private static readonly LocalizedString ConversionError = new LocalizedString(typeof(CommandLineBuilder), "ConversionError", "Argument '{0}' expects a value of type '{1}' but the specified value is '{2}'.");
		private readonly List<string> arguments = new List<string>();
		private readonly HashSet<int> queriedIndexes = new HashSet<int>();
		private readonly char[] separators = DefaultSeparators;
		private readonly bool ignoreCase = true;
		/// <summary>
		/// This is a backslash followed by a quote, so an inner " is written as \".
		/// </summary>
		private readonly string escapedQuote = @"\""";

		private static readonly char[] DefaultSeparators = new char[] { '=' };

		#endregion
	}
}
