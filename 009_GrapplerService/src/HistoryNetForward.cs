/*
 * Formats a net-forward history entry as three parts: a title line, a line naming the previous
 * owner and the users it was forwarded to, and a notes line.
 */
using System;
using System.Text;

namespace GrapplerService
{
    public class HistoryNetForward
    {
        public Nullable<long> Flags { get; set; }
        public string PrevOwnerID { get; set; }
        public string UsersForwardedTo { get; set; }
        public string Notes { get; set; }
        public int handle { get; set; }
    
        public virtual History History { get; set; }

        /// <summary>
        /// Simulate WelleTec Entry in the History table. Easy for creating WelleTec
        /// style histories, unit tests and for demos.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder().AppendLine(History.GetGlobalizedString("HistoryNetForward.Title"));
            result.AppendLine(String.Format(History.GetGlobalizedString("HistoryNetForward.Forwarded"),PrevOwnerID,UsersForwardedTo));
            // Null or empty Notes give the NoNotes text. Otherwise the Notes label text is
            // followed directly by the notes, with no separator added here.
            result.Append(String.IsNullOrEmpty(Notes)
                ? History.GetGlobalizedString("History.NoNotes")
                : History.GetGlobalizedString("History.Notes") + Notes);
            return result.ToString();
        }
    }
}
