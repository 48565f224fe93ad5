using System;
using System.Web;
using System.Collections;

namespace WelleTec.Tools.Types
{
	/// <summary>
	/// Defines an Object string value with additional methods to make parsing out key value strings easy.
	/// </summary>
	/// <remarks>Inherits from Pair so Val1, Val2 are the same as Key, Value.</remarks>
	public class KeyValuePair : Pair
	{
		/// <summary>
		/// Initializes a new instance of the KeyValuePair class.
		/// </summary>
		/// <param name="oKey">Object that represents the key.</param>
		/// <param name="oValue">Object that represents the value.</param>
		public KeyValuePair(object oKey, object oValue) : base(oKey, oValue)
		{
		}

		/// <summary>
		/// Initializes a new instance of the KeyValuePair class.
		/// </summary>
		/// <param name="strNameValue">String that represents key=value.</param>
		/// <param name="strDelimiter">String delimiter to seperate.</param>
		public KeyValuePair(string strNameValue, string strDelimiter)
		{
			SetKeyValue(strNameValue, strDelimiter, false);
		}

		/// <summary>
		/// Initializes a new instance of the KeyValuePair class.
		/// </summary>
		/// <param name="strNameValue">String that represents key=value.</param>
		/// <param name="strDelimiter">String delimiter to seperate.</param>
		/// <param name="bUrlEncoded">True if the string should be url decoded.</param>
		public KeyValuePair(string strNameValue, string strDelimiter, bool bUrlEncoded)
		{
			SetKeyValue(strNameValue, strDelimiter, bUrlEncoded);
		}

		/// <summary>
		/// Initializes a new instance of the KeyValuePair class.
		/// </summary>
		/// <param name="strNameValue">String that represents key=value.</param>
		public KeyValuePair(string strNameValue) : this(strNameValue, "=")
		{
		}

		/// <summary>
		/// Sets the key and value properties based on a key=value formatted string.
		/// </summary>
		/// <param name="strNameValue">String that represents key=value.</param>
		/// <param name="strDelimiter">String delimiter to seperate.</param>
		/// <param name="bUrlEncoded">True if the string should be url decoded.</param>
		public void SetKeyValue(string strNameValue, string strDelimiter, bool bUrlEncoded)
		{
			// IndexOf takes the first match, so "a=b=c" gives Key "a" and Value "b=c".
			int iDelimOffset = strNameValue.IndexOf(strDelimiter);
			int iValueOffset = iDelimOffset + strDelimiter.Length;
			if (iDelimOffset < 0)
			{
				iDelimOffset = 0;
				iValueOffset = 0;
			}

			// Key is the text before the delimiter, without it, so a parsed Key is always a
			// string.
			Key = strNameValue.Substring(0, iDelimOffset);
			// Skips the whole delimiter past the offset, e.g. "name=fax" with offset 4 gives
			// Value "fax".
			Value = strNameValue.Substring(iValueOffset);

			if (bUrlEncoded)
			{
				// Only the value is decoded, so "%20" or "+" in a key stays as written.
				Value = HttpUtility.UrlDecode((string)Value);
			}
		}

		/// <summary>
		/// Gets or sets the key value.
		/// </summary>
		public object Key
		{
			get
			{
				return Val1;
			}

			set
			{
				Val1 = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the key.
		/// </summary>
		public object Value
		{
			get
			{
				return Val2;
			}

			set
			{
				Val2 = value;
			}
		}

		/// <summary>
		/// Gets a string value of the KeyValuePair.Value property.
		/// </summary>
		/// <returns>String value of the value property.</returns>
		public override string ToString()
		{
			// Format turns a null Value into an empty string instead of throwing.
			return string.Format("{0}", Value);
		}
	}

	/// <summary>
	/// Defines a collection of KeyValuePair objects as an object that can parse information.
	/// </summary>
	public class KeyValuePairCollection : IEnumerable
	{
		/// <summary>
		/// Keys are the parsed key strings and values are whole KeyValuePair objects, which
		/// GetKeyValuePair and GetEnumerator depend on.
		/// </summary>
		private Hashtable m_dictKeyValuePairs = new Hashtable();

		/// <summary>
		/// These defaults are what ToString uses until SetKeyValuePairString replaces them.
		/// </summary>
		private string m_strKeyValuePairDelimiter = ";";
		private string m_strKeyValueDelimiter = "=";

		/// <summary>
		/// Initializes a new instance of the KeyValuePairColleciton class.
		/// </summary>
		public KeyValuePairCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the KeyValuePairCollection class.
		/// </summary>
		/// <param name="strKeyValues">String defining a collection of KeyValuePair objects.</param>
		/// <param name="strKeyValuePairDelimiter">String delimiter to use to seperate the collection.</param>
		/// <param name="strKeyValueDelimiter">String delimiter to use to seperate the KeyValuePair objects.</param>
		public KeyValuePairCollection(string strKeyValues, string strKeyValuePairDelimiter, string strKeyValueDelimiter)
		{
			SetKeyValuePairString(strKeyValues, strKeyValuePairDelimiter, strKeyValueDelimiter);
		}

		/// <summary>
		/// Initializes a new instance of the KeyValuePairCollection class.
		/// </summary>
		/// <param name="strKeyValues">String defining a collection of KeyValuePair objects.</param>
		/// <param name="strKeyValuePairDelimiter">String delimiter to use to seperate the collection.</param>
		/// <param name="strKeyValueDelimiter">String delimiter to use to seperate the KeyValuePair objects.</param>
		/// <param name="bUrlEncoded">True if string is url encoded, False if not.</param>
		public KeyValuePairCollection(string strKeyValues, string strKeyValuePairDelimiter, string strKeyValueDelimiter, bool bUrlEncoded)
		{
			SetKeyValuePairString(strKeyValues, strKeyValuePairDelimiter, strKeyValueDelimiter, bUrlEncoded);
		}

		/// <summary>
		/// Gets or sets the collection of KeyValuePair objects.
		/// </summary>
		public Hashtable KeyValuePairs
		{
			get
			{
				return m_dictKeyValuePairs;
			}
			set
			{
				m_dictKeyValuePairs = value;
			}
		}

		/// <summary>
		/// Gets the count of KeyValuePair objects in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return m_dictKeyValuePairs.Count;
			}
		}

		/// <summary>
		/// Gets a specific KeyValuePair object from the collection.
		/// </summary>
		/// <param name="strKey">String value of the key to find.</param>
		/// <returns>KeyValuePair object of the associated key found, null if not found.</returns>
		public KeyValuePair GetKeyValuePair(string strKey)
		{
			// Exact type match, so a subclass of KeyValuePair stored in the table reads as not
			// found.
			if (KeyValuePairs.ContainsKey(strKey) && KeyValuePairs[strKey].GetType() == typeof(KeyValuePair))
			{
				return (KeyValuePair)KeyValuePairs[strKey];
			}
			return null;
		}

		/// <summary>
		/// Gets a specific KeyValuePair.Value from the collection.
		/// </summary>
		/// <param name="strKey">String value of the key.</param>
		/// <param name="objDefault">Object to use as a default value if we cannot find the Key or Value is NULL.</param>
		/// <returns>Object Value of the associated key found, objDefault if not found.</returns>
		public object GetKeyValuePairValue(string strKey, object objDefault)
		{
			// A stored pair whose Value is null returns null here, not objDefault.
			if (KeyValuePairs.ContainsKey(strKey) && KeyValuePairs[strKey].GetType() == typeof(KeyValuePair))
			{
				return ((KeyValuePair)KeyValuePairs[strKey]).Value;
			}
			return objDefault;
		}

		/// <summary>
		/// Sets the collection of KeyValuePair objects.
		/// </summary>
		/// <param name="strKeyValues">String defining a collection of KeyValuePair objects.</param>
		/// <param name="strKeyValuePairDelimiter">String delimiter to use to seperate the collection.</param>
		/// <param name="strKeyValueDelimiter">String delimiter to use to seperate the KeyValuePair objects.</param>
		public void SetKeyValuePairString(string strKeyValues, string strKeyValuePairDelimiter, string strKeyValueDelimiter)
		{
			SetKeyValuePairString(strKeyValues, strKeyValuePairDelimiter, strKeyValueDelimiter, false);
		}

		/// <summary>
		/// Sets the collection of KeyValuePair objects.
		/// </summary>
		/// <param name="strKeyValues">String defining a collection of KeyValuePair objects.</param>
		/// <param name="strKeyValuePairDelimiter">String delimiter to use to seperate the collection.</param>
		/// <param name="strKeyValueDelimiter">String delimiter to use to seperate the KeyValuePair objects.</param>
		/// <param name="bUrlEncoded">True if the strKeyValues is url encoded.</param>
		public void SetKeyValuePairString(string strKeyValues, string strKeyValuePairDelimiter, string strKeyValueDelimiter, bool bUrlEncoded)
		{
			// remember the delimiters
			m_strKeyValuePairDelimiter = strKeyValuePairDelimiter;
			// Stored so ToString can rebuild the text with the same delimiters that parsed it.
			m_strKeyValueDelimiter = strKeyValueDelimiter;

			// clear out the collection
			KeyValuePairs.Clear();

			// parse out all the key/value pairs
			foreach (string strKeyValuePair in strKeyValues.Split(strKeyValuePairDelimiter.ToCharArray()))
			{
				// make sure the string is valid
				if (strKeyValuePair != string.Empty && strKeyValuePair != null && strKeyValuePair.IndexOf(strKeyValueDelimiter) != -1)
				{
					// Parts lacking the key/value delimiter were filtered out above, so each pair
					// splits on a real delimiter.
					KeyValuePair kvpValue = new KeyValuePair(strKeyValuePair, strKeyValueDelimiter, bUrlEncoded);
					// Assigning by key instead of Add lets a repeated key replace the earlier one,
					// so "a=1;a=2" keeps Value "2".
					KeyValuePairs[kvpValue.Key] = kvpValue;
				}
			}
		}

		#region IEnumerable Members

		/// <summary>
		/// Gets the enumerator for all the KeyValuePair objects.
		/// </summary>
		/// <returns>IEnumerator object being the value of all the KeyValuePair objects.</returns>
		public IEnumerator GetEnumerator()
		{
			// Yields KeyValuePair objects rather than DictionaryEntry, in Hashtable order, which
			// is not insertion order.
			return m_dictKeyValuePairs.Values.GetEnumerator();
		}
		#endregion

		/// <summary>
		/// Gets a full string representation of the KeyValuePair collection.
		/// </summary>
		/// <param name="strKeyValuePairDelimiter">String value to use to seperate collection.</param>
		/// <param name="strKeyValueDelimiter">String value to use to sperate KeyValuePair objects.</param>
		/// <returns>String representation of the KeyValuePair collection.</returns>
		public string ToKeyValueString(string strKeyValuePairDelimiter, string strKeyValueDelimiter)
		{
			string strReturnString = "";
			// Hashtable order is unspecified, so pairs may come out in a different order than they
			// were parsed.
			foreach (object objKey in KeyValuePairs.Keys)
			{
				string strKey = objKey.ToString();
				// Values are written as stored; decoded values are not URL-encoded again, so
				// round-tripping encoded input can change it.
				string strValue = GetKeyValuePair(strKey).Value.ToString();

				// Puts the pair delimiter only between entries, so an empty collection gives ""
				// and a single pair has no trailing delimiter.
				if (strReturnString.Length > 0)
				{
					strReturnString += strKeyValuePairDelimiter;
				}

				strReturnString += strKey + strKeyValueDelimiter + strValue;
			}

			return strReturnString;
		}

		/// <summary>
		/// Gets the string representation of the KeyValuePair collection using defined delimiters when it was created.
		/// </summary>
		/// <returns>String representation of KeyValuePair collection.</returns>
		public override string ToString()
		{
			return ToKeyValueString(m_strKeyValuePairDelimiter, m_strKeyValueDelimiter);
		}
	}
}
