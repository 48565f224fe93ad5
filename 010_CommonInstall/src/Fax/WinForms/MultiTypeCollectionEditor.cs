/*
 * Extends the designer collection editor so one collection can hold items of several types. The
 * Add choices are the types that DerivedTypesCollection yields for T with the Base and Concrete
 * flags. The editor form's property grid shows its help pane.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Fax.Reflection;

namespace Fax.WinForms
{
	public class MultiTypeCollectionEditor<T> : CollectionEditor
	{
		public MultiTypeCollectionEditor(Type type) :
			base(type)
		{
		}

		protected override bool CanSelectMultipleInstances()
		{
			return true;
		}

		protected override Type[] CreateNewItemTypes()
		{
			return new DerivedTypesCollection(typeof(T), IncludeDerived.Base | IncludeDerived.Concrete).ToArray();
		}

		protected override CollectionForm CreateCollectionForm()
		{
			CollectionForm retValue = base.CreateCollectionForm();
			// Searches the form's control tree depth-first and takes the first PropertyGrid found;
			// the search returns null if the tree has none.
			PropertyGrid grid = FindGrid(retValue);

			grid.HelpVisible = true;

			return retValue;
		}

		private static PropertyGrid FindGrid(Control control)
		{
			if (control is PropertyGrid)
				return (PropertyGrid)control;
			
			foreach (Control child in control.Controls)
			{
				PropertyGrid grid = FindGrid(child);

				if (grid != null)
					return grid;
			}

			return null;
		}
	}
}
