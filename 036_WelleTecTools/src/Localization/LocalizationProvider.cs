using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Globalization;

namespace WelleTec.Tools.Localization
{    
    public abstract class LocalizationProvider
    {
        private string defaultCultureName;
        private bool showDebugResources;              

        public abstract string Find(string key, string referenceValue, CultureInfo culture, string moduleKey);

        protected LocalizationProvider()
        {
            defaultCultureName = "en";
        }

        public string DefaultCultureName
        {
            get
            {
                return defaultCultureName;
            }
            set
            {
                defaultCultureName = value;
            }
        }

        public bool ShowDebugResources
        {
            get
            {
                return showDebugResources;
            }
            set
            {
                showDebugResources = value;
            }
        }

        /// <summary>
        /// Debug mode marks every result so missing text stands out. For "Save", a found value
        /// shows as "(Save)" and a fallback shows as "* Save *". With debug mode off, the text is
        /// returned unchanged.
        /// </summary>
        public string DebugModify(string resource, bool found)
        {
            if (showDebugResources)
            {
                if (found)
                {
                    return "(" + resource + ")";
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
            // This provider always reports the text as found, so in debug mode values are wrapped
            // in parentheses and never starred.
            return DebugModify(referenceValue, true);
        }
    }

    public class SqlLocalizationProvider : LocalizationProvider
    {
        //Query used to determine if the Globalization table exists for validation
        private const string ValidateProviderQuery = "SELECT * FROM sysobjects Where Name= 'Globalization' AND xType= 'U'";

        //Select condition used internally
        private const string DataTableSelectClause = "LocKey = '{0}' AND IsoLanguageName = '{1}'";

        //DataTable to store globalized resources
        private Dictionary<string, System.Data.DataTable> m_DataTableDictionary;

        private bool m_autoAdd;
        private string m_connectionString;

        public bool AutoAdd
        {
            get { return m_autoAdd; }
        }

        public string ConnectionString
        {
            get { return m_connectionString; }
        }

        /// <summary>
        /// Default empty constructor for Unit Testing
        /// </summary>
        private SqlLocalizationProvider()
        {
            
        }

        /// <summary>
        /// Constructor taking in connection string and calling base constructor
        /// </summary>
        /// <param name="sqlConnectionString"> Database connection string</param>
        public SqlLocalizationProvider(string sqlConnectionString, string defaultCulture, bool autoAdd)
        {           
            //Verify table and connection are valid
            using (SqlConnection sqlConnection = new SqlConnection(sqlConnectionString))
            {
                //Dispose of Reader
                SqlDataReader sqlDataReader = null; 

                try
                {
                    sqlConnection.Open();
                    SqlCommand sqlCommand = new SqlCommand(ValidateProviderQuery, sqlConnection);

                    //Verify data does exist
                    sqlDataReader = sqlCommand.ExecuteReader();
                    // sysobjects has a row only when a user table (xType 'U') named Globalization
                    // exists. No row means the provider cannot work, so construction fails here.
                    if (sqlDataReader.Read() == false)
                    {
                        throw new InvalidOperationException("The database does not have a Globalization table");                        
                    }

                    //Verify culture
                    CultureInfo defaultLocalization = new CultureInfo(defaultCulture);

                    //Verification is complete
                    m_connectionString = sqlConnectionString;
                    m_autoAdd = autoAdd;

                    //Set the default culture
                    if (!String.IsNullOrEmpty(defaultCulture))
                    {
                        // An empty defaultCulture passes the CultureInfo check above as the
                        // invariant culture, so the inherited "en" is kept. A null one throws in
                        // that check before reaching this line.
                        this.DefaultCultureName = defaultCulture.ToLower();
                    }

                    //Create the dictionary to store all retrieved data tables
                    m_DataTableDictionary = new Dictionary<string, DataTable>();
                }
                finally
                {
                    //Connection Cleanup
                    if (sqlDataReader != null)
                    {
                        // The reader is closed before the connection, on both the success and the
                        // exception paths.
                        sqlDataReader.Close();
                    }
                    sqlConnection.Close();
                }
            }            
        }

        /// <summary>
        /// Escapes single quotes so a value can be used inside a DataTable filter literal.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Overloaded function which returns all found globalized values.
        /// This function sets the ModuleKey which is used to determine the namespace.
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Culture"></param>
        /// <returns></returns>
        public override string Find(string key, string referenceValue, CultureInfo culture, string moduleKey)        
        {
            string retVal = referenceValue;
            bool found = false;
            // A null moduleKey throws ArgumentNullException from the dictionary lookup below.
            DataTable dataTable = null;

            //See if we have already seen this module/namespace before and if not store it in memory

            if (m_DataTableDictionary.ContainsKey(moduleKey))
            {
                // Each namespace is read from the database once and reused. Later database edits
                // are seen only after its entry is removed by an auto-add.
                dataTable = m_DataTableDictionary[moduleKey];
            }
            else
            {
                //Create connection to database
                SqlConnection sqlConnection = new SqlConnection(m_connectionString);
                sqlConnection.Open();

                //Pull all globalized data for the module/namespace and store it in a DataTable
                try
                {
                    //sqlDataAdapter requires a select command not a query so we will create one
                    SqlCommand sqlCommand = new SqlCommand("SELECT LocKey, IsoLanguageName, Data FROM Globalization WHERE namespace = @ModuleKey ORDER BY LocKey, IsoLanguageName", sqlConnection);

                    sqlCommand.Parameters.AddWithValue("@ModuleKey", moduleKey);                    
                   
                    //Load the datatable
                    SqlDataAdapter dataAdapter = new SqlDataAdapter(sqlCommand);
                    dataTable = new DataTable("Globalization");
                    dataAdapter.Fill(dataTable);
                    dataAdapter.FillSchema(dataTable, SchemaType.Mapped);             
                }
                catch(Exception inner)
                {
                    String exceptionMessage = String.Format("Failed to retrieve globalization data from database: connection string = \"{0}\" : module key = {1}", m_connectionString, moduleKey);                    
                    throw inner;
                }
                finally
                {
                    // If the load fails, the exception propagates before the table is cached, so
                    // the next Find for this module queries again.
                    sqlConnection.Close();
                }

                //Finally add the new DataTable to our dictionary so we don't have to go to the database repeatedly                
                m_DataTableDictionary.Add(moduleKey, dataTable);
            }

            //Query the DataTable - for the current culture (ie fr-fr)
            String sqlQuery = String.Format(
                DataTableSelectClause,
                EscapeFilterValue(key), //LocKey = '{0}'
                culture.Name); //IsoLanguageName = '{1}'

            // The key is escaped because it sits inside a quoted filter literal. A quote in a key
            // such as "Don't" becomes "Don''t".
            DataRow[] dataRows = dataTable.Select(sqlQuery);

            //If there are no entries and we have a parent culture resource we can use (ie fr), then replace the current query
            if (dataRows.Length == 0)
            {
                // A specific culture falls back to its neutral parent, for example "fr-FR" to
                // "fr". The invariant culture's parent has an empty name, so that step is skipped.
                if (!String.IsNullOrEmpty(culture.Parent.Name))
                {
                    sqlQuery = String.Format(
                        DataTableSelectClause,
                        EscapeFilterValue(key), //LocKey = '{0}'
                        culture.Parent.Name); //IsoLanguageName = '{1}'

                    dataRows = dataTable.Select(sqlQuery); 
                }
            }

            //If there are no entries for this culture code, we want to find the localized value of the default culture (en)
            if (dataRows.Length == 0)
            {
                sqlQuery = String.Format(
                    DataTableSelectClause,
                    EscapeFilterValue(key), //LocKey = '{0}'
                    EscapeFilterValue(this.DefaultCultureName)); //IsoLanguageName = '{1}'

                dataRows = dataTable.Select(sqlQuery);
            }

            //Found
            if (dataRows.Length > 0)
            {
                found = true;
                // Only the first matching row is used; any duplicates for the same key and
                // language are ignored.
                retVal = dataRows[0]["Data"].ToString();
            }
            //We found that the reference value or parent reference contain the default culture merely because the custom
            //globalization could not find the current culture match.  However if this key does not exist in the database
            //and we know the culture code, we're likely dealing with a new resource instead.
            else if((String.Compare(culture.Name, this.DefaultCultureName, true) == 0) || (String.Compare(culture.Parent.Name, this.DefaultCultureName, true)==0))
            {
                //Handle auto-add
                if (this.AutoAdd == true && referenceValue != null)
                {
                    //We need to add an entry to the database
                    using (SqlConnection sqlAddConnection = new SqlConnection(m_connectionString))
                    {
                        // The insert only happens when nothing matched, auto-add is on, a
                        // reference value exists, and the request is in the default language or
                        // its parent. This call still returns the reference value as not found.
                        sqlAddConnection.Open();

                        try
                        {
                            string sqlInsert = "INSERT INTO Globalization (Namespace, LocKey, IsoLanguageName, Data) Values(@ModuleKey, @LocKey, @CultureName, @Data)";

                            SqlCommand sqlCommand = new SqlCommand(sqlInsert, sqlAddConnection);
                            sqlCommand.Parameters.AddWithValue("@ModuleKey", moduleKey);
                            sqlCommand.Parameters.AddWithValue("@LocKey", key);
                            sqlCommand.Parameters.AddWithValue("@CultureName", this.DefaultCultureName);
                            sqlCommand.Parameters.AddWithValue("@Data", referenceValue);
                            sqlCommand.ExecuteNonQuery();
                        }
                        finally
                        {
                            sqlAddConnection.Close();
                        }
                    }

                    // Dropping the cached table forces a reload on the next call, so the new row
                    // is found instead of being inserted again.
                    m_DataTableDictionary.Remove(moduleKey);
                }
            }

            //Debug mode lets us know what resources are missing
            retVal = DebugModify(retVal, found);

            return retVal;
        }
    }

    public class XmlLocalizationProvider : LocalizationProvider
    {
        XPathDocument m_pathDocument;

        //Path to qualified globalization xml file
        String m_fileName;

        //XPath to Culture Element by key name and culture name
        private const string CultureQuery = "/Globalization/Module/Key[@Name={0}]/Culture[@Name='{1}']";

        /// <summary>
        /// Default empty constructor for Unit Testing
        /// </summary>
        private XmlLocalizationProvider()
        { 
        }

        private static string XPathLiteral(string value)
        {
            // XPath 1.0 literals cannot escape quotes, so mixed quotes are joined with concat().
            if (value == null || value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Constructor which requires the filename
        /// </summary>
        /// <param name="fileName"></param>
        public XmlLocalizationProvider(string fileName)
        {
            // The public constructor loads the file immediately, so a missing or malformed file
            // throws here rather than on the first lookup.
            m_pathDocument = LoadDocument(fileName);
            this.DefaultCultureName = "en";

            //Store file name internally
            m_fileName = fileName;                       
        }

        /// <summary>
        /// Loads the globalization file without resolving DTDs or external entities.
        /// </summary>
        private static XPathDocument LoadDocument(string fileName)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // A file containing a DOCTYPE is rejected with an XmlException. With no resolver, no
            // external resources are fetched while loading.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;

            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                return new XPathDocument(reader);
            }
        }

        public override string Find(string key, string referenceValue, CultureInfo culture, string moduleKey)
        {
            if (m_pathDocument == null)
            {
                // Only reached when the document was not loaded by a constructor.
                m_pathDocument = LoadDocument(m_fileName);
            }

            bool found = false;
            string retVal = referenceValue;

            //Use XPath to find the first match
            string sQuery = String.Format(CultureQuery, XPathLiteral(key), culture.Name.ToLower());
            // The culture name is lowered ("fr-FR" becomes "fr-fr") because XPath comparison is
            // case-sensitive, so Culture names in the file must be lowercase. moduleKey is not
            // part of the query: the first Key with that name in any Module wins.
            XPathNavigator navigator = m_pathDocument.CreateNavigator().SelectSingleNode(sQuery);
                    
            //If the string was not found, then look for the parent culture
            if (navigator == null)
            {
                if (!String.IsNullOrEmpty(culture.Parent.Name))
                {
                    //Neutral culture path
                    sQuery = String.Format(CultureQuery, XPathLiteral(key), culture.Parent.Name.ToLower());
                    navigator = m_pathDocument.CreateNavigator().SelectSingleNode(sQuery);
                }
            }

            //If still null, the string was not defined for this culture and as a default culture we will look into English
            if (navigator == null)
            {
                // DefaultCultureName is used without lowering here, so it must match the file's
                // case exactly.
                sQuery = String.Format(CultureQuery, XPathLiteral(key), DefaultCultureName);
                navigator = m_pathDocument.CreateNavigator().SelectSingleNode(sQuery);
            }

            //Found                    
            if (navigator != null)
            {
                found = true;
                // Value is the element's text content, including the text of any child nodes.
                retVal = navigator.Value;              
            }
            
            //Debug mode lets us know what resources are missing
            retVal = DebugModify(retVal, found);

            return retVal;
        }
    }
}
