using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fax.Reflection
{
	/// <summary>
	/// Provides a collection of <see cref="TypeReference"/> objects.
	/// </summary>
	public class TypeReferenceCollection : Collection<TypeReference>
	{
		/// <summary>
		/// Adds items one at a time, so each one passes through Collection's InsertItem.
		/// </summary>
		public void AddRange(IEnumerable<TypeReference> collection)
		{
			foreach (TypeReference subject in collection)
			{
				Add(subject);
			}
		}
	}
}
