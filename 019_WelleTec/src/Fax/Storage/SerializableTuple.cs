/*
 * Mutable two-value pair with a parameterless constructor and settable properties, marked
 * Serializable.
 */
using System;

namespace Fax.Storage
{
	[Serializable]
	public class SerializableTuple<T1, T2>
	{
		public SerializableTuple(T1 item1, T2 item2)
		{
			Item1 = item1;
			Item2 = item2;
		}

		public SerializableTuple()
		{

		}

		public T1 Item1
		{
			get;
			set;
		}

		public T2 Item2
		{
			get;
			set;
		}
	}

}
