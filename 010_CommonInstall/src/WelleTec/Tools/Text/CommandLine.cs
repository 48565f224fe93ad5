using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using WelleTec.Tools.Configuration;

namespace WelleTec.Tools.Text
{
    /// <summary>
    /// Static helpers that read, find, insert and remove switches of the form -name, /name,
    /// /name=value, /name:value or "/name value" in an argument array.
    /// </summary>
    public class CommandLine
    {
        private CommandLine() { }

        // Get the value of an option that match the specified option name.
        // Option name matching is case insensitive, and requires a minimum match length.
        // A value for the option is specified in the following form:
        //
        //        -option=value
        //      /option=value
        //
        //
        // -or- we search for
        //
        //		-option value
        //		/option value
        //
        // The following options match, assuming the Option name is "Option":
        //   /Option:value
        //   -OPTION value
        public static T GetOptionValue<T>(string[] args, string strOption, T defaultValue) where T : struct
        {
            return GetOptionValue<T>(args, strOption, true, -1, defaultValue);
        }

        public static T GetOptionValue<T>(string[] args, string strOption, bool bIgnoreCase, int iMinLength, T defaultValue) where T : struct
        {
            string strDefaultValue = defaultValue.ToString();

            // Get the value as a string, then convert it
            string strValue = GetOptionValue(args, strOption, bIgnoreCase, iMinLength, strDefaultValue);

            try
            {
                // Enum names are parsed case-sensitively; other types go through
                // Convert.ChangeType with the current culture, and any failure is rethrown as a
                // CommandLineException that names the option.
                if (typeof(T).IsEnum)
                    return (T)Enum.Parse(typeof(T), strValue);
                else
                    return (T)Convert.ChangeType(strValue, typeof(T));
            }
            catch (Exception ex)
            {
                throw new CommandLineException("Command line option '" + strOption + "' expects a value of type '" + typeof(T).Name + "' but the specified value is '" + strValue + "'.", ex);
            }
        }

        // Get the value of an option that match the specified option name.
        // Option name matching is case insensitive, and requires a minimum match length.
        // A value for the option is specified in the following form:
        //
        //        -option=value
        //      /option=value
        //
        //
        // -or- we search for
        //
        //		-option value
        //		/option value
        //
        // The following options match, assuming the Option name is "Option":
        //   /Option:value
        //   -OPTION value
        public static string GetOptionValue(string[] args, string strOption, string strDefault)
        {
            return GetOptionValue(args, strOption, true, -1, strDefault);
        }

        public static string GetOptionValue(string[] args, string strOption, bool bIgnoreCase, int iMinLength, string strDefault)
        {
            string strOptionValue = strDefault;

            for (int iCmdLineOption = 0; iCmdLineOption < args.Length; iCmdLineOption++)
            {
                int iOptionLength, iValueArgOffset, iValueStartIndex;
                // Only the first matching switch is used; when its value would be the next
                // argument but the switch is last, the default is kept.
                if (CommandLine.IsOption(args[iCmdLineOption]))
                    if (TryMatch(args[iCmdLineOption].Substring(1), strOption, bIgnoreCase, iMinLength, -1, out iOptionLength, out iValueArgOffset, out iValueStartIndex))
                    {
                        if (iCmdLineOption + iValueArgOffset >= args.Length)
                            break;
                        strOptionValue = args[iCmdLineOption + iValueArgOffset].Substring(iValueStartIndex);
                        strOptionValue = FixValue(strOptionValue);
                        break;
                    }
            }

            // The value that is returned, whether found or the default, has its service macros
            // expanded against "localhost".
            if (strOptionValue != null)
                strOptionValue = ProductInfo.ExpandServiceMacros("localhost", strOptionValue);

            return strOptionValue;
        }

        public static NameValueCollection GetOptionsAndValues(string[] args, string prefix, bool bStripPrefixFromOptions)
        {
            NameValueCollection dictOptionValues = new NameValueCollection();

            for (int iCmdLineOption = 0; iCmdLineOption < args.Length; iCmdLineOption++)
            {
                int iOptionLength, iValueArgOffset, iValueStartIndex;
                if (CommandLine.IsOption(args[iCmdLineOption]))
                    if (TryMatch(args[iCmdLineOption].Substring(1), prefix, true, prefix.Length, prefix.Length, out iOptionLength, out iValueArgOffset, out iValueStartIndex))
                        if (iCmdLineOption + iValueArgOffset < args.Length)
                        {
                            // The key is the switch text up to the value separator, so duplicate
                            // switches are added under one key and the collection keeps all their
                            // values.
                            string strName = args[iCmdLineOption].Substring(1/*skip the dash*/, iOptionLength);
                            string strValue = args[iCmdLineOption + iValueArgOffset].Substring(iValueStartIndex);
                            strValue = ProductInfo.ExpandServiceMacros("localhost", strValue);
                            if (bStripPrefixFromOptions)
                                strName = strName.Substring(prefix.Length);
                            strValue = FixValue(strValue);
                            dictOptionValues.Add(strName, strValue);
                        }
            }

            return dictOptionValues;
        }

        public static void ExpandAllValues(string[] args)
        {
            for (int iCmdLineOption = 0; iCmdLineOption < args.Length; iCmdLineOption++)
                args[iCmdLineOption] = ProductInfo.ExpandServiceMacros("localhost", args[iCmdLineOption]);
        }

        // Remove the specified argument from the list of arguments.  The comparison is case insensitive,
        // -or- if another argument was specified following this arg, assume the specified parameter name is a value for this
        // argument.
        // Return a new array containing the modified arg list
        public static string[] RemoveFirst(string[] args, string strOption, bool bMustHaveValue)
        {
            return RemoveFirst(args, strOption, true, -1, bMustHaveValue);
        }

        public static string[] RemoveFirst(string[] args, string strOption, bool bIgnoreCase, int iMinLength, bool bMustHaveValue)
        {
            string[] newargs = args;

            // Matches are found from the start of the array and only the switch itself is removed;
            // a value held in the next argument stays in the array.
            int iIndex = Find(args, strOption, bIgnoreCase, iMinLength, bMustHaveValue);
            if (iIndex >= 0)
            {
                newargs = new string[args.Length - 1];
                int newArgsIndex = 0;
                for (int iIndexRemoveMinor = 0; iIndexRemoveMinor < args.Length; iIndexRemoveMinor++)
                    if (iIndexRemoveMinor != iIndex)
                        newargs[newArgsIndex++] = args[iIndexRemoveMinor];
            }

            return newargs;
        }

        // Remove all occurences of the specified argument from the list of arguments.  
        // The comparison is case insensitive,
        // -or- if another argument was specified following this arg, assume the specified parameter name is a value for this
        // argument.
        // Return a new array containing the modified arg list
        public static string[] RemoveAll(string[] args, string strOption, bool bMustHaveValue)
        {
            return RemoveAll(args, strOption, true, -1, bMustHaveValue);
        }

        public static string[] RemoveAll(string[] args, string strOption, bool bIgnoreCase, int iMinLength, bool bMustHaveValue)
        {
            string[] newargs = args;
            string[] oldargs;
            do
            {
                oldargs = newargs;
                newargs = CommandLine.RemoveFirst(oldargs, strOption, bIgnoreCase, iMinLength, bMustHaveValue);

            } while (newargs.Length < oldargs.Length);

            return newargs;
        }
        /// <summary>
        /// iAtIndex must lie between 0 and args.Length inclusive; for example, inserting at 1 into
        /// [a,b] gives [a,new,b].
        /// </summary>
        public static string[] Insert(string[] args, int iAtIndex, string strNewArg)
        {
            // Create a new command line array
            string[] newArgs = new string[args.Length + 1];

            // Copy all existing command line args to the new array, and insert where specified
            int iNewIndex = 0;
            for (int iOldIndex = 0; iOldIndex < args.Length; iOldIndex++)
            {
                if (iNewIndex == iAtIndex)
                    iNewIndex++; // Insert new args at this point
                newArgs[iNewIndex++] = args[iOldIndex];
            }

            // Insert the new arg
            newArgs[iAtIndex] = strNewArg;

            return newArgs;
        }
        
        public static string[] Add(string[] args, string newArg)
        {
            return Add(args, new string[] { newArg });
        }

        public static string[] Add(string[] args, string[] newArgs)
        {
            // Create a new command line array
            string[] newCommandLine = new string[args.Length + newArgs.Length];

            int index = 0;
            foreach (string s in args)
                newCommandLine[index++] = s;
            foreach (string s in newArgs)
                newCommandLine[index++] = s;
            return newCommandLine;
        }

        // Check and see if the specified argument is contained in the list of arguments.  
        // The comparison is case insensitive, and minimum lengths are taken into consideration
        public static bool Contains(string[] args, string strOption, bool bMustHaveValue)
        {
            // With bMustHaveValue set, a switch that has no embedded value and is the last
            // argument does not count as found.
            return CommandLine.Find(args, strOption, true, -1, bMustHaveValue) == -1 ? false : true;
        }

        public static bool Contains(string[] args, string strOption, bool bIgnoreCase, int iMinLength, bool bMustHaveValue)
        {
            return CommandLine.Find(args, strOption, bIgnoreCase, iMinLength, bMustHaveValue) == -1 ? false : true;
        }

        // Find the specified argument in the list of arguments.  
        // The comparison is case insensitive, and minimum lengths are taken into consideration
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

        // Find the specified argument in the list of arguments.  
        // The comparison is case insensitive, and minimum lengths are taken into consideration
        public static int Find(string[] args, int iStartingIndex, string strOption, bool bIgnoreCase, int iMinLength, bool bMustHaveValue)
        {
            int iIndex = -1;
            bool bMatchFound = false;
            for (int iCmdLineOption = iStartingIndex; iCmdLineOption < args.Length && !bMatchFound; iCmdLineOption++)
            {
                int iOptionLength, iValueArgOffset, iValueStartIndex;
                if (CommandLine.IsOption(args[iCmdLineOption]))
                    if (TryMatch(args[iCmdLineOption].Substring(1), strOption, bIgnoreCase, iMinLength, -1, out iOptionLength, out iValueArgOffset, out iValueStartIndex))
                    {
                        // An argument was found.  If we're going to include the arguments found, a value argument must also be present.
                        // Otherwise it wouldn't make any sense to include it as found.
                        bMatchFound = (!bMustHaveValue || iCmdLineOption + iValueArgOffset < args.Length);
                        if (bMatchFound)
                            iIndex = iCmdLineOption;
                    }
            }
            return iIndex;
        }

        public static bool IsOption(string str)
        {
            // Throws when given a null element; the caller's arrays must contain no nulls.
            return str.StartsWith("-") || str.StartsWith("/");
        }

        private static bool TryMatch(string strArg, string strOption, bool bIgnoreCase, int iMinLength, int iMaxLength, out int iOptionLength, out int iValueArgOffset, out int iValueStartIndex)
        {
            bool bMatch = false;

            // A minimum of -1 means the full option name is required, so abbreviations are
            // accepted only when a smaller minimum is given.
            if (iMinLength == -1)
                iMinLength = strOption.Length;

            // See if the char that follows the option is an equal or colon 
            int iValueIndex = strArg.IndexOfAny(new char[] { '=', ':', ' ' });
            bool bValueExists = iValueIndex != -1;

            iOptionLength = bValueExists ? iValueIndex : strArg.Length;
            int iCompareLength = iOptionLength;

            if (iMaxLength != -1)
                if (iCompareLength > iMaxLength)
                    iCompareLength = iMaxLength;

            if (iOptionLength >= iMinLength)
                bMatch = (String.Compare(strArg, 0, strOption, 0, iCompareLength, bIgnoreCase) == 0);

            if (bValueExists)
            {
                iValueStartIndex = iValueIndex + 1;
                if (iValueStartIndex < strArg.Length && strArg[iValueStartIndex] == ' ') // In case we have /xxx: yyy
                    iValueStartIndex++;
                // strArg comes without its switch character, but callers cut the value from the
                // whole argument.
                iValueStartIndex++;
                iValueArgOffset /*value is embedded in the arg itself*/ = 0;
            }
            else
            {
                iValueStartIndex = 0;
                iValueArgOffset /*value is in separate argument*/ = 1;
            }
            return bMatch;
        }

        // A quoted value might get split on a space
        // This would mean that /APPDIR="c:\12345 54 321321\" would get split into two arguments. 
        // Given an invalid argument string.  We'll fix it after the fact in this method.
        // Give it, return a fixed arg string.
        private static string FixValue(string val)
        {
            if (val != null)
                if (val.Length > 0)
                    if (val[val.Length - 1] == '\"')
                        val = val.Substring(0, val.Length - 1) + "\\";
            return val;
        }
        public static string[] ConvertToArgsArray(string commandLine)
        {

            // This pattern matches three things, one, paired quotes with zero or more 
            // characters that are neither spaces or quotes before and/or after them, two,
            // an arbitrary number of characters that are not quotes or spaces, or three an
            // - (unmatched) beginning quote as described above.  The code then strips off
            // extraneous quotes characters when they are encountered.  
            string pattern =
                 @"([^ ""]*""[^""]+""[^ ""]*)+" +  // Matches one or more properly paired quotes
                 @"|([^ ""]*""[^""$]+$)" +         // Matches a terminating unclosed quote (no space between)
                 @"|([^ ]+)";                      // Matches one or more consecutive chars that are not spaces

            Regex commandLineArgsRegex = new Regex(pattern);

            MatchCollection matches = commandLineArgsRegex.Matches(commandLine);

            string[] args = new string[matches.Count];

            int i = 0;
            foreach (Match match in matches)
            {
                // Every quote character is removed, including quotes in the middle of a value.
                args[i++] = match.Value.Replace("\"", string.Empty);
            }
            return args;
        }
    }
}
