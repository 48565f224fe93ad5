/*
 * Dialog that shows one object in a designer-built PropertyViewer; ItemToEdit reads and writes
 * that viewer's ItemOfInterest.
 */
namespace Fax.WinForms
{
    public partial class PropertyEditorDialog
        : Dialog
    {
        public PropertyEditorDialog()
        {
            this.InitializeComponent();
        }

        public object ItemToEdit
        {
            get { return this.editor.ItemOfInterest; }
            set { this.editor.ItemOfInterest = value; }
        }
    }
}
