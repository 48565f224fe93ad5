/*
 * Collection editor whose item types for adding come from a DerivedTypesCollection of T built with
 * the Base and Concrete flags. It lets several items be selected at once and switches on the help
 * pane of the property grid inside its dialog.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Fax.Reflection;

namespace Fax.WinForms
{
    public class MultiTypeCollectionEditor<T> : CollectionEditor
    {
        public MultiTypeCollectionEditor(Type type) : base(type)
        {
        }

        protected override bool CanSelectMultipleInstances()
        {
            return true;
        }

        protected override Type[] CreateNewItemTypes()
        {
            return new DerivedTypesCollection(typeof (T), 
                IncludeDerived.Base | IncludeDerived.Concrete).ToArray();
        }

        protected override CollectionForm CreateCollectionForm()
        {
            CollectionForm form = base.CreateCollectionForm();
            PropertyGrid grid = FindGrid(form);
            grid.HelpVisible = true;
            return form;
        }

        /// <summary>
        /// Depth-first search of the control tree that returns the first PropertyGrid found in
        /// child order, or null if there is none.
        /// </summary>
        private static PropertyGrid FindGrid(Control control)
        {
            if (control is PropertyGrid)
            {
                return (PropertyGrid) control;
            }

            foreach (Control child in control.Controls)
            {
                var grid = FindGrid(child);
                if (grid != null)
                {
                    return grid;
                }
            }

            return null;
        }
    }
}
