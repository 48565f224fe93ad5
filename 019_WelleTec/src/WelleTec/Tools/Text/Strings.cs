using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using WelleTec.Tools.Types;

namespace WelleTec.Tools.Text
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	public static class Strings {
		#region Anyof related methods
		/// <summary>
		/// Joins with ", " between items; an empty collection gives an empty string.
		/// </summary>
		public static string Combine(IEnumerable collection) {
			return Combine(collection, ", ");
		}

		/// <summary>
		/// Combine a collection of strings with a common separator
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="strSeparator"></param>
		/// <returns></returns>
		public static string Combine(IEnumerable collection, string strSeparator) {
			string strResult = "";

			// The separator goes in only once the result is non-empty, so leading items whose
			// ToString is empty add no separator; a null item throws.
			foreach(object oItem in collection) {
				if (strResult.Length > 0) {
					strResult += strSeparator;
				}
				strResult += oItem.ToString();
			}

			return strResult;
		}

		/// <summary>
		/// Combine a collection of strings with a common separator and apply the specified prefix to each of them
		/// </summary>
		/// <param name="collection"></param>
		/// <param name="prefix"></param>
		/// <param name="separator"></param>
		/// <returns></returns>
		public static string Combine(IEnumerable collection, string prefix, string separator) {
			string strResult = "";

			foreach(object oItem in collection) {
				if (strResult.Length > 0) {
					strResult += separator;
				}
				// The prefix goes on every item, the first included: prefix "#" and items 1,2 give
				// "#1, #2" with separator ", ".
				strResult += prefix + oItem;
			}

			return strResult;
		}

		/// <summary>
		/// Returns the index of a string in a collection of strings.
		/// </summary>
		/// <param name="astrSrc"></param>
		/// <param name="strFind"></param>
		/// <param name="bIgnoreCase"></param>
		/// <returns></returns>
		public static int IndexOf(String[] astrSrc, String strFind, bool bIgnoreCase) {
			// String.Compare puts null before any string and treats two nulls as equal, so a null
			// strFind matches a null entry.
			for(int iIndex = 0; iIndex < astrSrc.Length; iIndex++) {
				if (String.Compare(astrSrc[iIndex], strFind, bIgnoreCase) == 0) {
					return iIndex;
				}
			}

			return -1;
		}

		/// <summary>
		/// Locates the first character in a string that does not fall within a specified numberof characters.
		/// </summary>
		/// <param name="strSrc"></param>
		/// <param name="iStartIndex"></param>
		/// <param name="iCount"></param>
		/// <param name="acFind"></param>
		/// <returns></returns>
		public static int IndexOfNotAnyOf(String strSrc, int iStartIndex, int iCount, params char [] acFind) {
			String strFind = new String(acFind);
			// This is the exclusive end index, not a count; the start plus the count must not pass
			// the string length, or the indexer throws.
			int count = iStartIndex+iCount;

			for(int ix = iStartIndex; ix < count; ix++) {
				int actualIndex = strFind.IndexOf(strSrc[ix]);

				if (actualIndex < 0) {
					return ix;
				}
			}

			return -1;
		}

		/// <summary>
		/// Locates the first character in a string that does not fall within a specified numberof characters.
		/// </summary>
		/// <param name="strSrc"></param>
		/// <param name="iStartIndex"></param>
		/// <param name="acFind"></param>
		/// <returns></returns>
		public static int IndexOfNotAnyOf(String strSrc, int iStartIndex, params char [] acFind) {
			// Searches from iStartIndex to the end of the string.
			return IndexOfNotAnyOf(strSrc, iStartIndex, strSrc.Length - iStartIndex, acFind);
		}

		/// <summary>
		/// Locates the first character in a string that does not fall within a specified numberof characters.
		/// </summary>
		/// <param name="strSrc"></param>
		/// <param name="acFind"></param>
		/// <returns></returns>
		public static int IndexOfNotAnyOf(String strSrc, params char [] acFind) {
			return IndexOfNotAnyOf(strSrc, 0, strSrc.Length, acFind);
		}
		#endregion

		#region Range parsing methods
		/// <summary>
		/// Parses out an integer using the number style (integer or hex) that seems applicable
		/// </summary>
		/// <param name="strSrc"></param>
		/// <returns></returns>
		static private int ParseRangeInt(string strSrc) {
			int retVal;

			// Only a lower-case "0x" prefix selects hex; "0X" falls to the decimal branch.
			if (strSrc.StartsWith("0x")) {
				retVal = 
					Int32.Parse(strSrc.Substring(2), System.Globalization.NumberStyles.HexNumber);
			}
			else {
				retVal = 
					Int32.Parse(strSrc, System.Globalization.NumberStyles.Integer);
			}

			return retVal;
		}

		/// <summary>
		/// Parses a string range into a sequence of integers.
		/// </summary>
		/// <example>
		/// Parsing "1-3" results in: 1,2,3
		/// Parsing "3-1" results in: 3,2,1
		/// Parsing "1,3" results in: 1,3
		/// Parsing "1" results in: 1
		/// </example>
		/// <param name="strRange"></param>
		/// <returns></returns>
		static public int[] ParseRange(string strRange) {
			// Basic building blocks of the expression...
			string strDigits = string.Format ("{0}", "[0-9A-Fa-f]");
			// The second alternative allows leading minus signs and also hex letters, so a token
			// such as "1A" without "0x" matches here but fails the decimal parse with a
			// FormatException.
			string strHex = string.Format("0x{0}+|\\-*{0}+", strDigits);

			// An individual range
			string strSpecifier = string.Format("({0})\\s*\\-\\s*({0})|(?<2>(?<1>{0}))", strHex);

			ArrayList alValues = new ArrayList();
			Regex re = new Regex(strSpecifier); 
			MatchCollection oMatches = re.Matches(strRange);
			
			foreach(Match oMatch in oMatches) {
				// Text that matches nothing is skipped, so an input with no numbers gives an empty
				// array.
				if (oMatch.Groups[1].Value != string.Empty) {
					int beginIndex = ParseRangeInt(oMatch.Groups[1].Value);
					int endIndex = ParseRangeInt(oMatch.Groups[2].Value);
					// When begin equals end the step is -1, and stopping at end plus the step
					// still yields exactly one value.
					int increment = (endIndex - beginIndex > 0 ? 1 : -1);
					// The loop stops one step past the end so the end value is included: "3-1"
					// gives 3,2,1.
					int stopCount = endIndex + increment;

					for(int value = beginIndex; value != stopCount; value += increment) {
						alValues.Add(value);
					}
				}
			}

			return (int[]) alValues.ToArray(typeof(int));
		}
		#endregion
	
		#region Macro related methods
		/// <summary>
		/// Returns one pair per match: the key is the full matched text and the value is the text
		/// of the chosen group, or an empty string if that group did not take part in the match.
		/// </summary>
		static public ArrayList	FindMacros(string str, string strFind, int iGroup) {
			Regex re = new Regex(strFind); 
			MatchCollection oMatches = re.Matches(str);

			ArrayList alMacros = new ArrayList();
			
			foreach(Match oMatch in oMatches) {
				// Macro group...
				if (iGroup < oMatch.Groups.Count) {
					Group oGroup = oMatch.Groups[iGroup];
				
					alMacros.Add(new KeyValuePair((object)oMatch.Value, oGroup.Value));
				}
			}

			return alMacros;
		}

		/// <summary>
		/// Expands properties in a string
		/// </summary>
		/// <param name="str"></param>
		/// <param name="strFind"></param>
		/// <param name="iGroup"></param>
		/// <param name="oValues"></param>
		/// <returns></returns>
		static public string ExpandMacros(string str, string strFind, int iGroup, object oValues) {
			return ExpandMacros(str, strFind, iGroup, oValues, MemberTypes.Property);
		}

		static public string ExpandMacros(string str, string strFind, int iGroup, object oValues, MemberTypes types) {
			bool bMore = true;
			
			// The search is repeated after every pass with a replacement, so values that
			// themselves contain macros get expanded too; a value that expands back into its own
			// macro never ends the loop.
			while(bMore) {
				bMore = false;

				ArrayList alMacros = FindMacros(str, strFind, iGroup);
			
				foreach(KeyValuePair oMacro in alMacros) {
					object oAnswer = Reflections.GetMemberValue(oMacro.Value as string, oValues, 
						types);

					// Macros with no value are left in the text, and they do not set bMore, so the
					// loop can stop while they remain.
					if (oAnswer != null) {
						string strValue = oAnswer.ToString();

						if (strValue != null) {
							// Replace changes every copy of the macro text, not just the match
							// found.
							str = str.Replace(oMacro.Key as string, strValue);
							bMore = true;
						}
					}
				}
			}
	
			return str;
		}

		/// <summary>
		/// The pattern matches text such as "$(WelleTec_Base.Name.Sub)" and group 1 holds
		/// "Name.Sub"; strBaseName goes into the regex unescaped.
		/// </summary>
		static public string ExpandMacros(string str, object oValues, string strBaseName) {
			return ExpandMacros(
				str, 
				string.Format("\\$\\(WelleTec_{0}\\.([a-zA-Z0-9_\\.]*)\\)", strBaseName), 
				1,
				oValues);
		}
		#endregion

		#region IndexOf related methods
		/// <summary>
		/// Determines whether the specified string is in a collection.
		/// </summary>
		/// <param name="collection">The collection to search in.</param>
		/// <param name="strFind">The string to find. If the string is null then null entries in the collection will match.</param>
		/// <param name="bIgnoreCase">True if the searching should ignore the case, false if otherwise.</param>
		/// <returns></returns>
		static public bool Contains(ICollection collection, string strFind, bool bIgnoreCase) {
			return IndexOf(collection, strFind, bIgnoreCase) != -1;
		}

		/// <summary>
		/// Determines whether the specified string is in a collection.
		/// </summary>
		/// <param name="collection">The collection to search in.</param>
		/// <param name="strFind">The string to find. If the string is null then null entries in the collection will match.</param>
		/// <param name="bIgnoreCase">True if the searching should ignore the case, false if otherwise.</param>
		/// <returns></returns>
		static public int IndexOf(ICollection collection, string strFind, bool bIgnoreCase) {
			return IndexOf(collection, strFind, bIgnoreCase, 0);
		}

		/// <summary>
		/// Determines whether the specified string is in a collection.
		/// </summary>
		/// <param name="collection">The collection to search in.</param>
		/// <param name="strFind">The string to find. If the string is null then null entries in the collection will match.</param>
		/// <param name="bIgnoreCase">True if the searching should ignore the case, false if otherwise.</param>
		/// <param name="iStart">The index at which to start searching on.</param>
		/// <returns></returns>
		static public int IndexOf(ICollection collection, string strFind, bool bIgnoreCase, int iStart) {
			if (collection == null)
			{
				throw new ArgumentNullException("collection", "Collection cannot be null.");
			}
			// An empty collection accepts only a start index of 0, which finds nothing.
			if (iStart < 0 || (iStart >= collection.Count && iStart > 0))
			{
				throw new ArgumentOutOfRangeException("iStart", iStart, "Starting index must be between 0 and the collection size minus 1.");
			}

			IEnumerator enumerator = collection.GetEnumerator();

			int i = 0;
			// Moves the enumerator past the first iStart items, so i counts from iStart and the
			// returned index is relative to the whole collection.
			for (; i < iStart && enumerator.MoveNext(); i++)
			{
			}
			
			if (strFind != null)
			{
				while (enumerator.MoveNext())
				{
					object o = enumerator.Current;

					// Items are compared by ToString, so a non-string item can match its text
					// form.
					if (o != null && string.Compare(strFind, o.ToString(), bIgnoreCase) == 0)
					{
						return i;
					}

					i++;
				}
			}
			else
			{
				while(enumerator.MoveNext())
				{
					if (enumerator.Current == null)
					{
						return i;
					}
					else
					{
						i++;
					}
				}
			}

			return -1;
		}
		#endregion

		#region String to number/enum conversions
		/// <summary>
		/// Parses a string to number. Exceptions are ignored and assumed to work (null strings, overflow conditions, invalid characters, etc)
		/// </summary>
		/// <param name="strNum"></param>
		/// <param name="iDefault"></param>
		/// <returns></returns>
		static public int TryParse(string strNum, int iDefault) {
			// Int32.Parse uses the current culture; null, bad text and overflow all give iDefault,
			// and other exceptions still propagate.
			int iRet;
			try {
				iRet = Int32.Parse(strNum);
			}
			catch(ArgumentNullException) {
				iRet = iDefault;
			}
			catch(FormatException) {
				iRet = iDefault;
			}
			catch(OverflowException) {
				iRet = iDefault;
			}

			return iRet;
		}

		/// <summary>
		/// Tries parsing an enum with a given string.
		/// </summary>
		/// <param name="tEnum"></param>
		/// <param name="strNum"></param>
		/// <param name="bIgnoreCase"></param>
		/// <returns></returns>
		static public object TryParseEnum(Type tEnum, string strNum, bool bIgnoreCase) {
			object oEnum;

			try {
				// An undefined name or a non-enum type gives null; a numeric string parses even if
				// no member has that value.
				oEnum = Enum.Parse(tEnum, strNum, bIgnoreCase);
			}
			catch(ArgumentNullException) {
				oEnum = null;
			}
			catch(ArgumentException) {
				oEnum = null;
			}

			return oEnum;
		}
		#endregion

		#region String formatting related methods
		static public string FormatException(Exception e) {
			// Messages of nested exceptions go on separate lines, each after a bullet.
			return FormatException(e, Environment.NewLine + new String('●', 1) + " ");
		}

		static public string InnerMostException(Exception e) {
			// Only the message of the deepest exception is returned; a null e throws.
			while(e.InnerException != null) {
				e = e.InnerException;
			}

			return e.Message;
		}

		static public string FormatException(Exception e, string strBreak) {
			System.Text.StringBuilder oBuilder = new System.Text.StringBuilder();

			for(Exception oCur = e; oCur != null; oCur = oCur.InnerException) {
				if (oBuilder.Length > 0) {
					oBuilder.Append(strBreak);
				}
				oBuilder.Append(oCur.Message);
			}

			return oBuilder.ToString();
		}

		[Flags]
		public enum TimeComponents
		{
		    Days = 1,
		    Hours = 2,
		    Minutes = 4,
		    Seconds = 8,
		    Milliseconds = 16,
		    All = Days | Hours | Minutes | Seconds | Milliseconds
		}


		private static void FormatTimeSpanComponent(StringBuilder builder, int componentValue, double totalValue, ref TimeComponents components, TimeComponents thisComponent, int minDigits, string precedingDelimiter)
		{
			// Only the first unit that shows uses its total, so higher units fold into it: 1 day 2
			// h with Hours and Minutes gives "26:00".
			if ((components & thisComponent) != 0)
			{
				if (builder.Length > 0)
				{
					builder.Append(precedingDelimiter + componentValue.ToString("D" + minDigits));
				}
				else if (totalValue >= 1)
				{
					// Ignore minDigits because it is a very large number
					builder.Append(((int)totalValue).ToString("D1"));
				}
				else
				{
					// Remove this bit because the value isn't relevant if we aren't appending it to the biggest unit
					// That is, don't append 24 hours to get "24 day"
					components &= ~thisComponent;
				}
			}
		}

		public static string FormatTimeSpanMinimal(TimeSpan time, TimeComponents components)
		{
			StringBuilder builder = new StringBuilder();

			// The order goes from largest to smallest unit, so the builder is only empty when the
			// leading unit is formatted; negative spans never reach 1 and leave the result empty.
			FormatTimeSpanComponent(builder, time.Days, time.TotalDays, ref components, TimeComponents.Days, 1, string.Empty);
			FormatTimeSpanComponent(builder, time.Hours, time.TotalHours, ref components, TimeComponents.Hours, 2, ".");
			FormatTimeSpanComponent(builder, time.Minutes, time.TotalMinutes, ref components, TimeComponents.Minutes, 2, ":");
			FormatTimeSpanComponent(builder, time.Seconds, time.TotalSeconds, ref components, TimeComponents.Seconds, 2, ":");
			FormatTimeSpanComponent(builder, time.Milliseconds, time.TotalMilliseconds, ref components, TimeComponents.Milliseconds, 3, ".");

			// If components is only milliseconds then show "75 ms"
			// Or if the only thing in components is seconds (always the last option) then show "23 sec"
			if (components == TimeComponents.Milliseconds)
				builder.Append(" ms");
			else if (((components & ~TimeComponents.Milliseconds) == TimeComponents.Seconds))
				builder.Append(" sec");
			return builder.ToString();
		}

		public static string FormatTimeSpan(TimeSpan elapsed, TimeComponents components)
		{
			StringBuilder builder = new StringBuilder();

			// Days and milliseconds are left out when they are zero, but hours, minutes and
			// seconds always show: 1 h 5 s gives "01:00:05".
			if (elapsed.Days != 0 && (components & TimeComponents.Days) != 0)
			{
				builder.Append(elapsed.Days);
			}

			if ((components & TimeComponents.Hours) != 0)
			{
				if (builder.Length > 0)
				{
					builder.Append('.');
				}
				builder.AppendFormat("{0:D2}", elapsed.Hours);
			}

			if ((components & TimeComponents.Minutes) != 0)
			{
				if (builder.Length > 0)
				{
					builder.Append(':');
				}
				builder.AppendFormat("{0:D2}", elapsed.Minutes);
			}

			if ((components & TimeComponents.Seconds) != 0)
			{
				if (builder.Length > 0)
				{
					builder.Append(':');
				}
				builder.AppendFormat("{0:D2}", elapsed.Seconds);
			}

			if (elapsed.Milliseconds != 0 && (components & TimeComponents.Milliseconds) != 0)
			{
				if (builder.Length > 0)
				{
					builder.Append('.');
				}
				builder.AppendFormat("{0:D3}", elapsed.Milliseconds);
			}

			return builder.ToString();
		}

		/// <summary>
		/// Makes sure a string has n (maximumLength) characters, incrementing the numerical part of
		/// the string and returning the incremented value.  canTruncateNonDigits is an option that specifies we
		/// can truncate the non-digit characters in the string if we are running out of room
		/// to append more digits.  minimumTruncatedLength specifies (if canTruncateNonDigits) the
		/// minimum number of non-digits characters in the string after truncating.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="maximumLength"></param>
		/// <param name="canTruncateNonDigits"></param>
		/// <param name="minimumTruncatedLength"></param>
		/// <returns></returns>
		public static string IncrementSuffix(string name, int maximumLength, bool canTruncateNonDigits, int minimumTruncatedLength)
		{
			string result;
			if (!TryIncrementSuffix(name, maximumLength, canTruncateNonDigits, minimumTruncatedLength, out result))
			{
				string message = "Cannot rename because there is not enough room for the necessary digits.";
				throw new InvalidOperationException(message);
			}
			else
			{
				return result;
			}
		}

		/// <summary>
		/// Returns true if it succeeds, false if there is not enough room to increment the
		/// numeric portion of the string. name must not be null
		/// </summary>
		/// <param name="name"></param>
		/// <param name="maximumLength"></param>
		/// <param name="canTruncateNonDigits"></param>
		/// <param name="minimumTruncatedLength"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public static bool TryIncrementSuffix(string name, int maximumLength, bool canTruncateNonDigits, int minimumTruncatedLength, out string result)
		{
			bool success = true;

			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			if (maximumLength < 1)
			{
				throw new ArgumentOutOfRangeException("maximumLength");
			}
			if (canTruncateNonDigits)
			{
				if (minimumTruncatedLength < 0)
				{
					throw new ArgumentOutOfRangeException("minimumTruncatedLength", "The minumum number of nondigits must be greater than or equal to 0.");
				}
				else if (minimumTruncatedLength >= maximumLength)
				{
					throw new ArgumentOutOfRangeException("minimumTruncatedLength", "The minimum number of nondigits must be less than the maximum length to allow room for digts to be added.");
				}
			}

			// Add ending number and convert it to a string and append it
			int numericValue = 0;
			int power = 1;
			int digits = 0;
			int i;
			char c;
			// Only the trailing run of digits counts; "Name09" gives 9 and becomes "Name10". A
			// very long run of digits can overflow int.
			for (i = name.Length - 1; i >= 0; i--)
			{
				c = name[i];
				if (!Char.IsDigit(c))
				{
					break;
				}
				numericValue += (c - '0') * power;
				digits++;
				power *= 10;
			}
			// With no trailing digits the suffix starts at 1: "Name" becomes "Name1".
			string suffixlessName = name.Substring(0, name.Length - digits);
			numericValue++;
			string strIndex = numericValue.ToString();

			// make sure the string will fit
			if ((suffixlessName.Length + strIndex.Length) > maximumLength)
			{
				if (canTruncateNonDigits)
				{
					// The truncated stem never has to stay longer than it already is.
					int forcedMinimumTruncatedLength = Math.Min(suffixlessName.Length, minimumTruncatedLength);
					if (strIndex.Length <= (maximumLength - forcedMinimumTruncatedLength))
					{
						// Example: "Printer9", max 8, min 3: the index is "10", so the stem is cut
						// to 6 characters, giving "Printe10".
						int availableSpace = (maximumLength - strIndex.Length);
						int limit = Math.Min(availableSpace, suffixlessName.Length);
						suffixlessName = suffixlessName.Substring(0, limit);
					}
					else
					{
						success = false;
					}
				}
				else
				{
					success = false;
				}
			}

			// On failure the result is still set, to the untruncated name that is too long.
			result = suffixlessName + strIndex;
			return success;
		}

		/// <summary>
		/// Given a list of lists words, returns all possible strings that can be obtained joining one word
		/// from each list in the order the lists are given. The set of words cannot be null, but any number
		/// of elements in the list can be null.  The lists are not modified.
		/// </summary>
		/// <param name="words"></param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", Justification="Rewriting this method to use List<ICollection<string>> would not be any less memory intensive.")]
		public static ICollection<string> GenerateNames(params ICollection<string>[] words)
		{
			return GenerateNames(string.Empty, words);
		}

		/// <summary>
		/// Given a prefix and a list of lists of words, returns all possible strings starting which the prefix,
		/// traversing over each of the words obtaining n^(x) strings where x is the number of word lists. The set
		/// can be null, but cannot contain null entries.  The lists are not modified.
		/// </summary>
		/// <param name="words"></param>
		/// <param name="prefix"></param>
		/// <returns></returns>
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", MessageId = "1", Justification="Rewriting this method to use List<ICollection<string>> would not be any less memory intensive.")]
		public static ICollection<string> GenerateNames(string prefix, params ICollection<string>[] words)
		{
			if (words == null)
			{
				throw new ArgumentNullException("words");
			}

			List<string> ret = new List<string>();

			if (words.Length > 0)
			{
				// Pull off the first set of words but call this function again
				// with the other words
				ICollection<string>[] wordsNextSet = new ICollection<string>[words.Length - 1];
				for (int i = 0; i < wordsNextSet.Length; i++)
				{
					wordsNextSet[i] = words[i + 1];
				}
				foreach (String firstWord in words[0])
				{
					ret.AddRange(GenerateNames(prefix + firstWord, wordsNextSet));
				}
			}
			else
			{
				// With no lists left, the prefix alone is one complete name.
				ret.Add(prefix);
			}
			return ret;
		}
		#endregion

		#region Strings Parsing Methods

		/// <summary>
		/// Returns a substring of the string until the limiter or count is reached, whichever comes first. 
		/// </summary>
		/// <param name="src"></param>
		/// <param name="limiter"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public static string SubString(string src, string limiter, int count)
		{
			// The limiter is searched only within the first count characters; count above the
			// length throws.
			int limit = src.IndexOf(limiter, 0, count);
			if (limit >= 0)
			{
				return src.Substring(0, limit);
			}
			else
			{
				return src.Substring(0, count);
			}
		}

		public static string SubString(string src, string limiter)
		{
			return SubString(src, limiter, src.Length);
		}

		/// <summary>
		/// Moves forward in the string either increasing nesting depth or decreasing it,
		/// until the terminating condition is reached.  Returns the index of the depth given. 
		/// Returns -1 if the string ends before the desired depth is reached.  
		/// A good example usage is:
		///      int startIndex = input.IndexOf( '[', 2 ); // start at index 3, which is the first character after '[' 
		///      int endIndex = ParseToDepth( input, startIndex, '[', ']', 0, 1 );
		///      string stuffInsideParathesis = input.Substring( startIndex, endIndex - startIndex );
		/// However, you can also think of searching through as a loop:
		/// int i = 0;
		/// int lastBeginningOfList = 0;
		/// for( i = ParseToDepth( input, 0, '{', '}', 0, 1 );        // first open brace is a 0-level operation;
		///      i < input.Length && i != -1;                         // move until the end of the string, or till -1 is reached, in which case there are no closing brace()s to balance it
		///      i = ParseToDepth( input, i, '{', '}', 1, 1 ) )       // The following open braces are 1-level operations, and the depth of 1 braces is 0.
		/// {{
		///     lastBeginningOfList = i;
		/// }}
		///
		/// The method then can be extended when used with input.IndexOf() to move forward in the stream 
		/// to operate inside only the first instances of braces like:
		/// int firstBeginningIndex = input.IndexOf( '{' );
		/// int secondBeginningIndex = input.IndexOf( '{', firstBeginningIndex + 1 );
		/// int firstEndingIndex = input.IndexOf( '}', firstBeginningIndex + 1 );
		///      int endIndex = ParseToDepth( input, firstBeginningIndex, '{', '}', 0, 1 );
		/// if( endIndex == -1 )
		/// {{
		///     // there is no matching '}'
		/// }}
		/// else if( firstEndingIndex < secondBeginningIndex )
		/// {{
		///     // the ending brace is the first one
		/// }}
		/// else
		/// {{
		///     // the ending brace is not the first one
		/// }}
		/// </summary>
		/// <param name="input">The input string.</param>
		/// <param name="startIndex">The index in the string in which to start the operation.</param>
		/// <param name="open">The open character.</param>
		/// <param name="close">The close character.</param>
		/// <param name="fromDepth">The depth from which to start the operation.</param>
		/// <param name="toDepth">The depth where the operation stops.</param>
		/// <returns></returns>
		public static int ParseToDepth(string input, int startIndex, char open, char close, int fromDepth, int toDepth)
		{
			if (open == close)
			{
				throw new ArgumentException("Open and close characters cannot be the same or depth operations would be ambiguous.", "open");
			}
			int depth = fromDepth;
			// The start character is counted too, so starting on an open with fromDepth 0 and
			// toDepth 1 returns startIndex itself; a startIndex outside the string throws.
			for (int i = startIndex;; i++)
			{
				if (input[i] == open)
				{
					depth++;
				}
				else if (input[i] == close)
				{
					depth--;
				}

				if (depth == toDepth)
				{
					// Have reached the end
					return i;
				}
				// -1 means the end was hit without reaching toDepth.
				if (i + 1 >= input.Length)
				{
					// We have reached the end of the string
					return -1;
				}
			}
		}

		/// <summary>
		/// Same as the string overload, operating on a StringBuilder.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="startIndex"></param>
		/// <param name="open"></param>
		/// <param name="close"></param>
		/// <param name="fromDepth"></param>
		/// <param name="toDepth"></param>
		/// <returns></returns>
		public static int ParseToDepth(StringBuilder input, int startIndex, char open, char close, int fromDepth, int toDepth)
		{
			if (open == close)
			{
				throw new ArgumentException("Open and close characters cannot be the same or depth operations would be ambiguous.", "open");
			}
			int depth = fromDepth;
			for (int i = startIndex;; i++)
			{
				if (input[i] == open)
				{
					depth++;
				}
				else if (input[i] == close)
				{
					depth--;
				}

				if (depth == toDepth)
				{
					// Have reached the end
					return i;
				}
				if (i + 1 >= input.Length)
				{
					// We have reached the end of the string
					return -1;
				}
			}
		}
		#endregion
	}
}
