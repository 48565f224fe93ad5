using System;
namespace WelleTec.Tools.Types
{
	/// <summary>
	/// Defines a 2 value object.
	/// </summary>
	[Serializable]
	public class Pair
	{
		/// <summary>
		/// Always exactly two slots; index 0 backs Val1/Str1 and index 1 backs Val2/Str2.
		/// </summary>
		private object[] aVals = new object[2];

		/// <summary>
		/// Pair class, 2 value object.
		/// </summary>
		public Pair()
		{
		}

		/// <summary>
		/// Pair class, 2 value object.
		/// </summary>
		public Pair(Array arr) : this(arr.GetValue(0), arr.GetValue(1))
		{
		}

		/// <summary>
		/// Pair class, 2 value object.
		/// </summary>
		public Pair(object obj1, object obj2)
		{
			// A KeyValuePair built this way keeps any object as key and value, not just strings.
			aVals[0] = obj1;
			aVals[1] = obj2;
		}

		/// <summary>
		/// Property that returns the 2 value pair as an array.
		/// </summary>
		public object[] Vals
		{
			// Returns the live array, so writing into it changes this pair.
			get{ return aVals;}
		}

		/// <summary>
		/// Property to get/set the first value.
		/// </summary>
		public object Val1
		{
			get{ return aVals[0];}
			set{ aVals[0] = value;}
		}

		/// <summary>
		/// Property to get/set the second value.
		/// </summary>
		public object Val2
		{
			get{ return aVals[1];}
			set{ aVals[1] = value;}
		}

		/// <summary>
		/// Property to get/set the first value as a string.
		/// </summary>
		public string Str1
		{
			// Yields null when the slot holds a non-string, rather than converting it.
			get{ return aVals[0] as string;}
			set{ aVals[0] = value;}
		}

		/// <summary>
		/// Property to get/set the second value as a string.
		/// </summary>
		public string Str2
		{
			get{ return aVals[1] as string;}
			set{ aVals[1] = value;}
		}

		/// <summary>
		/// Property to get/set the value at an index.
		/// </summary>
		public object this[int iValIndex]
		{
			// Only 0 and 1 are valid; any other index throws IndexOutOfRangeException.
			get{ return aVals[iValIndex];}
			set{ aVals[iValIndex] = value;}
		}

		/// <summary>
		/// To string join of the 2 values.
		/// </summary>
		/// <returns>String that represents the joined 2 object values.</returns>
		public override string ToString()
		{
			// Null slots print as empty, so a pair of nulls gives ",".
			return string.Format("{0},{1}", aVals[0], aVals[1]);
		}

	}

	/// <summary>
	/// Type definition 2 value pair object.
	/// </summary>
	/// <typeparam name="T1">Type of the first value.</typeparam>
	/// <typeparam name="T2">Type of the second value.</typeparam>
	[Serializable]
	public class Pair<T1, T2>
	{
		private T1 val1;

		/// <summary>
		/// Gets/sets the first value.
		/// </summary>
		public T1 Val1
		{
			get { return val1; }
			set { val1 = value; }
		}

		private T2 val2;

		/// <summary>
		/// Gets/sets the second value.
		/// </summary>
		public T2 Val2
		{
			get { return val2; }
			set { val2 = value; }
		}

		/// <summary>
		/// Instantiates a generic type Pair object.
		/// </summary>
		/// <param name="val1">First object.</param>
		/// <param name="val2">Second object.</param>
		public Pair(T1 val1, T2 val2)
		{
			this.val1 = val1;
			this.val2 = val2;
		}

		/// <summary>
		/// Instantiates a generic type Pair object.
		/// </summary>
		public Pair()
		{
			// Reference types start null and value types start at zero.
			this.val1 = default(T1);
			this.val2 = default(T2);
		}
	}
}
