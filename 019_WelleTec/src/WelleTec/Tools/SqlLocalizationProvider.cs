using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;

namespace WelleTec.Tools
{
    /// <summary>
    /// Provides Localization services for data stored in a SQL Database
    /// </summary>
    public class SqlLocalizationProvider : LocalizationProvider
    {
        /// <summary>
        /// Any returned row counts as proof that a user table named Globalization exists; the
        /// columns are not checked.
        /// </summary>
        private const string ValidateProviderQuery = "SELECT * FROM sysobjects Where Name= 'Globalization' AND xType= 'U'";
        /// <summary>
        /// Filter template for DataTable.Select. Both values sit inside single-quoted literals, so
        /// the key must have its quotes doubled by EscapeFilterValue first. The culture name is
        /// inserted as is.
        /// </summary>
        private const string DataTableSelectClause = @"LocKey = '{0}' AND IsoLanguageName = '{1}'";

        //dictionary of datatables, one for each namespace
        private Dictionary<string, DataTable> m_DataTableDictionary;

        //determines if new keys, with no translation, should automatically be added to the database
        private bool m_autoAdd;

        //local copy of connection string to database
        private string m_connectionString;

        /// <summary>
        /// Get if new keys should automatically be added to the database
        /// </summary>
        public bool AutoAdd { get { return m_autoAdd; } }

        /// <summary>
        /// Returns the connection string to the SQL Database
        /// </summary>
        public string ConnectionString { get { return m_connectionString; } }

        /// <summary>
        /// Private, so every instance goes through the constructor that checks the table exists.
        /// </summary>
        private SqlLocalizationProvider()
        {
        }

        /// <summary>
        /// Creates a provider for the Globalization table of the supplied database.
        /// Throws if the database does not have a Globalization table.
        /// </summary>
        /// <param name="sqlConnectionString">Sql Connection String to Globalization database</param>
        /// <param name="defaultCulture">The default culture iso name ("en-US")</param>
        /// <param name="autoAdd">If true, automatically adds unfound keys to the database</param>
        public SqlLocalizationProvider(string sqlConnectionString, string defaultCulture, bool autoAdd)
        {
            // This connection only checks for the table. Find opens its own connections from the
            // stored connection string.
            SqlConnection connection = new SqlConnection(sqlConnectionString);
            SqlDataReader reader = null;
            try
            {
                //Validate connection
                connection.Open();
                SqlCommand command = new SqlCommand(ValidateProviderQuery, connection);
                reader = command.ExecuteReader();
                // No row means the table is missing. The finally block still closes the reader and
                // the connection.
                if (!reader.Read())
                {
                    throw new InvalidOperationException("The database does not have a Globalization table");
                }

                //will throw if not valid cultur
                CultureInfo cultureInfo = new CultureInfo(defaultCulture);

                // These are set only after the table check and the culture parse have both
                // succeeded.
                m_connectionString = sqlConnectionString;
                m_autoAdd = autoAdd;

                if (!String.IsNullOrEmpty(defaultCulture))
                {
                    // Stored in lower case. Find compares culture names to it case-insensitively,
                    // and DataTable.Select ignores case by default, so "en-US" and "en-us" match
                    // the same rows.
                    DefaultCultureName = defaultCulture.ToLower();
                }

                // The cache starts empty. Each module's rows are loaded on the first Find for that
                // module.
                m_DataTableDictionary = new Dictionary<string, DataTable>();

            }
            finally
            {
                // The reader is still null when Open or ExecuteReader threw.
                if (reader != null)
                {
                    reader.Close();
                }

                connection.Close();
            }

        }

#region public methods


        /// <summary>
        /// Finds the best localized value for the key based on the culture.
        /// New keys will be added if a reference value is provided (if it was hard coded in the source of the program, it
        /// should have a reference value)
        /// New keys will have the default culture version copied into data base.  The application data table will be flushed
        /// and re-read when the new data has been inserted.
        /// </summary>
        /// <param name="key">The key to look up</param>
        /// <param name="referenceValue">The original string to used if the culture is the default culture.   A reference value allows for auto adding of missing keys.</param>
        /// <param name="culture">The culture to use for localization</param>
        /// <param name="moduleKey">Used to further isolate keys into different grouping</param>
        /// <returns></returns>
        public override string Find(string key, string referenceValue, CultureInfo culture, string moduleKey)
        {
            // Returned when no row matches at any fallback level. It can be null.
            string returnValue = referenceValue;
            bool found = false;

            DataTable dt = null;

            //pull the DataTable for this specific moduleKey, and cache it.
            if (m_DataTableDictionary.ContainsKey(moduleKey))
            {
                // A cached table is reused until an auto-add removes it from the cache.
                dt = m_DataTableDictionary[moduleKey];
            }
            else
            {
                SqlConnection connection = new SqlConnection(m_connectionString);
                connection.Open();
                try
                {
                    // Every culture for the module is loaded in one query, so all fallback steps
                    // below are in-memory Select calls.
                    SqlCommand command = new SqlCommand("SELECT LocKey, IsoLanguageName, Data FROM Globalization WHERE namespace = @ModuleKey ORDER BY LocKey, IsoLanguageName", connection);
                    command.Parameters.AddWithValue("@ModuleKey", moduleKey);
                    SqlDataAdapter da = new SqlDataAdapter(command);
                    dt = new DataTable("Globalization");
                    da.Fill(dt);
                    // FillSchema runs after Fill to apply the table's schema, such as its key, to
                    // the rows already loaded.
                    da.FillSchema(dt, SchemaType.Mapped);
                }
                catch (Exception ex)
                {
                    string.Format("Failed to retrieve globalization data from database: connection string = \"{0}\" : module key = {1}", m_connectionString, moduleKey);
                    throw ex;
                }
                finally
                {
                    // Runs on success and on failure. On failure nothing is cached, so the next
                    // call for this module tries the query again.
                    connection.Close();
                }

                // Only reached after a successful fill, so the cache never holds a partly loaded
                // table.
                m_DataTableDictionary.Add(moduleKey, dt);
            }

            //Support the following lookup precidence
            //Foreign Language
            //   Foreign Dialect
            //      Default Language
            //          Default Dialect

            //inline search for LocKey AND IsoName
            //first check for exact foreign language
            string filterKey = EscapeFilterValue(key);
            // Lookup order is the exact name ("fr-CA"), then the parent ("fr"), then
            // DefaultCultureName.
            String sqlString = string.Format(DataTableSelectClause, filterKey, culture.Name);

            DataRow[] drs = dt.Select(sqlString);
            // The parent of a neutral culture is the invariant culture, whose name is empty. The
            // parent step is skipped in that case.
            if (drs.Length == 0 && !string.IsNullOrEmpty(culture.Parent.Name))
            {
                //Find any alternate dialect if exists
                sqlString = string.Format(DataTableSelectClause, filterKey, culture.Parent.Name);
                drs = dt.Select(sqlString);
            }

            if (drs.Length == 0)
            {
                //Find the default langauge/region if it exists
                sqlString = string.Format(DataTableSelectClause, filterKey, DefaultCultureName);
                // The last fallback uses the default culture name, which was stored in lower case.
                drs = dt.Select(sqlString);
            }

            // If several rows match, the first one is used.
            if (drs.Length != 0)
            {
                found = true;
                returnValue = drs[0]["Data"].ToString();
            }
            else
            {
                //if its missing and its the default language, add it to database
                //if hard coded string use it for reference value
                if (string.Compare(culture.Name, DefaultCultureName, true) == 0 ||
                    string.Compare(culture.Parent.Name, DefaultCultureName, true) == 0)
                {
                    // A missing key is inserted only when the request is in the default culture or
                    // a child of it, and only when there is a reference value to store.
                    if (this.AutoAdd && referenceValue != null)
                    {
                        SqlConnection connection = new SqlConnection(m_connectionString);
                        connection.Open();

                        try
                        {
                            SqlCommand command = new SqlCommand("INSERT INTO Globalization (Namespace, LocKey, IsoLanguageName, Data) Values(@ModuleKey, @LocKey, @CultureName, @Data)", connection);
                            //need to insert in default... ok since defaults are enforced on fetch
                            command.Parameters.AddWithValue("@ModuleKey", moduleKey);
                            command.Parameters.AddWithValue("@LocKey", key);
                            // The row is stored under DefaultCultureName, not under culture.Name.
                            // For example, with a default of "en", a request for "en-US" stores an
                            // "en" row, which the fallback finds for either name.
                            command.Parameters.AddWithValue("@CultureName", DefaultCultureName);
                            command.Parameters.AddWithValue("@Data", referenceValue);
                            command.ExecuteNonQuery();
                        }
                        finally
                        {
                            connection.Close();
                        }

                        //force reload next time
                        m_DataTableDictionary.Remove(moduleKey);
                    }
                }
            }
            //unify string
            returnValue = DebugModify(returnValue, found);

            // This is the reference value, or the stored text, after DebugModify.
            return returnValue;
        }

#endregion

        //quotes a value for use inside a DataTable filter literal
        private static string EscapeFilterValue(string value)
        {
            // Doubling single quotes keeps a key like O'Brien inside the filter literal as
            // O''Brien. A null key stays null.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
