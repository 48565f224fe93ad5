/*
 * Picks a backing store from the connection string at construction. A string ending in ".xml"
 * makes every call load, change and rewrite that file. Anything else makes the calls run stored
 * procedures over SqlConnection. Each public method builds one flat name/value argument array and
 * hands it to Sql, which turns the pairs into "@name" parameters, or to SetFields, which turns
 * them into element names. Rows from either store reach the entity classes by property name
 * through Fill.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.EntityClient;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AlraVia.Orca.P2PDelivery.ClientDataAccess;
using AlraVia.Orca.P2PDelivery.Utilities.Exceptions;

namespace AlraVia.Orca.P2PDelivery.WelleTecTransmitter.Data
{
    /// <summary>
    /// The transmitter's P2P tables: this server's P2P configuration, the transmission log and the failure
    /// count per receiving number. With the SQLProvider (the fax server's SQL connection string, or the
    /// "OrcaEntities" connection string of the config file) they are the fax server database's, reached
    /// through its stored procedures (the function imports of OrcaEntities). With the XMLProvider (a
    /// connection string naming an .xml file) they are elements of that file. Failures throw DataAccessException.
    /// </summary>
    public class TransmissionDataAccess
    {
        /// <summary>
        /// Holds either an ADO.NET connection string or an XML file path, as Provider decides.
        /// </summary>
        private readonly string _connectionString;

        /// <summary>
        /// The ?. with the empty-string fallback means a missing "OrcaEntities" entry gives the
        /// builder an empty string rather than null.
        /// </summary>
        public TransmissionDataAccess()
            : this(new EntityConnectionStringBuilder(ConfigurationManager.ConnectionStrings["OrcaEntities"]?.ConnectionString ?? string.Empty).ProviderConnectionString)
        {
        }

        public TransmissionDataAccess(string sqlConnectionString)
        {
            _connectionString = sqlConnectionString;
            // Only a trailing ".xml", checked case-insensitively after trimming, selects the file
            // store; null is read as empty and selects SQL.
            Provider = (sqlConnectionString ?? string.Empty).Trim().EndsWith(".xml", StringComparison.OrdinalIgnoreCase)
                ? DataProvider.XMLProvider : DataProvider.SQLProvider;
        }

        public DataProvider Provider { get; private set; }

        public P2P_Configurations GetP2PConfigurations(string welleTecServerName)
        {
            // Matches WelleTecServerName ignoring case, takes the first hit or null, and saves
            // nothing.
            if (Provider == DataProvider.XMLProvider)
                return Xml(doc => doc.Root.Elements("P2P_Configurations")
                    .Where(e => string.Equals((string)e.Element("WelleTecServerName"), welleTecServerName, StringComparison.OrdinalIgnoreCase))
                    .Select(e => Fill<P2P_Configurations>(Fields(e))).FirstOrDefault(), false);
            // Only the first result row is read, and no error output parameters are added for this
            // procedure.
            return Sql("GetP2PConfigurations", false, c => Read<P2P_Configurations>(c), "welleTecServerName", welleTecServerName);
        }

        public P2P_TransmissionLog InsertP2P_TransmissionLog(string jobId, int destinationPeerId, int? destinationContentId, string docPath,
            DateTime initiatedOn, long totalBytes, long bytesTransmitted, DateTime? completedOn, string status, string remarks,
            string receiverFaxNumber, string senderFaxNumber, int noOfPages)
        {
            // Names alternate with values, so the array must keep its pairs together;
            // "destinationContentID" keeps its capital D for both stores.
            object[] values = { "jobId", jobId, "destinationPeerId", destinationPeerId, "destinationContentID", destinationContentId,
                "docPath", docPath, "initiatedOn", initiatedOn, "totalBytes", totalBytes, "bytesTransmitted", bytesTransmitted,
                "completedOn", completedOn, "status", status, "remarks", remarks, "receiverFaxNumber", receiverFaxNumber,
                "senderFaxNumber", senderFaxNumber, "noOfPages", noOfPages };
            if (Provider == DataProvider.SQLProvider)
                return Sql("InsertTransmissionLog", true, c => Read<P2P_TransmissionLog>(c), values);
            return Xml(doc =>
            {
                // The new ID is one more than the largest in the file. DefaultIfEmpty gives 0 when
                // there are no rows, so the first row gets 1, and IDs 3 and 7 give 8.
                int id = doc.Root.Elements("P2P_TransmissionLog").Select(e => (int)e.Element("TransactionID")).DefaultIfEmpty().Max() + 1;
                var row = new XElement("P2P_TransmissionLog", new XElement("TransactionID", id));
                // With skipEmpty false, zeros and empty strings are written, while null values
                // such as a missing completedOn leave no element.
                SetFields(row, values, false);
                doc.Root.Add(row);
                // The returned entity is rebuilt from the saved elements, so its dates pass
                // through the UTC text SetFields wrote.
                return Fill<P2P_TransmissionLog>(Fields(row));
            }, true);
        }

        /// <summary>
        /// Updates a log row. Empty strings, zeros and nulls leave the field as it is.
        /// </summary>
        public int UpdateP2P_TransmissionLog(int transactionId, string jobId, int destinationPeerId, int? destinationContentId, string docPath,
            DateTime? initiatedOn, long totalBytes, long bytesTransmitted, DateTime? completedOn, string status, string remarks,
            string receiverFaxNumber, string senderFaxNumber, int noOfPages)
        {
            // transactionId leads the array so the procedure receives it as its first parameter.
            object[] values = { "transactionId", transactionId, "jobId", jobId, "destinationPeerId", destinationPeerId,
                "destinationContentID", destinationContentId, "docPath", docPath, "initiatedOn", initiatedOn, "totalBytes", totalBytes,
                "bytesTransmitted", bytesTransmitted, "completedOn", completedOn, "status", status, "remarks", remarks,
                "receiverFaxNumber", receiverFaxNumber, "senderFaxNumber", senderFaxNumber, "noOfPages", noOfPages };
            if (Provider == DataProvider.SQLProvider)
                return Sql("UpdateTransmissionLog", true, c => c.ExecuteNonQuery(), values);
            return Xml(doc =>
            {
                // A missing row throws in LogRow, so the 1 returned below always means one row
                // changed.
                XElement row = LogRow(doc, transactionId);
                // Skip(2) drops the transactionId pair so the key element is never rewritten;
                // skipEmpty keeps fields for empty, zero or null arguments.
                SetFields(row, values.Skip(2).ToArray(), true);
                return 1;
            }, true);
        }

        /// <summary>
        /// Counts one more failed transmission to the number and returns its failures in sequence.
        /// </summary>
        public int UpdateFailedTransactionForReceiverFaxNumber(string receiverFaxNumber)
        {
            if (Provider == DataProvider.SQLProvider)
                return Sql("UpdateFailedTransactionForReceiverFaxNumber", true, c =>
                {
                    // Added inside the callback, after Sql has added the arguments and error
                    // outputs; a null or DBNull result reads as 0.
                    SqlParameter count = c.Parameters.Add("@failureTransCount", SqlDbType.Int);
                    count.Direction = ParameterDirection.Output;
                    c.ExecuteNonQuery();
                    return count.Value as int? ?? 0;
                }, "receiverFaxNumber", receiverFaxNumber);
            return Xml(doc =>
            {
                // An unknown number is first added with a count of 0, so its first failure returns
                // 1.
                XElement receiver = Receiver(doc, receiverFaxNumber);
                int count = (int)receiver.Element("FailureTransCount") + 1;
                receiver.SetElementValue("FailureTransCount", count);
                return count;
            }, true);
        }

        /// <summary>
        /// Records the receiver's final status of a transmission; a delivery ends the number's failures in sequence.
        /// </summary>
        public int UpdateReceptionStatus(int transactionId, string status, string remarks, string receiverFaxNumber)
        {
            if (Provider == DataProvider.SQLProvider)
                return Sql("UpdateReceptionStatus", true, c => c.ExecuteNonQuery(), "transactionId", transactionId, "status", status,
                    "remarks", remarks, "receiverFaxNumber", receiverFaxNumber);
            return Xml(doc =>
            {
                XElement row = LogRow(doc, transactionId);
                row.SetElementValue("Status", status);
                row.SetElementValue("Remarks", remarks);
                // The comparison is exact and case-sensitive, and any other status leaves the
                // count untouched.
                if (status == "Delivered")
                    Receiver(doc, receiverFaxNumber).SetElementValue("FailureTransCount", 0);
                return 1;
            }, true);
        }

        /// <summary>
        /// nameValues must have an even length, since every name is read with the value after it.
        /// </summary>
        private T Sql<T>(string procedure, bool hasErrorOutput, Func<SqlCommand, T> execute, params object[] nameValues)
        {
            try
            {
                using (var connection = new SqlConnection(_connectionString))
                using (var command = new SqlCommand(procedure, connection) { CommandType = CommandType.StoredProcedure })
                {
                    for (int i = 0; i < nameValues.Length; i += 2)
                        command.Parameters.AddWithValue("@" + nameValues[i], nameValues[i + 1] ?? DBNull.Value);
                    SqlParameter errorCode = null, errorMessage = null;
                    if (hasErrorOutput)
                    {
                        errorCode = command.Parameters.Add("@errorCode", SqlDbType.Int);
                        errorCode.Direction = ParameterDirection.Output;
                        errorMessage = command.Parameters.Add("@errorMessage", SqlDbType.NVarChar, 4000);
                        errorMessage.Direction = ParameterDirection.Output;
                    }
                    connection.Open();
                    // The connection is opened before the callback, which runs the command itself
                    // and shapes the result.
                    T result = execute(command);
                    // Output values are read after the callback, when Read has already closed its
                    // reader. A nonzero @errorCode throws with the procedure's message even though
                    // the call itself returned.
                    if (hasErrorOutput && (errorCode.Value as int? ?? 0) != 0)
                        throw new DataAccessException(procedure + ": " + errorMessage.Value);
                    return result;
                }
            }
            catch (Exception ex) when (!(ex is DataAccessException))
            {
                // The filter lets the DataAccessException thrown above pass unchanged and wraps
                // everything else once.
                throw new DataAccessException(ex.Message, ex);
            }
        }

        private static T Read<T>(SqlCommand command) where T : new()
        {
            using (SqlDataReader reader = command.ExecuteReader())
            {
                // No row gives default(T), which is null for the entity classes.
                if (!reader.Read())
                    return default(T);
                return Fill<T>(Enumerable.Range(0, reader.FieldCount).Select(i => new KeyValuePair<string, object>(reader.GetName(i), reader.GetValue(i))));
            }
        }

        private T Xml<T>(Func<XDocument, T> action, bool save)
        {
            try
            {
                // A missing file starts an empty "OrcaEntities" root. It is written only when save
                // is true, so a read on a missing file returns nothing and creates no file.
                XDocument doc = File.Exists(_connectionString) ? XDocument.Load(_connectionString) : new XDocument(new XElement("OrcaEntities"));
                T result = action(doc);
                if (save)
                    doc.Save(_connectionString);
                return result;
            }
            catch (Exception ex)
            {
                throw new DataAccessException(ex.Message, ex);
            }
        }

        private static XElement LogRow(XDocument doc, int transactionId)
        {
            // The (int) cast throws when a row lacks TransactionID, and Xml wraps that throw.
            XElement row = doc.Root.Elements("P2P_TransmissionLog").FirstOrDefault(e => (int)e.Element("TransactionID") == transactionId);
            if (row == null)
                throw new DataAccessException("No transmission log row " + transactionId);
            return row;
        }

        private static XElement Receiver(XDocument doc, string faxNumber)
        {
            // FaxNumber matches exactly, unlike the case-insensitive server-name lookup.
            XElement receiver = doc.Root.Elements("P2P_Receivers").FirstOrDefault(e => (string)e.Element("FaxNumber") == faxNumber);
            if (receiver == null)
                doc.Root.Add(receiver = new XElement("P2P_Receivers", new XElement("FaxNumber", faxNumber), new XElement("FailureTransCount", 0)));
            return receiver;
        }

        // Writes the procedure arguments as the row's columns (the entity's property names).
        private static void SetFields(XElement row, object[] nameValues, bool skipEmpty)
        {
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                string name = (string)nameValues[i];
                // Maps argument names to the entity's property names: "totalBytes" becomes
                // "TotalBytes" and "jobId" becomes "JobID". Fill later finds these names by
                // case-sensitive reflection.
                name = name == "destinationPeerId" ? "DestinationPeerID" : name == "jobId" ? "JobID" : char.ToUpperInvariant(name[0]) + name.Substring(1);
                object value = nameValues[i + 1];
                // The check needs the exact boxed type: 0 only matches int and 0L only matches
                // long, so an unset DateTime is still written.
                if (skipEmpty && (value == null || "".Equals(value) || 0.Equals(value) || 0L.Equals(value)))
                    continue;
                // DateTimes are written as XmlConvert UTC text, which Fill reads back with the
                // same mode; other values use XElement's own formatting.
                row.SetElementValue(name, value is DateTime ? XmlConvertDate((DateTime)value) : value);
            }
        }

        private static string XmlConvertDate(DateTime value)
        {
            // Utc mode converts a Local-kind value to UTC before formatting it.
            return System.Xml.XmlConvert.ToString(value, System.Xml.XmlDateTimeSerializationMode.Utc);
        }

        private static IEnumerable<KeyValuePair<string, object>> Fields(XElement row)
        {
            // Every value comes out as element text, and Fill converts it to each property's type.
            return row.Elements().Select(e => new KeyValuePair<string, object>(e.Name.LocalName, e.Value));
        }

        private static T Fill<T>(IEnumerable<KeyValuePair<string, object>> fields) where T : new()
        {
            var entity = new T();
            foreach (KeyValuePair<string, object> field in fields)
            {
                var property = typeof(T).GetProperty(field.Key);
                // Skips columns without a property, nulls, DBNull, and empty text for non-string
                // properties, so an empty element leaves an int at 0.
                if (property == null || field.Value == null || field.Value is DBNull || "".Equals(field.Value) && property.PropertyType != typeof(string))
                    continue;
                // Unwraps Nullable<T> so that an int? property converts to int.
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // Parses DateTime text with XmlConvert, and converts anything else with the
                // invariant culture, so "12" gives 12 on any locale.
                property.SetValue(entity, type == typeof(DateTime) && field.Value is string
                    ? System.Xml.XmlConvert.ToDateTime((string)field.Value, System.Xml.XmlDateTimeSerializationMode.Utc)
                    : Convert.ChangeType(field.Value, type, System.Globalization.CultureInfo.InvariantCulture), null);
            }
            return entity;
        }
    }
}
