using System;
using System.ComponentModel.Design;

namespace WelleTec.Tools.TypeEditors
{
	/// <summary>
	/// Property-grid editor for a collection whose items are of type T.
	/// </summary>
	public class CollectionTypeEditor<T> : CollectionEditor
	{
		public CollectionTypeEditor(Type type)
			: base(type)
		{
		}

		protected override Type CreateCollectionItemType()
		{
			return typeof(T);
		}
	}
}
