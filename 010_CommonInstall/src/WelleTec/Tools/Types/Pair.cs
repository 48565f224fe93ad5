using System;

namespace WelleTec.Tools.Types
{
	/// <summary>
	/// Pair of objects.
	/// </summary>
	[Serializable]
	public class Pair
	{
		/// <summary>
		/// Always two slots. Key and Value in KeyValuePair are stored in these same slots.
		/// </summary>
		private readonly object [] aVals = new object [2];

		/// <summary>
		/// Initializes a new instance of the <see cref="Pair"/> class.
		/// </summary>
		public Pair() {}
		/// <summary>
		/// Initializes a new instance of the <see cref="Pair"/> class.
		/// </summary>
		/// <param name="arr">Two element array of objects from which to create a Pair.</param>
		public Pair(Array arr) : this (arr.GetValue(0),arr.GetValue(1)) {}
		
		/// <summary>
		/// Creates a pair based upon the two objects specified
		/// </summary>
		/// <param name="obj1">First object of the pair.</param>
		/// <param name="obj2">Second object of the pair.</param>
		public Pair(object obj1, object obj2)
		{
			aVals[0] = obj1;
			aVals[1] = obj2;
		}

		/// <summary>
		/// Gets the array of two objects.
		/// </summary>
		/// <value>The object array.</value>
		public object [] Vals {get{return aVals;}}
		/// <summary>
		/// Gets or sets the first object of the pair.
		/// </summary>
		/// <value>The first value.</value>
		public object Val1 {get{return aVals[0];}set{aVals[0] = value;}}
		/// <summary>
		/// Gets or sets the second object of the pair.
		/// </summary>
		/// <value>The second value.</value>
		public object Val2 {
			get{return aVals[1];}set{aVals[1] = value;}}
		/// <summary>
		/// Gets or sets the first object of the pair as a <see cref="System.String"/>.
		/// </summary>
		/// <value>The first string value.</value>
		public string Str1 {get{return aVals[0] as string;}set{aVals[0] = value;}}
		/// <summary>
		/// Gets or sets the second object of the pair as a <see cref="System.String"/>.
		/// </summary>
		/// <value>The second string value.</value>
		public string Str2 {get{return aVals[1] as string;}set{aVals[1] = value;}}
		/// <summary>
		/// Gets or sets the <see cref="System.Object"/> at the specified index.
		/// </summary>
		public object this [int iValIndex] {get{return aVals[iValIndex];}set{aVals[iValIndex] = value;}}

		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			// Null slots print as empty, e.g. (null, 5) gives ",5".
			return string.Format("{0},{1}",aVals[0],aVals[1]);
		}
	}
}
