/*
 * Wraps one SqlConnectionConfigGroup under a description label and exposes that group read-only.
 */
using System.Windows.Forms;

namespace RFServiceConfig.SqlConnection.UI {
	public partial class SqlConnectionConfig : UserControl {
		public SqlConnectionConfig() {
			InitializeComponent();
		}

		public SqlConnectionConfigGroup ConnectionConfigGroup {
			get {
				return sqlConnectionConfigGroup1;
			}
		}
	}
}
