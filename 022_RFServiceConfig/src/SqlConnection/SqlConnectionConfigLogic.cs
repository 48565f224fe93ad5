/*
 * Adds the connection-string editing shared by all SQL items. Builder holds the current string,
 * OnModify shows a picker dialog seeded with it, and SetConnectionString rebuilds Builder and
 * refreshes DisplayData and CheckData. The type already in Builder decides whether SQL client or
 * ODBC format is kept, so subclasses must assign Builder before their first SetConnectionString
 * call.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using WelleTec;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI;

namespace RFServiceConfig.SqlConnection
{
    public abstract class SqlConnectionConfigLogic : ConfigLogic
    {
        private readonly Localizer loc = new Localizer();
        private System.Data.Common.DbConnectionStringBuilder builder;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ConnectionString
        {
            get
            {
                return builder.ConnectionString;
            }
        }

        protected System.Data.Common.DbConnectionStringBuilder Builder
        {
            get { return builder; }
            set { builder = value; }
        }

        protected override bool OnModify(IWin32Window parent)
        {
            var picker = new SqlConnectionPickerDialog();
            // The picker works in SQL client format, so an ODBC string is converted before it is
            // shown.
            picker.SqlConnectionPicker.ConnectionString =
                CommonConnectionStringBuilder.FromDbConnectionString(builder.ConnectionString).ToSqlConnectionString();

            picker.Text = loc.Get("Modify.PickerTitle", Title);

            // Any result other than OK leaves Builder untouched and reports no change.
            if (picker.ShowDialog(parent) != DialogResult.OK)
            {
                return false;
            }

            SetConnectionString(picker.SqlConnectionPicker.ConnectionString);
            return true;
        }

        public void SetConnectionString(string connectionString)
        {
            CommonConnectionStringBuilder commonStringBuilder = CommonConnectionStringBuilder.FromDbConnectionString(connectionString);
            // ODBC stays ODBC and SQL stays SQL, because the output format is chosen from the
            // existing builder rather than from the incoming string.
            if (builder is System.Data.SqlClient.SqlConnectionStringBuilder)
            {
                builder = commonStringBuilder.ToSqlConnectionStringBuilder();
                // DisplayData and CheckData are produced after HidePassword, so both carry the
                // masked form.
                commonStringBuilder.HidePassword();
                CheckData = DisplayData = commonStringBuilder.ToSqlConnectionString();
            }
            else if (builder is System.Data.Odbc.OdbcConnectionStringBuilder)
            {
                builder = commonStringBuilder.ToOdbcConnectionStringBuilder();
                commonStringBuilder.HidePassword();
                CheckData = DisplayData = commonStringBuilder.ToOdbcConnectionString();
            }
            else
            {
                throw new NotSupportedException("Builders of type " + builder.GetType() + " are not supported");
            }
        }
    }
}
