/*
 * Lays out server, database, authentication and login fields by hand at fixed 26-pixel row steps
 * and keeps a SqlConnectionStringBuilder behind them. Reading ConnectionString writes the current
 * fields into that builder and returns its text; setting it replaces the builder and fills the
 * fields from it. The Test button builds a connection from the getter and opens it.
 * SqlConnectionPickerDialog hosts the picker in an OK/Cancel dialog sized around it and exposes it
 * so callers can read and set the string.
 */
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using WelleTec.Tools.UI;

namespace RFServiceConfig.SqlConnection
{
    /// <summary>
    /// Edits a SqlClient connection string: server, database, Windows or SQL Server login, and a
    /// Test button that opens the connection.
    /// </summary>
    public class SqlConnectionPicker : UserControl
    {
        private readonly TextBox server = new TextBox();
        private readonly TextBox database = new TextBox();
        private readonly CheckBox integrated = new CheckBox();
        private readonly TextBox user = new TextBox();
        private readonly TextBox password = new TextBox();
        private readonly Button test = new Button();
        /// <summary>
        /// Replaced on every set; the getter changes it in place, so each read also updates what is
        /// held.
        /// </summary>
        private SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();

        public SqlConnectionPicker()
        {
            int y = 0;
            // Five rows in all; the checkbox gets an empty label so it lines up with the text
            // boxes in the second column.
            foreach (var row in new[] { Tuple.Create("Ser&ver:", (Control)server), Tuple.Create("&Database:", (Control)database), Tuple.Create("", (Control)integrated),
                                        Tuple.Create("&User name:", (Control)user), Tuple.Create("&Password:", (Control)password) })
            {
                Controls.Add(new Label { Text = row.Item1, Location = new Point(0, y + 3), Size = new Size(90, 16) });
                row.Item2.Location = new Point(95, y);
                row.Item2.Width = 250;
                Controls.Add(row.Item2);
                // After five rows y is 130, so the Test button sits at y 130 and the control ends
                // up 156 pixels high.
                y += 26;
            }
            integrated.Text = "Use &Windows authentication";
            // Login fields are useless with Windows authentication, so they are disabled while it
            // is checked.
            integrated.CheckedChanged += delegate { user.Enabled = password.Enabled = !integrated.Checked; };
            password.UseSystemPasswordChar = true;
            test.Text = "&Test Connection";
            test.Size = new Size(110, 23);
            test.Location = new Point(235, y);
            test.Click += test_Click;
            Controls.Add(test);
            // 350 wide covers the 95-pixel label column plus the 250-pixel fields; the height adds
            // one more row for the Test button.
            Size = new Size(350, y + 26);
        }

        /// <summary>
        /// The connection string in SqlClient syntax; other keywords of a string set here are kept.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                builder.DataSource = server.Text;
                builder.InitialCatalog = database.Text;
                builder.IntegratedSecurity = integrated.Checked;
                // With Windows authentication the login keywords are removed entirely, so a string
                // set earlier with a user and password loses them.
                if (integrated.Checked)
                {
                    builder.Remove("User ID");
                    builder.Remove("Password");
                }
                else
                {
                    builder.UserID = user.Text;
                    builder.Password = password.Text;
                }
                return builder.ConnectionString;
            }
            set
            {
                builder = new SqlConnectionStringBuilder(value);
                server.Text = builder.DataSource;
                database.Text = builder.InitialCatalog;
                integrated.Checked = builder.IntegratedSecurity;
                user.Text = builder.UserID;
                password.Text = builder.Password;
                // Repeated here because setting Checked to the value it already has raises no
                // CheckedChanged, so the handler would not run.
                user.Enabled = password.Enabled = !integrated.Checked;
            }
        }

        /// <summary>
        /// The connection is disposed right after Open, so only whether it can open is checked; any
        /// exception becomes the failure message instead of leaving the handler.
        /// </summary>
        private void test_Click(object sender, EventArgs e)
        {
            try
            {
                using (var connection = new System.Data.SqlClient.SqlConnection(ConnectionString))
                using (new TempCursor())
                {
                    connection.Open();
                }
                MessageBox.Show(this, "The connection succeeded.", "Test Connection", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The connection failed:\n\n" + ex.Message, "Test Connection", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// The picker in an OK/Cancel dialog.
    /// </summary>
    public class SqlConnectionPickerDialog : DialogOkCancel
    {
        public SqlConnectionPickerDialog()
        {
            SqlConnectionPicker = new SqlConnectionPicker { Location = new Point(13, 13) };
            Controls.Add(SqlConnectionPicker);
            // The picker gets a 13-pixel margin on each side, and the button panel's height is
            // added below it.
            ClientSize = new Size(SqlConnectionPicker.Width + 26, SqlConnectionPicker.Height + 26 + acceptancePanel.Height);
            // Both buttons are placed at fixed distances from the right edge, so they move with
            // the width of the picker.
            buttonOk.Location = new Point(ClientSize.Width - 168, 9);
            buttonCancel.Location = new Point(ClientSize.Width - 87, 9);
        }

        public SqlConnectionPicker SqlConnectionPicker { get; private set; }
    }
}
