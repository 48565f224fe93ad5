using System;
using System.Web;

namespace WelleTec.Tools.Types
{
	/// <summary>
	/// A KeyValuePair is a type of pair specific to a name/value pair.
	/// </summary>
	public class KeyValuePair : Pair
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="KeyValuePair"/> class.
		/// </summary>
		/// <param name="oKey">The key.</param>
		/// <param name="oValue">The o value.</param>
		public KeyValuePair (object oKey, object oValue) : base(oKey, oValue) {}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="KeyValuePair"/> class.
		/// </summary>
		/// <param name="strNameValue">Name value pair as a string.</param>
		/// <param name="strDelimiter">The delimiter.</param>
		public KeyValuePair(string strNameValue, string strDelimiter)
		{
			// Splits without URL decoding.
			SetKeyValue(strNameValue,strDelimiter,false);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="KeyValuePair"/> class.
		/// </summary>
		/// <param name="strNameValue">Name value pair as a string.</param>
		/// <param name="strDelimiter">The delimiter.</param>
		/// <param name="bUrlEncoded">UrlDecode <c>strNameValue</c>?</param>
		public KeyValuePair(string strNameValue, string strDelimiter, bool bUrlEncoded)
		{
			SetKeyValue(strNameValue,strDelimiter,bUrlEncoded);
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="KeyValuePair"/> class.
		/// </summary>
		/// <param name="strNameValue">Name value pair as a string delimited by "=".</param>
		public KeyValuePair(string strNameValue) : this (strNameValue, "=") {}
		/// <summary>
		/// Sets the key and value from a delimited string ("Key1=Value1").
		/// </summary>
		/// <param name="strNameValue"> KeyValue expressed as string (e.g., "Key1=Value1") to be deserialized into the KeyValuePair.</param>
		/// <param name="strDelimiter">Delimiter between "key name" and "value" to be separated.</param>
		/// <param name="bUrlEncoded">Whether or not the value is to be UrlDecoded.</param>
		public void SetKeyValue(string strNameValue, string strDelimiter,bool bUrlEncoded)
		{
			// First delimiter separates Key from value
			int iIndexOfDelimiter = strNameValue.IndexOf(strDelimiter);
			// With no delimiter, the key becomes empty and the whole string becomes the value.
			if (iIndexOfDelimiter < 0)
			{
				Key = string.Empty;
				Value = strNameValue;
			}
			else
			{
			// Only the first delimiter splits, so "a=b=c" gives key "a" and value "b=c". The
			// value starts past the whole delimiter.
			Key = strNameValue.Substring(0,iIndexOfDelimiter);
			Value = strNameValue.Substring(iIndexOfDelimiter+strDelimiter.Length);
			}
			if (bUrlEncoded)
			{
				// Only the value is decoded, never the key.
				Value = HttpUtility.UrlDecode((string)Value);
			}
		}
		/// <summary>
		/// Gets or sets the Key (or name attribute).
		/// </summary>
		/// <value>The key.</value>
		public object Key {get{return Val1;}set{Val1 = value;}}
		/// <summary>
		/// Gets or sets the String Value (or value attribute).
		/// </summary>
		/// <value>The value.</value>
		public object Value {get{return Val2;}set{Val2 = value;}}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			// Shows only the value, e.g. "Key1=Value1" displays as "Value1". A null value gives an
			// empty string.
			return string.Format("{0}",Value);
		}
	}
}
