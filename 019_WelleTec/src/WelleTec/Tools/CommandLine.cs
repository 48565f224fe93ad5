/*
 * Parses and edits Main-style argument arrays whose options start with '-' or '/' and carry a
 * value either after '=', ':' or a space in the same argument, or in the following argument. Every
 * lookup goes through IsOption and TryMatch, which report where the option name ends and where its
 * value sits; GetOptionValue, GetOptionsAndValues and Find build on those offsets. Retrieved
 * values pass through FixValue and ProductInfo.ExpandServiceMacros with "localhost". The editing
 * helpers build new arrays, except ExpandAllValues, which rewrites elements in place, and
 * ConvertToArgsArray splits a raw command-line string into such an array.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace WelleTec.Tools
{
	public class CommandLine
	{
        /// <summary>
        /// All members are static, so the class is never instantiated.
        /// </summary>
        private CommandLine()
        {
        }

        /// <summary>
        /// Case-insensitive, and -1 makes TryMatch require the whole option name.
        /// </summary>
        public static T GetOptionValue<T>(string[] args, string strOption, T defaultValue) where T : struct
        {
            return GetOptionValue(args, strOption, true, -1, defaultValue);
        }

        /// <summary>
        /// Round-trips the default through ToString, so a missing option yields the default parsed
        /// back from its own text. Enums use Enum.Parse, other value types Convert.ChangeType; any
        /// parse failure becomes a CommandLineException naming the option, target type and
        /// offending text, with the original exception as inner.
        /// </summary>
        public static T GetOptionValue<T>(string[] args, string strOption, bool bIgnoreCase, int iMinLength, T defaultValue) where T : struct
        {
            string strDefault = defaultValue.ToString();
            string strValue = GetOptionValue(args, strOption, bIgnoreCase, iMinLength, strDefault);
            try
            {
                if (typeof(T).IsEnum)
                {
                    return (T) Enum.Parse(typeof(T), strValue);
                }
                else
                {
                    return (T) Convert.ChangeType(strValue, typeof(T));
                }
            }
            catch (Exception e)
            {
                throw new CommandLineException(
                    string.Format(
                        "Command line option '{0}' expects a value of type '{1}' but the specified value is '{2}'.",
                        strOption,
                        typeof(T).Name,
                        strValue),
                    e);
            }
            

        }

        public static string GetOptionValue(string[] args, string strOption, string strDefault)
        {
            return GetOptionValue(args, strOption, true, -1, strDefault);
        }

        /// <summary>
        /// Only the first matching argument counts. With an inline separator the value is the rest
        /// of that argument; otherwise it is the whole next argument, even if that is another
        /// option. For option "port", {"-port=80"} and {"/port", "80"} both give "80".
        /// </summary>
        public static string GetOptionValue(string[] args, string strOption, bool bIgnoreCase, int iMinLength, string strDefault)
        {
            string strValue = strDefault;

            for (int i=0; i < args.Length; i++)
            {
                int iOptionLength, iValueArgOffset, iValueStartIndex;
                if (!IsOption(args[i]) || !TryMatch(args[i].Substring(1), strOption, bIgnoreCase, iMinLength, - 1, out iOptionLength, out iValueArgOffset, out iValueStartIndex))
                {
                    continue;
                }

                // Only reachable for a separate-argument value when the option is last, so the
                // search stops and strDefault is kept.
                if (i + iValueArgOffset >= args.Length)
                {
                    break;// malformed
                }

                strValue = args[i + iValueArgOffset].Substring(iValueStartIndex);
                strValue = FixValue(strValue);
                break;
            }


            // The default is expanded too when nothing matched; a null default comes back as null.
            if (strValue != null)
            {
                strValue = ProductInfo.ExpandServiceMacros("localhost", strValue);
            }
            return strValue;
        }

        /// <summary>
        /// Collects every option whose name starts with prefix, since passing prefix.Length as
        /// minimum and maximum makes TryMatch compare only those characters. With prefix "db" and
        /// stripping on, "-dbName=x" gives key "Name", value "x". An option at the end with no
        /// value argument is skipped and scanning continues.
        /// </summary>
        public static NameValueCollection GetOptionsAndValues(string[] args, string prefix, bool bStripPrefixFromOptions)
        {
            NameValueCollection options = new NameValueCollection();

            for (int i=0; i < args.Length; i++)
            {
                int iOptionLength, iValueArgOffset, iValueStartIndex;
                if (!IsOption(args[i]) || !TryMatch(args[i].Substring(1), prefix, true, prefix.Length, prefix.Length, out iOptionLength, out iValueArgOffset, out iValueStartIndex))
                {
                    continue;
                }

                if (i + iValueArgOffset >= args.Length)
                {
                    continue;
                }

                // Substring(1) drops the '-' or '/', and iOptionLength stops before any separator,
                // leaving the bare name.
                string option = args[i].Substring(1, iOptionLength);
                string value = args[i + iValueArgOffset].Substring(iValueStartIndex);
                value = ProductInfo.ExpandServiceMacros("localhost", value);

                if (bStripPrefixFromOptions)
                {
                    option = option.Substring(prefix.Length);
                }

                value = FixValue(value);

                // NameValueCollection.Add keeps repeated keys, adding the value under the existing
                // key instead of replacing it.
                options.Add(option, value);

            }
            return options;
        }


        /// <summary>
        /// Rewrites the caller's array in place.
        /// </summary>
        public static void ExpandAllValues(string[] args)
        {
            for (int i=0; i < args.Length; i++)
            {
                args[i] = ProductInfo.ExpandServiceMacros("localhost", args[i]);
            }
        }

    	public static string[] RemoveFirst(string[] args, string strOption, bool bMustHaveValue)
		{
            return RemoveFirst(args, strOption, true, -1, bMustHaveValue);
		}

        /// <summary>
        /// Only the option argument itself is removed; a value in the following argument stays.
        /// When Find returns -1 the input array comes back with its length unchanged, which is how
        /// RemoveAll knows to stop.
        /// </summary>
        public static string[] RemoveFirst(string[] args, string strOption, bool bIgnoreCase, int iMinLength, bool bMustHaveValue)
        {
            string[] newArgs = args;

            int iIndex = Find(args, strOption, bIgnoreCase, iMinLength, bMustHaveValue);

            if (iIndex >= 0)
            {
                newArgs = new string[args.Length - 1];

                int iNewIndex = 0;
                for (int i=0; i < args.Length; i++)
                {
                    if (i != iIndex)
                    {
                        newArgs[iNewIndex++] = args[i];
                    }
                }
            }

            return newArgs;

        }

        public static string[] RemoveAll(string[] args, string strOption, bool bMustHaveValue)
        {
            return RemoveAll(args, strOption, true, -1, bMustHaveValue);
        }

        /// <summary>
        /// Repeats RemoveFirst until a pass no longer shortens the array.
        /// </summary>
        public static string[] RemoveAll(string[] args, string strOption, bool bIgnoreCase, int iMinLength, bool bMustHaveValue)
        {
            string[] newArgs = args;
            string[] oldArgs;

            do
            {
                oldArgs = newArgs;
                newArgs = RemoveFirst(oldArgs, strOption, bIgnoreCase, iMinLength, bMustHaveValue);

            } while (newArgs.Length < oldArgs.Length);
            
            return newArgs;
        
        }

        /// <summary>
        /// Copies args while skipping slot iAtIndex, then fills that slot. {"a","b"} with iAtIndex
        /// 1 and "x" gives {"a","x","b"}; iAtIndex equal to args.Length appends.
        /// </summary>
        public static string[] Insert(string[] args, int iAtIndex, string strNewArg)
        {
            string[] newArgs = new string[args.Length + 1];

            int iOld = 0;
            for (int iNew=0; iNew < args.Length; iNew++)
            {
                if (iOld == iAtIndex)
                {
                    iOld++;
                }
                newArgs[iOld++] = args[iNew];
            }

            newArgs[iAtIndex] = strNewArg;

            return newArgs;
        }

        public static string[] Add(string[] args, string newArg)
        {
            return Add(args, new string[] { newArg });
        }
        public static string[] Add(string[] args, string[] newArgs)
        {
            string[] newCommandLine = new string[args.Length + newArgs.Length];
            int i = 0;
            foreach (string arg in args)
            {
                newCommandLine[i++] = arg;
            }
            foreach (string newArg in newArgs)
            {
                newCommandLine[i++] = newArg;
            }
           
            return newCommandLine;
        }

        public static bool Contains(string[] args, string strOption, bool bMustHaveValue)
		{
            return !(Find(args, strOption, true, -1, bMustHaveValue) == -1);

		}

        public static bool Contains(string[] args, string strOption, bool bIgnoreCase, int iMinLength, bool bMustHaveValue)
        {
            return !(Find(args, strOption, bIgnoreCase, iMinLength, bMustHaveValue) == -1);
        }

        public static int Find(string[] args, string strOption, bool bMustHaveValue)
		{
            return Find(args, 0, strOption, true, -1, bMustHaveValue);
		}

        public static int Find(string[] args, string strOption, bool bIgnoreCase, int iMinLength, bool bMustHaveValue)
        {
            return Find(args, 0, strOption, bIgnoreCase, iMinLength, bMustHaveValue);
        }


        public static int Find(string[] args, int iStartingIndex, string strOption, bool bMustHaveValue)
        {
            return Find(args, iStartingIndex, strOption, true, -1, bMustHaveValue);
        }

        /// <summary>
        /// Returns the index of the first matching option at or after iStartingIndex, or -1. With
        /// bMustHaveValue a match counts only if its value is reachable: always for an inline
        /// value, and for a separate value only when another argument follows; other matches are
        /// passed over and the scan goes on.
        /// </summary>
        public static int Find(string[] args, int iStartingIndex, string strOption, bool bIgnoreCase, int iMinLength, bool bMustHaveValue)
        {

            int iOptionStartIndex = -1;

            bool bFound = false;

            for (int i = iStartingIndex; i < args.Length && !bFound; i++)
            {
                int iOptionLength, iValueArgOffset, iValueStartIndex;
                if (!IsOption(args[i]) || !TryMatch(args[i].Substring(1), strOption, bIgnoreCase, iMinLength, -1, out iOptionLength, out iValueArgOffset, out iValueStartIndex))
                {
                    continue;
                }

                bFound = !bMustHaveValue || (i + iValueArgOffset < args.Length);
                if (bFound)
                {
                    iOptionStartIndex = i;
                }

            }

            return iOptionStartIndex;
        }

        /// <summary>
        /// One leading '-' or '/' marks an option; callers strip that single character before
        /// matching.
        /// </summary>
        public static bool IsOption(string str)
        {
            return str.StartsWith("-") || str.StartsWith("/");
        }

        /// <summary>
        /// Compares the text before the first '=', ':' or space with strOption. With iMinLength -1
        /// the full name must match exactly; a smaller iMinLength allows abbreviations, e.g. "verb"
        /// matches "verbose" with 4. iMaxLength caps the compared length. The outs place the value
        /// in this argument (offset 0, after the separator) or the next (offset 1, from index 0).
        /// </summary>
        private static bool TryMatch(string strArg, string strOption, bool bIgnoreCase, int iMinLength, int iMaxLength, out int iOptionLength, out int iValueArgOffset, out int iValueStartIndex)
        {
            bool bIsOption = false;

            if (iMinLength == -1)
            {
                iMinLength = strOption.Length;
            }

            // strArg may or may not contain option/value arg pair (value in the same arg)
            int iOptionEndsAt = strArg.IndexOfAny(new char[] { '=', ':', ' ' });

            bool bOptionEndsInThisArg = iOptionEndsAt != -1;

            iOptionLength = bOptionEndsInThisArg ? iOptionEndsAt : strArg.Length;

            int iLengthToCompare = iOptionLength;
            if (iMaxLength != -1 && iLengthToCompare > iMaxLength)
            {
                iLengthToCompare = iMaxLength;
            }

            if (iOptionLength >= iMinLength)
            {
                bIsOption = String.Compare(strArg, 0, strOption, 0, iLengthToCompare, bIgnoreCase) == 0;
            }

            if (bOptionEndsInThisArg)
            {
                iValueStartIndex = iOptionEndsAt + 1;
                // Lets ":=" act as one separator, so "opt:=5" yields "5" rather than "=5".
                if (iValueStartIndex < strArg.Length && strArg[iValueStartIndex] == '=')
                {
                    iValueStartIndex++;
                }
                iValueArgOffset = 0;
            }
            else
            {
                iValueStartIndex = 0;
                iValueArgOffset = 1;
            }

            return bIsOption;
        }

        /// <summary>
        /// Turns a trailing double quote into a backslash, e.g. C:\dir" becomes C:\dir\. Under the
        /// usual Windows argument-splitting rules a quoted path ending in a backslash arrives with
        /// that backslash consumed and a quote left at the end.
        /// </summary>
        private static string FixValue(string val)
        {
            if (val != null && (val.Length > 0) && (val[val.Length - 1] == '"'))
            {
                val = val.Substring(0, val.Length - 1) + '\\';
            }

            return val;
        }

        /// <summary>
        /// Converts a command line the windows shell would send in an args pattern suitable for a Main
        /// method.  Useful for letting .NET sort out handling all the quote interpretation.
        /// </summary>
        /// <param name="commandLine">Command line. Must escape quote characters by using 2 consecutive quote characters.</param>
        /// <returns>A string array of args as would come in through the Main method</returns>
        /// <remarks>Taken from http://msdn2.microsoft.com/en-us/library/system.environment.getcommandlineargs.aspx</remarks>
        public static string[] ConvertToArgsArray(string commandLine)
        {
            string _commandLine;
            string _pattern;
            Regex _regex;
            MatchCollection _matchCollection;
            int _i;

            // Using this pattern has several advantages over splitting on a space:
            // [^ ]*"[^"]* works as a spliter but handles quotation in a command-line argument.
            // ([^ \"]*\"[^\"]+\"[^ \"]*)+ also works but handles cases where there are two quotes in one command-line argument.
            // ([^ \"]*\"[^\"]+$)  is needed because if a quoted value is the last thing in the string you can end up in an infinite loop
            // ([^ ]+) means pick up anything else which isnt a space.
            // Notice that the alternatives are ordered by decreasing preference, with the last one being any other group of characters.     
            _pattern = "([^ \"]*\"[^\"]+\"[^ \"]*)+|([^ \"]*\"[^\"$]+$)|([^ ]+)";
            _regex = new Regex(_pattern);

            // Search candidates for the groups
            _matchCollection = _regex.Matches(commandLine);

            // Each match becomes one argument with all double quotes removed: a "b c" d gives a, b
            // c and d.
            string[] retVal = new String[_matchCollection.Count];
            _i = 0;
            foreach (Match _splitCandidate in _matchCollection)
            {
                retVal[_i] = _splitCandidate.Value.Replace("\"", string.Empty);
                _i++;
            }

            return retVal;
        }
    }
}
