namespace Fax.Storage
{
	using System;

	/// <summary>
	/// Wrapper class for serializing Tuples, when you don't want to include the entire Microsoft.FSharp.Core.dll with your code. 
	/// </summary>
	/// <typeparam name="T1">Item1 type.</typeparam>
	/// <typeparam name="T2">Item2 type.</typeparam>
	[Serializable]
	public class SerializableTuple<T1, T2>
	{
		public SerializableTuple(T1 item1, T2 item2)
		{
			this.Item1 = item1;
			this.Item2 = item2;
		}

		public SerializableTuple()
		{

		}
		public T1 Item1 { get; set; }
		public T2 Item2 { get; set; }
	}
}
