using System;
using System.Text;

namespace GrapplerService
{
    /// <summary>
    /// Approval entry of a document history; ToString needs History to be set.
    /// </summary>
    public class HistoryApproved
    {
        public Nullable<long> Flags { get; set; }
        public string ApproverID { get; set; }
        public string Notes { get; set; }
        public int handle { get; set; }
    
        public virtual History History { get; set; }

        /// <summary>
        /// Simulate WelleTec Entry in the History table. Easy for creating WelleTec
        /// style histories, unit tests and for demos.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder().AppendLine(History.GetGlobalizedString("HistoryApproved.Title"));
            // The localized text must contain a {0} placeholder, which receives ApproverID.
            result.AppendLine(String.Format(History.GetGlobalizedString("HistoryApproved.ApprovedBy"),ApproverID));
            // Empty or null notes print the localized "no notes" text instead of an empty label.
            result.Append(String.IsNullOrEmpty(Notes) 
                ? History.GetGlobalizedString("History.NoNotes")
                : History.GetGlobalizedString("History.Notes") + Notes);
            return result.ToString();
        }
    }
}
