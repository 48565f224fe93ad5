namespace WelleTec.Tools.Localization
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.Xml;
    using System.Xml.XPath;

    /// <summary>
    /// Base for text lookup. The derived Find methods return the reference value when nothing is
    /// stored, and pass every result through DebugModify.
    /// </summary>
    public abstract class LocalizationProvider
    {
        private string defaultCultureName;
        private bool showDebugResources;

        /// <summary>
        /// Derived classes should override this method to find the correct 
        /// string value to return to the caller.
        /// </summary>
        /// <param name="key">The unique string identifying a given string resource</param>
        /// <param name="referenceValue">The reference value that should be returned from this call.</param>
        /// <param name="culture">The character set of the desired language.</param>
        /// <param name="moduleKey">A key that uniquely identifies a given module, i.e. the CSA - Dashboard.</param>
        /// <returns>A reference value, if available, indexed by key and culture</returns>
        public abstract string Find(string key, string referenceValue,
                                    CultureInfo culture, string moduleKey);

        protected LocalizationProvider()
        {
            defaultCultureName = "en";
        }


        public string DefaultCultureName
        {
            get { return defaultCultureName; }
            set { defaultCultureName = value; }
        }

        public bool ShowDebugResources
        {
            set
            {
                showDebugResources = value;
            }
            get
            {
                return showDebugResources;
            }
        }

        /// <summary>
        /// With debug display on, found text is wrapped in parentheses and fallback text in
        /// asterisks, so untranslated strings stand out. "Save" becomes "(Save)" or "* Save *".
        /// Otherwise the text is returned unchanged.
        /// </summary>
        public string DebugModify(string resource, bool found)
        {
            if (ShowDebugResources)
            {
                if (found)
                {
                    return '(' + resource + ')';
                }
                else
                {
                    return "* " + resource + " *";
                }
            }
            else
            {
                return resource;
            }
        }
    }

    public class DummyLocalizationProvider : LocalizationProvider
    {
        public DummyLocalizationProvider()
        {

        }


        public override string Find(string key, string referenceValue, CultureInfo culture, string moduleKey)
        {
            // Always reports the text as found, so under debug display every string shows in
            // parentheses.
            return base.DebugModify(referenceValue, true); ;
        }
    }

    public class SqlLocalizationProvider : LocalizationProvider
    {
        private const string ValidateProviderQuery = "SELECT * FROM sysobjects Where Name= 'Globalization' AND xType= 'U'";
        /// <summary>
        /// This is a DataTable.Select filter, not SQL. Values sit inside single quotes, so the key
        /// must pass through EscapeFilterValue.
        /// </summary>
        private const string DataTableSelectClause = "LocKey = '{0}' AND IsoLanguageName = '{1}'";
        /// <summary>
        /// Rows are cached per module key. Each module is read from the database once, until an
        /// auto-add drops its entry.
        /// </summary>
        private Dictionary<string, DataTable> m_DataTableDictionary;
        private bool m_autoAdd;
        private string m_connectionString;

        public bool AutoAdd
        {
            get
            {
                return m_autoAdd;
            }
        }

        public string ConnectionString
        {
            get
            {
                return m_connectionString;
            }
        }
        private SqlLocalizationProvider()
        {

        }

        /// <summary>
        /// Fails with InvalidOperationException unless the database has a user table named
        /// Globalization. The connection is closed whether or not this succeeds.
        /// </summary>
        public SqlLocalizationProvider(string sqlConnectionString, 
                                       string defaultCulture, bool autoAdd)
        {
            SqlConnection sqlConnection = new SqlConnection(sqlConnectionString);
            SqlDataReader dataReader = null;
            try
            {
                sqlConnection.Open();

                // Check to see if the globalization table is available.
                SqlCommand cmd = new SqlCommand(ValidateProviderQuery, sqlConnection);
                dataReader = cmd.ExecuteReader();
                if (!dataReader.Read())
                {
                    // No rows - note that it does not matter WHAT is in the table, we are checking only 
                    // for the existence of the table.  This can throw an exception...
                    throw new System.InvalidOperationException("The database does not have a Globalization table");
                }

                // Throws for an unrecognized culture name before any field is set.
                CultureInfo ci = new CultureInfo(defaultCulture);

                m_connectionString = sqlConnectionString;

                m_autoAdd = autoAdd;

                // Stored in lower case, and the fallback lookup and auto-add both use this value.
                if (!string.IsNullOrEmpty(defaultCulture))
                {
                    DefaultCultureName = defaultCulture.ToLower();
                }

                m_DataTableDictionary = new Dictionary<string, DataTable>();
            }
            finally
            {
                if (dataReader != null)
                {
                    dataReader.Close();
                }
                if (sqlConnection != null)
                {
                    sqlConnection.Close();
                }
            }
        }

        private static string EscapeFilterValue(string value)
        {
            // Doubles single quotes, so a key like it's becomes 'it''s' inside the filter literal.
            return value == null ? null : value.Replace("'", "''");
        }

        public override string Find(string key, string referenceValue, CultureInfo culture, string moduleKey)
        {
            string finalValue = referenceValue;
            bool foundResource = false;

            DataTable globalizationEntries = null;

            if (m_DataTableDictionary.ContainsKey(moduleKey))
            {
                globalizationEntries = m_DataTableDictionary[moduleKey];
            }
            else
            {

                // We use try finally instead of using or other methods otherwise 
                // we will be catching and discarding all exceptions since we rethrow the exceptions
                // the flow of exceptions would be more confusing.
                SqlConnection sqlConnection = new SqlConnection(m_connectionString);
                sqlConnection.Open();
                try
                {
                    SqlCommand cmd =
                        new SqlCommand("SELECT LocKey, IsoLanguageName, Data FROM Globalization WHERE namespace = @ModuleKey ORDER BY LocKey, IsoLanguageName", sqlConnection);
                    cmd.Parameters.AddWithValue("@ModuleKey", moduleKey);
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);

                    globalizationEntries = new DataTable("Globalization");

                    adapter.Fill(globalizationEntries);
                    adapter.FillSchema(globalizationEntries, SchemaType.Mapped);
                }
                catch (Exception ex)
                {
                    string errorMessage = string.Format("Failed to retrieve globalization data from database: connection string = \"{0}\" : module key = {1}",
                                                        m_connectionString, moduleKey);
                    throw (ex);
                }
                finally
                {
                    sqlConnection.Close();
                }

                // Added only after a successful fill. A failed load throws and leaves no cache
                // entry, so the next call retries.
                m_DataTableDictionary.Add(moduleKey, globalizationEntries);
            }
            // Fallback order is the exact culture (fr-CA), then its parent (fr), then
            // DefaultCultureName. The parent of a neutral culture is the invariant culture, whose
            // name is empty, so that step is skipped.
            string query = string.Format(DataTableSelectClause, EscapeFilterValue(key), culture.Name);

            DataRow[] rows = globalizationEntries.Select(query);

            if (rows.Length == 0 && !string.IsNullOrEmpty(culture.Parent.Name))
            {
                query = string.Format(DataTableSelectClause, EscapeFilterValue(key), culture.Parent.Name);
                rows = globalizationEntries.Select(query);
            }


            if (rows.Length == 0)
            {
                query = string.Format(DataTableSelectClause, EscapeFilterValue(key), DefaultCultureName);
                rows = globalizationEntries.Select(query);
            }

            if (rows.Length != 0)
            {
                foundResource = true;
                // The first matching row wins.
                finalValue = rows[0]["Data"].ToString();
            }
             else if (string.Compare(culture.Name, DefaultCultureName, true) == 0 ||
                 string.Compare(culture.Parent.Name, DefaultCultureName, true) == 0)
            {
                // We could not find the string at all, so if we are the default culture we need to add this value to our database.
                // We only do this if auto add is true in the configuration file.
                if (AutoAdd && referenceValue != null)
                {
                    // We set our reference value into the database - the good news is that the next time around we donn't need to set it manually.
                    SqlConnection sqlConnection = new SqlConnection(m_connectionString);
                    sqlConnection.Open();
                    try
                    {
                        // Reached only when nothing matched, the requested culture or its parent
                        // is the default, AutoAdd is on and a reference value exists. The row is
                        // stored under the default culture. The module's cache entry is dropped
                        // afterwards so the next Find reloads it, new row included.
                        SqlCommand cmd =
                            new SqlCommand("INSERT INTO Globalization (Namespace, LocKey, IsoLanguageName, Data) Values(@ModuleKey, @LocKey, @CultureName, @Data)", sqlConnection);
                        cmd.Parameters.AddWithValue("@ModuleKey", moduleKey);
                        cmd.Parameters.AddWithValue("@LocKey", key);
                        cmd.Parameters.AddWithValue("@CultureName", DefaultCultureName);
                        cmd.Parameters.AddWithValue("@Data", referenceValue);
                        cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        sqlConnection.Close();
                    }

                    // Since we added an item to the database we need to remove it from the DataTable so we repull next time.
                    m_DataTableDictionary.Remove(moduleKey);
                }
            }
            // foundResource stays false whenever the reference value is returned.
            finalValue = DebugModify(finalValue, foundResource);

            return finalValue;
        }
    }

    public class XmlLocalizationProvider : LocalizationProvider
    {
        private XPathDocument m_pathDocument;
        private string m_fileName;
        private const string CultureQuery = "/Globalization/Module/Key[@Name={0}]/Culture[@Name='{1}']";

        private XmlLocalizationProvider() { }

        private static string XPathLiteral(string value)
        {
            // XPath 1.0 literals cannot escape quotes, so mixed quotes are joined with concat().
            if (value == null || value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        public XmlLocalizationProvider(string fileName)
        {
            // Loads at construction, so a missing or malformed file throws here.
            m_pathDocument = LoadDocument(fileName);
            DefaultCultureName = "en";
            m_fileName = fileName;
        }

        private static XPathDocument LoadDocument(string fileName)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Internal DTD declarations are parsed, and with no resolver nothing outside the file
            // is loaded.
            settings.DtdProcessing = DtdProcessing.Parse;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                return new XPathDocument(reader);
            }
        }

        public override string Find(string key, string referenceValue, CultureInfo culture, string moduleKey)
        {
            // In the event that we need to create the object multiple times
            if (m_pathDocument == null)
            {
                // Reloads from the stored file name if no document is loaded.
                m_pathDocument = LoadDocument(m_fileName);
            }
            
            bool foundResource = false;
            string finalValue = referenceValue;
            // XPath matching is case-sensitive and the culture names are lower-cased, so culture
            // attributes in the file must be lower case. Every Module element is searched,
            // moduleKey does not narrow the search, and the first match in document order wins.
            // Fallback runs from culture to parent to DefaultCultureName.
            string query = string.Format(CultureQuery, XPathLiteral(key), culture.Name.ToLower());
            XPathNavigator nextValue = m_pathDocument.CreateNavigator().SelectSingleNode(query);

            if (nextValue == null && !string.IsNullOrEmpty(culture.Parent.Name))
            {
                query = string.Format(CultureQuery, XPathLiteral(key), culture.Parent.Name.ToLower());
                nextValue = m_pathDocument.CreateNavigator().SelectSingleNode(query);
            }

            if (nextValue == null)
            {
                query = string.Format(CultureQuery, XPathLiteral(key), DefaultCultureName);
                nextValue = m_pathDocument.CreateNavigator().SelectSingleNode(query);
            }

            if (nextValue != null)
            {
                foundResource = true;
                finalValue = nextValue.Value;
            }
            finalValue = DebugModify(finalValue, foundResource);
            return finalValue;
        }
    }
}
