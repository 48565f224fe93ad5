/*
 * Reads history rows from the database and turns them into GrappleDocumentActivity objects, either
 * as an ordered, paged list with a total count or as one record by handle. Get builds a query over
 * Histories, filters it by owner handle when an id is given, orders it through OrderBy, pages it,
 * then maps each row through ToGrappleDocumentActivity. That mapper first writes a short language
 * name onto the History row and then builds a message from the record type. Generic records get
 * their message from GetGlobalization, which reads localized templates matching that language
 * name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using static WelleTec.Api.Common.RFApi32;
using Grappler;
using System.Data;
using System.Data.Entity;

namespace GrapplerService
{
    /// <summary>
    /// Has no fields; each call opens and disposes its own WelleTecEntities context, so calls share
    /// no state.
    /// </summary>
    public class GrappleDocumentActivityService:IGrappleDocumentActivityService
    {
        /// <summary>
        /// Gets a collection od DocumentActivities based on the parameters supplied
        /// </summary>
        /// <param name="id">The owner.  Only document activities that belong to the document specified in the owner param are returned.</param>
        /// <param name="skip">The number of document activities to skip. Used for implementing paging.</param>
        /// <param name="take">The number of document activities to return.  Used for implementing paging.</param>
        /// <param name="order">The ascending or descending ordering of the document activities.</param>
        /// <param name="find">This parameter is not currently used.</param>
        /// <param name="detailed">This parameter is not currently used.</param>
        /// <param name="cultureName">The culture used to localize the document activity messages.</param>
        /// <returns>DocumentActivities</returns>
        public GrappleResultSet<GrappleDocumentActivity> Get(string id, int? skip, int? take, GrappleDocumentActivityOrder order, string find, bool? detailed, string cultureName)
        {
            // The mapping of each row runs inside this block, before the context is disposed.
            using (var db = new WelleTecEntities(true))
            {
                IQueryable<History> query = db.Histories;

                // A null, empty or whitespace id applies no owner filter, so history rows for all
                // owners are returned.
                if (!string.IsNullOrWhiteSpace(id))
                {
                    query = GetForOwnerQuery(id, query);
                }

                // Ordering must come before Skip and Take, because LINQ to Entities only supports
                // Skip on sorted input; it also keeps pages stable between calls.
                query = OrderBy(query, order);

                // The paged query is kept apart from query so that TotalCount counts every
                // matching row. For example, with 50 rows, skip 10 and take 20, Items holds 20
                // entries and TotalCount is 50.
                var explicitOrderQuery = query;

                if (skip.HasValue)
                {
                    explicitOrderQuery = explicitOrderQuery.Skip(skip.Value);
                }

                if (take.HasValue)
                {
                    explicitOrderQuery = explicitOrderQuery.Take(take.Value);
                }

                // ToList runs the SQL first; the mapping then runs in memory, since
                // ToGrappleDocumentActivity cannot be translated to SQL.
                var items = explicitOrderQuery.ToList().Select((History a) => ToGrappleDocumentActivity(a, cultureName)).ToList();

                // Count runs as a second database query over the filtered, unpaged rows.
                return new GrappleResultSet<GrappleDocumentActivity> { Items = items, TotalCount = query.Count() };
            }
        }

        public GrappleDocumentActivity GetSingle(string id, string cultureName)
        {
            // A non-numeric id makes Int32.Parse throw a FormatException before any database work.
            int handle = Int32.Parse(id);

            using (var db = new WelleTecEntities(true))
            {
                   // Single throws if no row or more than one row has this handle.
                   History history = db.Histories.Single(history1 => history1.handle == handle);

                return ToGrappleDocumentActivity(history, cultureName);
            }
        }


        /// <summary>
        /// Filters history records based on their Owner property and returns the result as a Queryable.
        /// </summary>
        /// <param name="id">The ID of the Document to query.</param>
        /// <param name="query">A Queryable that will be filtered based on the Owner property. </param>
        /// <returns>A Queryable.</returns>
        private static IQueryable<History> GetForOwnerQuery(string id, IQueryable<History> query)
        {
            // Throws FormatException if id is not an integer, which makes Get fail for such ids.
            int handle = Int32.Parse(id);

            // Keeps only history rows whose Owner equals the parsed document handle.
            query = query.Where(history => history.Owner == handle);

            return query;
        }

        /// <summary>
        /// Converts the WelleTec.SQL.History table to GrappleDocumentActivity.
        /// </summary>
        private static GrappleDocumentActivity ToGrappleDocumentActivity(History history, string cultureName)
        {
            int dashIndex = cultureName.IndexOf("-", StringComparison.InvariantCultureIgnoreCase);
            // Reduces the culture name to the part before the first dash, except for fr-ca, which
            // is compared case-insensitively and kept whole. For example, "en-US" becomes "en",
            // "FR-CA" stays "FR-CA" and "de" stays "de". A null cultureName throws at IndexOf.
            // This must run before the switch, because GetGlobalization reads the name back
            // through historyGeneric.History.
            history.CultureName = (string.Compare(cultureName, "fr-ca", StringComparison.OrdinalIgnoreCase) == 0 || dashIndex < 0 ? cultureName : cultureName.Substring(0, dashIndex));

            // IsDiagnostic and Condition are the same for every record. A null TRDateTime gives
            // DateTime.MinValue.
            var documentActivity = new GrappleDocumentActivity {
                Id = history.handle.ToString(CultureInfo.InvariantCulture), 
                Timestamp = history.TRDateTime.GetValueOrDefault(), 
                IsDiagnostic = true,
                Condition = "Success"
            };

            // A null TRRecType is treated as 0. Any type without a case below throws, which also
            // fails a whole page in Get.
            switch ((HISTTYPE)history.TRRecType.GetValueOrDefault())
            {
                case HISTTYPE.HIST_TRX:
                    // Only the transaction type passes the owning Document to its ToString.
                    documentActivity.Message = history.HistoryTRX.ToString(history.Document);
                    break;
                case HISTTYPE.HIST_ROUTE:
                    documentActivity.Message = history.HistoryRoute.ToString();
                    break;
                case HISTTYPE.HIST_PRINT:
                    documentActivity.Message = history.HistoryPrint.ToString();
                    break;
                case HISTTYPE.HIST_CONVERSION_ERROR:
                    documentActivity.Message = history.HistoryConversionError.ToString();
                    break;
                case HISTTYPE.HIST_OCR:
                    documentActivity.Message = history.HistoryOCR.ToString();
                    break;
                case HISTTYPE.HIST_NET_FORWARD:
                    documentActivity.Message = history.HistoryNetForward.ToString();
                    break;
                case HISTTYPE.HIST_APPROVED:
                    documentActivity.Message = history.HistoryApproved.ToString();
                    break;
                case HISTTYPE.HIST_DISAPPROVED:
                    documentActivity.Message = history.HistoryDisapproved.ToString();
                    break;
                case HISTTYPE.HIST_FILE_RORDERED:
                    documentActivity.Message = history.HistoryFileRouted.ToString();
                    break;
                case HISTTYPE.HIST_SECURE_DOCS:
                    documentActivity.Message = history.HistorySecureDoc.ToString();
                    break;
                case HISTTYPE.HIST_INTERCONNECT:
                    documentActivity.Message = history.HistoryInterConnect.ToString();
                    break;
                case HISTTYPE.HIST_GENERIC:
                    // Generic records are the only type whose message comes from database
                    // templates rather than from a ToString on a related object.
                    documentActivity.Message = GetGlobalization(history.HistoryGeneric);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            return documentActivity;
        }

        /// <summary>
        /// Gets the Globalization with a key that corresponds to the Generic Type and is set to the HistoryGeneric languagecode.
        /// </summary>
        private static string GetGlobalization(HistoryGeneric historyGeneric)
        {
            // Opens a second context for each generic record, so a page with many generic records
            // runs one template query per record.
            using (var db = new WelleTecEntities(true))
            {
                DbSet<Globalization> globalizations = db.Globalizations;
                var documentActivityMessage = new StringBuilder(string.Empty);
                string documentActivityType = historyGeneric.GenType.ToString();

                // Selects templates in the HistoryGeneric namespace whose LocKey starts with the
                // GenType text and whose language matches the reduced culture name, ordered by
                // LocKey descending. For example, GenType 123 matches keys beginning "123".
                // Substring(0, 3) compares exactly three characters, so a GenType longer or
                // shorter than three digits matches no key.
                List<Globalization> taskRecordErrors = (from glob in globalizations
                                                        where glob.Namespace == "WelleTec.SQL.HistoryGeneric" &&
                                                        glob.LocKey.Substring(0, 3) == documentActivityType &&
                                                        glob.IsoLanguageName == historyGeneric.History.CultureName
                                                        orderby glob.LocKey descending
                                                        select
                                                        glob).AsEnumerable().ToList();

                // Builds one message from all matched templates, one per line, with no newline
                // after the last. For three templates A, B and C, the steps give "A\n", then
                // "A\nB\n", then "A\nB\nC". If no template matches, the result is an empty string.
                foreach (Globalization rerr in taskRecordErrors)
                {
                    // The first of several templates takes the else branch and starts the text.
                    // With exactly one template, the if branch appends it without a trailing
                    // newline and replaces its placeholders.
                    if (!string.IsNullOrEmpty(documentActivityMessage.ToString()) || taskRecordErrors.Count == 1)
                    {
                        if (taskRecordErrors.IndexOf(rerr) == taskRecordErrors.Count - 1)
                            documentActivityMessage.Append(rerr.Data);
                        else
                            documentActivityMessage.AppendLine(rerr.Data);

                        // Each replacement runs over the whole builder, so placeholders in the
                        // first template are filled on the next pass. Both ~ce and ~es become
                        // ErrCode. ~d1 to ~d8 become Number1 to Number8, ~s1 to ~s6 become String1
                        // to String6, and ~u becomes UserID.
                        documentActivityMessage = documentActivityMessage.Replace("~ce", historyGeneric.ErrCode.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~es", historyGeneric.ErrCode.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~u", historyGeneric.UserID);
                        documentActivityMessage = documentActivityMessage.Replace("~d1", historyGeneric.Number1.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~d2", historyGeneric.Number2.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~d3", historyGeneric.Number3.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~d4", historyGeneric.Number4.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~d5", historyGeneric.Number5.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~d6", historyGeneric.Number6.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~d7", historyGeneric.Number7.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~d8", historyGeneric.Number8.ToString());
                        documentActivityMessage = documentActivityMessage.Replace("~s1", historyGeneric.String1);
                        documentActivityMessage = documentActivityMessage.Replace("~s2", historyGeneric.String2);
                        documentActivityMessage = documentActivityMessage.Replace("~s3", historyGeneric.String3);
                        documentActivityMessage = documentActivityMessage.Replace("~s4", historyGeneric.String4);
                        documentActivityMessage = documentActivityMessage.Replace("~s5", historyGeneric.String5);
                        documentActivityMessage = documentActivityMessage.Replace("~s6", historyGeneric.String6);
                    }
                    else
                        documentActivityMessage = new StringBuilder().AppendLine(rerr.Data);
                }

                // Returns an empty string when no template matched.
                return documentActivityMessage.ToString();
            }
        }

        /// <summary>
        /// Orders the specified query. The query is ordered based on the GrappleOrderBy.
        /// </summary>
        /// <param name="query">The query to be ordered.</param>
        /// <param name="order">The order to apply to the query.</param>
        /// <returns>a query.</returns>
        private static IQueryable<History> OrderBy(IQueryable<History> query, GrappleDocumentActivityOrder order)
        {
            // The Ascending flag picks the direction for either key. None still sorts by handle,
            // so paging always has a sort order.
            switch (order.DocumentActivityOrderBy)
            {
                case GrappleDocumentActivityOrderBy.None:
                    return order.Ascending ? query.OrderBy(history => history.handle) : query.OrderByDescending(doc => doc.handle);
                case GrappleDocumentActivityOrderBy.Timestamp:
                    return order.Ascending ? query.OrderBy(history => history.TRDateTime) : query.OrderByDescending(doc => doc.TRDateTime);

                default:
                    // Any other DocumentActivityOrderBy value throws before a query is run.
                    throw new ArgumentOutOfRangeException("order");
            }
        }
    }
}
