/*
 * Stacks five SQL connection ConfigItemControls, each bound to its own logic type, in a one-column
 * table.
 */
using System.ComponentModel;
using System.Windows.Forms;
using RFServiceConfig.UI;

namespace RFServiceConfig.SqlConnection.UI {
	public partial class SqlConnectionConfigGroup : ConfigGroup {
		public SqlConnectionConfigGroup() {
			InitializeComponent();
		}

		/// <summary>
		/// Hidden keeps the designer from writing this property into generated code.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected override Panel Items {
			get {
				return layout;
			}
		}
	}
}
