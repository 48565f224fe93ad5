/*
 * Base wizard page that splits SQL Server settings into a connection string without a database and
 * a separate database name, both held in one SqlConnectionStringBuilder. ConnectionString rejects
 * strings with an Initial Catalog, loads the builder and calls UpdateBuilderFromUI. InitialCatalog
 * writes to the builder and calls UpdateUIFromBuilder. Both hooks are empty here for derived pages
 * to override, and ValidateDatabaseName is a static check on a proposed name.
 */
#region
using System;
using System.Data.SqlClient;
using System.ComponentModel;
using WelleTec.Tools.UI.Wizard;

#endregion

namespace CommonInstall.Pages
{
    public class SqlDatabasePage : WizardPage
    {
        #region CTor

        public SqlDatabasePage()
        {
            // Required designer support 
            InitializeComponent();
        }

        #endregion

        #region Public

        /// <summary>
        /// Gets or sets database system specific connection string.
        /// </summary>
        [Category("Behavior")]
        [Description("The SQL connection string.")]
        [DefaultValue("")]
        public string ConnectionString
        {
            get { return connectionString; }
            set
            {
                // The value is parsed first, so a string carrying an Initial Catalog is rejected
                // before any field changes.
                var builder = new SqlConnectionStringBuilder(value);
                if (!String.IsNullOrEmpty(builder.InitialCatalog))
                    throw new ArgumentException("ConnectionString cannot specify an Initial Catalog.");
                // The getter returns this raw text, which never holds the database name kept in
                // the builder.
                connectionString = value;
                // Assigning ConnectionString replaces every key in the builder, which drops a
                // catalog set earlier through InitialCatalog, so set ConnectionString before
                // InitialCatalog.
                this.builder.ConnectionString = value;
                UpdateBuilderFromUI();
            }
        }

        [Category("Behavior")]
        [Description("The database name.")]
        [DefaultValue("")]
        public string InitialCatalog
        {
            get { return builder.InitialCatalog; }
            set
            {
                builder.InitialCatalog = value;
                UpdateUIFromBuilder();
            }
        }

        #endregion

        #region Protected

        protected SqlConnectionStringBuilder Builder { get { return builder; } }

        protected virtual void UpdateBuilderFromUI() {}

        protected virtual void UpdateUIFromBuilder() { }

        protected static void ValidateDatabaseName(string database)
        {
            char[] invalidInitialCharacters = { '_', '#' };
            char[] invalidCharacters = { '_', '@', '#', '$' };

            // The first character must be a letter, '_' or '#'. IndexOfAny searches the whole
            // name, but the check passes only when the first match is at 0, so "_db" passes and
            // "9db" throws. Position 0 is read before any length check, so the name must be
            // non-null and non-empty.
            var indexOfInvalidInitialChar = database.IndexOfAny(invalidInitialCharacters);
            if (!Char.IsLetter(database, 0) && indexOfInvalidInitialChar != 0)
                throw new Exception(String.Format(
                    "Database name must start with a letter, or one of the following special characters: {0}.", 
                    String.Join(", ", invalidInitialCharacters)));

            // This runs after the first-character check, so a too-long name that also starts badly
            // reports the first-character error. A name of 128 characters passes and one of 129
            // throws.
            if (database.Length > 128)
                throw new Exception("Database name cannot be more than 128 characters.");

            // The loop starts at 1 because position 0 was checked above, and IndexOfAny with a
            // count of 1 tests only the character at index. For "ab-c", the '-' at index 2 is not
            // a letter, a digit, '_', '@', '#' or '$', so the error reports position 2.
            for (var index = 1; index < database.Length; index++)
            {
                if (!Char.IsLetterOrDigit(database, index) && 
                    database.IndexOfAny(invalidCharacters, index, 1) == -1)
                    throw new Exception(String.Format(
                        "Invalid character at position {0} in database name. " +
                        "Valid characters must be a letter, a number, or one of the following " +
                        "special characters: {1}.", index, String.Join(", ", invalidCharacters)));
            }
        }
        #endregion

        #region Private

        private readonly SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
        private string connectionString;

        #endregion

        #region Components

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SqlDatabasePage
            // 
            this.Name = "SqlDatabasePage";
            this.Title = "";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
