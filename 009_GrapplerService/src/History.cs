/*
 * Represents one history entry and resolves localized text for it. Each typed detail object, such
 * as HistoryApproved or HistoryRoute, calls GetGlobalizedString on its parent History to build its
 * ToString text. The CultureName set here therefore picks the language for all of them.
 */
using System;
using System.Linq;

namespace GrapplerService
{
    public class History
    {
        public int handle { get; set; }
        public Nullable<int> Owner { get; set; }
        public Nullable<System.DateTime> TRDateTime { get; set; }
        public Nullable<short> TRRecType { get; set; }
        public Nullable<System.Guid> ObjectGuid { get; set; }
        public Nullable<System.DateTime> CreationDateTime { get; set; }

        public virtual Document Document { get; set; }
        public virtual HistoryApproved HistoryApproved { get; set; }
        public virtual HistoryConversionError HistoryConversionError { get; set; }
        public virtual HistoryDisapproved HistoryDisapproved { get; set; }
        public virtual HistoryFileRouted HistoryFileRouted { get; set; }
        public virtual HistoryGeneric HistoryGeneric { get; set; }
        public virtual HistoryInterConnect HistoryInterConnect { get; set; }
        public virtual HistoryNetForward HistoryNetForward { get; set; }
        public virtual HistoryOCR HistoryOCR { get; set; }
        public virtual HistoryPrint HistoryPrint { get; set; }
        public virtual HistoryRoute HistoryRoute { get; set; }
        public virtual HistorySecureDoc HistorySecureDoc { get; set; }
        public virtual HistoryTRX HistoryTRX { get; set; }

        public History()
        {
            // Defaults to en-us, so lookups need a Globalization row with that IsoLanguageName
            // unless CultureName is changed before formatting.
            this.CultureName = "en-us";
        }

        public string CultureName { get; set; }

        public string GetGlobalizedString(string key)
        {
            // Opens a new context on each call, so one ToString makes a separate database query
            // for every key it looks up. Single throws when no row, or more than one row, matches
            // the key and culture. There is no fallback to another culture.
            using (var ctx = new WelleTecEntities(true))
            {
                return ctx.Globalizations.Where(glob => glob.LocKey == key && glob.IsoLanguageName == CultureName)
                    .OrderByDescending(g => g.LocKey)
                    .Select(d => d.Data).Single();
            }
        }

        /// <summary>
        /// Prefixes a tab only when the stored text lacks one. For example, "Done" becomes a tab
        /// followed by "Done", while text that already starts with a tab is returned unchanged.
        /// </summary>
        public string GetGlobalizedStringWithTabStart(string key)
        {
            string result = GetGlobalizedString(key);
            if (!result.StartsWith("\t"))
                result = result.Insert(0, "\t");
            return result;
        }
    }
}
