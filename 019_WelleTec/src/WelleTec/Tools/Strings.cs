/*
 * General-purpose static string helpers. They join items, scan character sets, expand integer
 * range lists, substitute $(...) macros from object members, search string collections, parse with
 * fallbacks, flatten exception chains, format TimeSpans, bump a numeric name suffix within a
 * length limit, build word combinations and find bracket depths. Most overload groups fill in
 * defaults and forward to one full version that does the work. Macro expansion is the only chain
 * of calls: ExpandMacros builds a pattern, FindMacros pairs each match's full text with one
 * group's text, and each pair is replaced by a member value looked up through Reflections,
 * repeating until a pass replaces nothing.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Reflection;

using WelleTec.Tools.Types;

namespace WelleTec.Tools {
	public static class Strings {
		
		#region Combine

		public static string Combine(IEnumerable collection) {
			return Combine(collection, ", ");
		}

		/// <summary>
		/// The separator test looks at the text built so far, so leading items whose ToString is
		/// empty add no separator: {"", "a"} gives "a". An empty collection gives an empty string.
		/// </summary>
		public static string Combine(IEnumerable collection, string strSeparator) {
			string strOut = "";
			foreach(object oItem in collection) {
				if(strOut.Length > 0)
					strOut += strSeparator;
				strOut += oItem.ToString();
			}
			return strOut;
		}

		/// <summary>
		/// Every item gets the prefix, and a null item contributes just the prefix. Example: {1, 2}
		/// with "#" and ", " gives "#1, #2".
		/// </summary>
		public static string Combine(IEnumerable collection, string prefix, string separator) {
			string output = "";
			foreach(object item in collection) {
				if(output.Length > 0)
					output += separator;
				output += prefix + item;
			}
			return output;
		}

		#endregion

		#region IndexOfNotAnyOf

		/// <summary>
		/// Returns the first index in [iStartIndex, iStartIndex + iCount) whose character is not in
		/// acFind, or -1 if every character in that window is in the set. Example: "  ab" with ' '
		/// gives 2.
		/// </summary>
		public static int IndexOfNotAnyOf(string strSrc, int iStartIndex, int iCount, params char[] acFind) {
			string strFind = new string(acFind);
			int iEnd = iStartIndex + iCount;

			for(int i = iStartIndex; i < iEnd; i++) {
				if(strFind.IndexOf(strSrc[i]) < 0)
					return i;
			}
			return -1;
		}

		public static int IndexOfNotAnyOf(string strSrc, int iStartIndex, params char[] acFind) {
			return IndexOfNotAnyOf(strSrc, iStartIndex, strSrc.Length - iStartIndex, acFind);
		}

		public static int IndexOfNotAnyOf(string strSrc, params char[] acFind) {
			return IndexOfNotAnyOf(strSrc, 0, strSrc.Length, acFind);
		}

		#endregion

		#region Range

		// parses a string similar to
		// 3, 4, 6-12, 0x13
		// and returns integer array of values

		private static int ParseRangeInt(string strSrc) {
			// Only a lowercase "0x" prefix selects hex parsing of the rest; anything else is
			// parsed as a decimal integer, which may carry a sign.
			if(strSrc.StartsWith("0x"))
				return int.Parse(strSrc.Substring(2), NumberStyles.HexNumber);
			else
				return int.Parse(strSrc, NumberStyles.Integer);
		}

		public static int[] ParseRange(string strRange) {
			string strHex = string.Format("0x{0}+", "[0-9A-Fa-f]");
			string strDec = string.Format("\\-*{0}+", "[0-9A-Fa-f]");
			string strInt = string.Format("{0}|{1}", strHex, strDec);
			// Both alternatives fill group 1. The single-number branch also puts the same text
			// into group 2, so a lone value is treated as a range that starts and ends on itself.
			string strRegex = string.Format("({0})\\s*\\-\\s*({0})|(?<2>(?<1>{0}))", strInt);

			ArrayList ar = new ArrayList();
			Regex r = new Regex(strRegex);
			MatchCollection matches = r.Matches(strRange);
			foreach(Match m in matches) {
				if(m.Groups[1].Value != string.Empty) {
					int iStart = ParseRangeInt(m.Groups[1].Value);
					int iEnd = ParseRangeInt(m.Groups[2].Value);

					// The step is +1 when the end is greater than the start, otherwise -1, and iTo
					// lies one step past the end, so both ends are included. "3, 6-8, 0x13" gives
					// 3, 6, 7, 8, 19, and "12-10" gives 12, 11, 10. For a lone value the step is
					// -1 and the loop adds it once.
					int iDelta = iEnd - iStart > 0 ? 1 : -1;
					int iTo = iEnd + iDelta;

					for(int i = iStart; i != iTo; i += iDelta)
						ar.Add(i);
				}
			}
			return (int[])ar.ToArray(typeof(int));
		}

		#endregion

		#region String Variables
		
		/// <summary>
		/// Each match becomes a pair whose key is the whole matched text and whose value is the
		/// text of group iGroup. When the pattern has too few groups, every match is skipped and
		/// the list is empty. A macro that occurs twice yields two pairs.
		/// </summary>
		public static ArrayList FindMacros(string str, string strFind, int iGroup) {
			Regex regex = new Regex(strFind);
			MatchCollection matches = regex.Matches(str);
			ArrayList ar = new ArrayList();
			foreach(Match m in matches) {
				if(iGroup < m.Groups.Count) {
					// Group[0] is /$(blah)/
					// Group[1] is /blah/
					Group g = m.Groups[iGroup];
					ar.Add(new KeyValuePair((object)m.Value, g.Value));
				}
			}
			return ar;
		}

		// expands macros in a string
		// based on property values in oValues
		public static string ExpandMacros(string str, string strFind, int iGroup, object oValues) {
			return ExpandMacros(str, strFind, iGroup, oValues, MemberTypes.Property);
		}

		// same as above but can handle members other than properties
		public static string ExpandMacros(string str, string strFind, int iGroup, object oValues, MemberTypes types) {
			// Passes repeat until one replaces nothing, so a member value that itself contains a
			// macro is expanded on the next pass.
			bool bRepeat = true;

			// need to be able to do multiple levels of
			// expansion... when we're done replacing, if there's no
			// more macros, then finish, else keep trying to replace

			while(bRepeat) {
				bRepeat = false;

				ArrayList ar = FindMacros(str, strFind, iGroup);
				foreach(KeyValuePair kvp in ar) {
					// replace based on member type
					object o = Reflections.GetMemberValue(kvp.Value as string, oValues, types);

					// A macro whose lookup returns null stays in the text and does not by itself
					// cause another pass. Replace swaps every occurrence of the key at once.
					if(o != null) {
						string s = o.ToString();
						if(s != null) {
							str = str.Replace(kvp.Key as string, s);
							bRepeat = true;
						}
					}
				}
			}
			return str;
		}

		public static string ExpandMacros(string str, object oValues, string strBaseName) {
			// Only names made of letters, digits, '_' and '.' are matched, as in
			// "$(WelleTec_Base.Prop)". Group 1 is the member name passed to the reflection lookup.
			string strRegExVar = string.Format(@"\$\(WelleTec_{0}\.([a-zA-Z0-9_\.]*)\)", strBaseName);
			return ExpandMacros(str, strRegExVar, 1, oValues);
		}

		#endregion

		#region HelperMethods

		/// <summary>
		/// Returns the index of the first matching string in the array.
		/// </summary>
		/// <param name="astrSrc">Array to search.</param>
		/// <param name="strFind">String to find.</param>
		/// <param name="bIgnoreCase">True to ignore case, false otherwise.</param>
		/// <returns>Index where string was found; -1 if not found.</returns>
		public static int IndexOf(string[] astrSrc, string strFind, bool bIgnoreCase) {
			// Uses string.Compare under the current culture, so a null element matches a null
			// strFind.
			for(int i = 0; i < astrSrc.Length; i++) {
				if(string.Compare(astrSrc[i], strFind, bIgnoreCase) == 0)
					return i;
			}
			return -1;
		}

		public static bool Contains(ICollection collection, string strFind, bool bIgnoreCase) {
			return(IndexOf(collection, strFind, bIgnoreCase) == -1) ? false : true;
		}

		/// <summary>
		/// Returns the index of the first matching string.
		/// </summary>
		/// <param name="collection">Collection to search.</param>
		/// <param name="strFind">String to find.</param>
		/// <param name="bIgnoreCase">True to ignore case, false otherwise.</param>
		/// <returns>Index where string was found; -1 if not found.</returns>
		public static int IndexOf(ICollection collection, string strFind, bool bIgnoreCase) {
			return IndexOf(collection, strFind, bIgnoreCase, 0);
		}

		/// <summary>
		/// Returns the index of the first matching string from the starting position.
		/// </summary>
		/// <param name="collection">Collection to search.</param>
		/// <param name="strFind">String to find.</param>
		/// <param name="bIgnoreCase">True to ignore case, false otherwise.</param>
		/// <param name="iStart">Index in the collection to start the search.</param>
		/// <returns>Index where string was found; -1 if not found.</returns>
		public static int IndexOf(ICollection collection, string strFind, bool bIgnoreCase, int iStart) {
			// argument checking
			if(collection == null)
				throw new ArgumentNullException("collection", "Collection cannot be null.");
			else if(iStart < 0 || (iStart >= collection.Count && iStart != 0))
				throw new ArgumentOutOfRangeException("iStart", iStart, "Starting index must be between 0 and the collection size minus 1.");

			// start query
			IEnumerator collEnumerator = collection.GetEnumerator();

			// move to the starting position
			int iIndex = 0;
			// Skips the first iStart items and leaves iIndex at the position of the next item
			// read. The index is not reset, so results are positions in the whole collection, not
			// offsets from iStart. The argument check lets iStart be 0 on an empty collection.
			for(; iIndex < iStart && collEnumerator.MoveNext(); iIndex++) ;

			// A non-null strFind is compared with each item's ToString and null items are skipped;
			// a null strFind instead finds the first null item.
			if(strFind != null) {
				while(collEnumerator.MoveNext()) {
					object oCurrent = collEnumerator.Current;
					if(oCurrent != null && string.Compare(strFind, oCurrent.ToString(), bIgnoreCase) == 0)
						return iIndex;
					iIndex++;
				}
			} else
				// just get a null object
				while(collEnumerator.MoveNext()) {
					if(collEnumerator.Current == null)
						return iIndex;
					iIndex++;
				}
			return -1;
		}

		#endregion

		/// <summary>
		/// Returns iDefault for null, non-numeric or out-of-range text; parsing follows the current
		/// culture.
		/// </summary>
		public static int TryParse(string strNum, int iDefault) {
			try {
				return int.Parse(strNum);
			} catch(ArgumentNullException) {
			} catch(FormatException) {
			} catch(OverflowException) {
			}
			return iDefault;
		}

		/// <summary>
		/// Returns null instead of throwing when an argument is null, strNum names no member, or
		/// tEnum is not an enum type; callers must cast a non-null result.
		/// </summary>
		public static object TryParseEnum(Type tEnum, string strNum, bool bIgnoreCase) {
			try {
				return Enum.Parse(tEnum, strNum, bIgnoreCase);
			} catch(ArgumentNullException) {
			} catch(ArgumentException) {
			}
			return null;
		}

		public static string FormatException(Exception e) {
			// The default break starts each inner message on a new line with a bullet character
			// and a space.
			return FormatException(e, Environment.NewLine + new string('●', 1) + " ");
		}

		/// <summary>
		/// Gets the most inner exception message in the stack.
		/// </summary>
		public static string InnerMostException(Exception e) {
			while(e.InnerException != null)
				e = e.InnerException;
			return e.Message;
		}

		public static string FormatException(Exception e, string strBreak) {
			StringBuilder builder = new StringBuilder();
			// Messages run from the outermost exception to the innermost. strBreak is added only
			// once some text has been written.
			for(Exception inner = e; inner != null; inner = inner.InnerException) {
				if(builder.Length > 0)
					builder.Append(strBreak);
				builder.Append(inner.Message);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Values are separate bits that can be combined; All sets all five.
		/// </summary>
		[Flags]
		public enum TimeComponents {
			Days = 1,
			Hours = 2,
			Minutes = 4,
			Seconds = 8,
			Milliseconds = 16,
			All = Days + Hours + Minutes + Seconds + Milliseconds
		}
		
		/// <summary>
		/// For a selected component, once any text exists the component is appended after its
		/// delimiter, zero-padded to minDigits. The first component written uses the whole-unit
		/// total instead, so larger units fold into it. If that total is below 1, the component is
		/// removed from components, which drops leading zero units.
		/// </summary>
		private static void FormatTimeSpanComponent(StringBuilder builder, int componentValue, double totalValue, ref TimeComponents components, TimeComponents thisComponent, int minDigits, string precedingDelimiter) {
			if((components & thisComponent) != 0) {
				if(builder.Length > 0)
					builder.Append(precedingDelimiter + componentValue.ToString("D" + minDigits));
				else {
					if(totalValue >= 1)
						builder.Append(((int)totalValue).ToString("D1"));	// only display as needed
					else
						components = components & ~thisComponent;			// strip this component
				}
			}
		}
		
		public static string FormatTimeSpanMinimal(TimeSpan time, TimeComponents components) {
			StringBuilder output = new StringBuilder();

			// Example: 2.5 seconds with All strips Days, Hours and Minutes, writes "2" and then
			// ".500", and because Seconds and Milliseconds remain the result is "2.500 sec". 0.25
			// seconds gives "250 ms", 90 minutes with Minutes|Seconds gives "90:00", and a zero
			// span strips every unit and returns "".
			FormatTimeSpanComponent(output, time.Days, time.TotalDays, ref components, TimeComponents.Days, 1, string.Empty);
			FormatTimeSpanComponent(output, time.Hours, time.TotalHours, ref components, TimeComponents.Hours, 2, ".");
			FormatTimeSpanComponent(output, time.Minutes, time.TotalMinutes, ref components, TimeComponents.Minutes, 2, ":");
			FormatTimeSpanComponent(output, time.Seconds, time.TotalSeconds, ref components, TimeComponents.Seconds, 2, ":");
			FormatTimeSpanComponent(output, time.Milliseconds, time.TotalMilliseconds, ref components, TimeComponents.Milliseconds, 3, ".");
			
			if(components == TimeComponents.Milliseconds)
				output.Append(" ms");
			else if((components & ~TimeComponents.Milliseconds) == TimeComponents.Seconds)
				output.Append(" sec");
				
			return output.ToString();
		}

		/// <summary>
		/// Unlike the minimal form, each unit shows only its own field, so units that are not
		/// selected are dropped rather than folded in. Days and Milliseconds are left out when
		/// zero, and selected Hours, Minutes and Seconds always take two digits. Example: 1 day 2 h
		/// 3 min 4 s with All gives "1.02:03:04".
		/// </summary>
		public static string FormatTimeSpan(TimeSpan elapsed, TimeComponents components) {
			StringBuilder builder = new StringBuilder();
			if(elapsed.Days != 0 && (components & TimeComponents.Days) != 0)
				builder.Append(elapsed.Days);
			
			if((components & TimeComponents.Hours) != 0) {
				if(builder.Length > 0)
					builder.Append('.');
				builder.AppendFormat("{0:D2}", elapsed.Hours);
			}
			
			if((components & TimeComponents.Minutes) != 0) {
				if(builder.Length > 0)
					builder.Append(':');
				builder.AppendFormat("{0:D2}", elapsed.Minutes);
			}

			if((components & TimeComponents.Seconds) != 0) {
				if(builder.Length > 0)
					builder.Append(':');
				builder.AppendFormat("{0:D2}", elapsed.Seconds);
			}

			if(elapsed.Milliseconds != 0 && (components & TimeComponents.Milliseconds) != 0) {
				if(builder.Length > 0)
					builder.Append('.');
				builder.AppendFormat("{0:D3}", elapsed.Milliseconds);
			}

			return builder.ToString();
		}

		#region Name Differentiation

		/// <summary>
		/// Same as TryIncrementSuffix, but throws when the incremented name cannot fit.
		/// </summary>
		public static string IncrementSuffix(string name, int maximumLength, bool canTruncateNonDigits, int minimumTruncatedLength) {
			string result;

			if(!TryIncrementSuffix(name, maximumLength, canTruncateNonDigits, minimumTruncatedLength, out result))
				throw new InvalidOperationException("Cannot rename because there is not enough room for the necessary digits.");

			return result;
		}

		/// <summary>
		/// Parses the trailing digits as a number, adds one and appends the new number to the
		/// non-digit part. When the result is longer than maximumLength, the non-digit part may be
		/// cut, but never below minimumTruncatedLength, or below its own length if that is shorter.
		/// minimumTruncatedLength is validated only when truncation is allowed.
		/// </summary>
		public static bool TryIncrementSuffix(string name, int maximumLength, bool canTruncateNonDigits, int minimumTruncatedLength, out string result) {
			bool nameAccepted = true;

			if(name == null)
				throw new ArgumentNullException("name");
			if(maximumLength < 1)
				throw new ArgumentOutOfRangeException("maximumLength");
			if(canTruncateNonDigits) {
				if(minimumTruncatedLength < 0)
					throw new ArgumentOutOfRangeException("minimumTruncatedLength", "The minumum number of nondigits must be greater than or equal to 0.");
				if(minimumTruncatedLength >= maximumLength)
					throw new ArgumentOutOfRangeException("minimumTruncatedLength", "The minimum number of nondigits must be less than the maximum length to allow room for digts to be added.");
			}

			int numberSuffix = 0;
			int positionalValue = 1;
			int digitsFoundInSuffix = 0;
			int processingIndex;
			char processingChar;

			// Find all the digts at the back
			for(processingIndex = name.Length - 1; processingIndex >= 0; processingIndex--) {
				processingChar = name[processingIndex];

				if(!char.IsDigit(processingChar))
					break;
				else {
					// Digits are read right to left, and positionalValue grows tenfold per digit.
					// "File007" therefore yields 7 and becomes "File8", losing its zero padding; a
					// name with no digits gets suffix 1.
					numberSuffix += (processingChar - '0') * positionalValue;
					digitsFoundInSuffix++;
					positionalValue *= 10;
				}
			}

			// Change name to the portion without any digits
			string nameWithoutNumeric = name.Substring(0, name.Length - digitsFoundInSuffix);

			// Increment the counter
			numberSuffix++;

			// Check length and handle overflows
			string newSuffix = numberSuffix.ToString();
			if(nameWithoutNumeric.Length + newSuffix.Length > maximumLength) {
				// Need to shorten
				if(canTruncateNonDigits) {
					int nameMinimumLength = Math.Min(nameWithoutNumeric.Length, minimumTruncatedLength);

					// Example: "Item9" with maximum 5 and minimum 2 becomes base "Item" and suffix
					// "10". That is 6 characters, the floor is 2, and 2 <= 3, so the base is cut
					// to 3 characters and the result is "Ite10".
					if(newSuffix.Length <= maximumLength - nameMinimumLength) {
						// We can rename and preserve the minimum nondigit length
						int nameLength = maximumLength - newSuffix.Length;
						int caretPosition = Math.Min(nameLength, nameWithoutNumeric.Length);
						nameWithoutNumeric = nameWithoutNumeric.Substring(0, caretPosition);
					} else {
						// Rename not allowed because can't be unique without losing more than nondigit threshold
						nameAccepted = false;
					}
				} else {
					nameAccepted = false;
				}
			}

			// Finish
			result = nameWithoutNumeric + newSuffix;
			// result is set even when false is returned, and then holds the untruncated name that
			// is too long.
			return nameAccepted;
		}


		#endregion

		public static ICollection<string> GenerateNames(params ICollection<string>[] words) {
			return GenerateNames(string.Empty, words);
		}

		/// <summary>
		/// Builds every combination that takes one word from each list in order, joined onto
		/// prefix. {"a","b"} and {"1","2"} give a1, a2, b1, b2. With no lists the only result is
		/// the prefix, and an empty list anywhere gives no results.
		/// </summary>
		public static ICollection<string> GenerateNames(string prefix, params ICollection<string>[] words) {
			if(words == null)
				throw new ArgumentNullException("words");

			List<string> results = new List<string>();
			if(words.Length > 0) {
				foreach(string thisCandidate in words[0]) {
					// remainder holds the lists after the first; each recursion level consumes one
					// list until none are left.
					ICollection<string>[] remainder = new ICollection<string>[words.Length - 1];
					for(int index = 0; index < remainder.Length; index++)
						remainder[index] = words[index + 1];

					results.AddRange(WelleTec.Tools.Strings.GenerateNames(prefix + thisCandidate, remainder));
				}
			} else
				results.Add(prefix);

			return results;
		}

		/// <summary>
		/// Returns the text before the first limiter found wholly within the first count
		/// characters, or those count characters if none is found. Example: ("key=value", "=", 9)
		/// gives "key".
		/// </summary>
		public static string SubString(string src, string limiter, int count) {
			int limitIndex = src.IndexOf(limiter, 0, count);
			if(limitIndex >= 0)
				return src.Substring(0, limitIndex);
			else
				return src.Substring(0, count);
		}

		public static string SubString(string src, string limiter) {
			return SubString(src, limiter, src.Length);
		}

		/// <summary>
		/// Walks from startIndex, adding 1 at open and subtracting 1 at close. Returns the index
		/// where depth first equals toDepth, or -1 if the end comes first. Depth is checked after
		/// each character, so startIndex must index a real character. Example: "(a(b))" from 0 with
		/// depths 0 to 0 returns 5.
		/// </summary>
		public static int ParseToDepth(string input, int startIndex, char open, char close, int fromDepth, int toDepth) {
			if(open == close)
				throw new ArgumentException("Open and close characters cannot be the same or depth operations would be ambiguous.", "open");

			int index = startIndex;
			int depth = fromDepth;
			do {
				if(input[index] == open)
					depth++;
				else if(input[index] == close)
					depth--;

				if(depth == toDepth)
					break;
			} while(++index < input.Length);

			if(depth != toDepth)
				return -1;

			return index;
		}

		/// <summary>
		/// Same depth walk as the string overload, reading the StringBuilder's characters in place.
		/// </summary>
		public static int ParseToDepth(StringBuilder input, int startIndex, char open, char close, int fromDepth, int toDepth) {
			if(open == close)
				throw new ArgumentException("Open and close characters cannot be the same or depth operations would be ambiguous.", "open");

			int index = startIndex;
			int depth = fromDepth;
			do {
				if(input[index] == open)
					depth++;
				else if(input[index] == close)
					depth--;

				if(depth == toDepth)
					break;
			} while(++index < input.Length);

			if(depth != toDepth)
				return -1;

			return index;
		}
	}
}
