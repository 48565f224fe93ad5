/*
 * Formats a route history entry as a title, then an auto-route or manual-route line naming the
 * previous owner, then a notes line.
 */
using System;
using System.Text;

namespace GrapplerService
{
    public class HistoryRoute
    {
        public Nullable<long> Flags { get; set; }
        public string PrevOwnerID { get; set; }
        public string Notes { get; set; }
        public int handle { get; set; }
    
        public virtual History History { get; set; }

        /// <summary>
        /// Simulate WelleTec Entry in the History table. Easy for creating WelleTec
        /// style histories, unit tests and for demos.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder().AppendLine(History.GetGlobalizedString("HistoryRoute.Title"));
            // Bit 0 of Flags selects AutoRoute. A null Flags makes the lifted comparison false, so
            // it is formatted as a manual route. For example, Flags 5 has bit 0 set and Flags 4
            // does not.
            if ((Flags & 0x00000001 ) > 0)
                result.AppendLine(String.Format(History.GetGlobalizedString("HistoryRoute.AutoRoute"), PrevOwnerID));
            else
                result.AppendLine(String.Format(History.GetGlobalizedString("HistoryRoute.ManualRoute"),PrevOwnerID));
            result.Append(String.IsNullOrEmpty(Notes)
                ? History.GetGlobalizedString("History.NoNotes")
                : History.GetGlobalizedString("History.Notes") + Notes);
            return result.ToString();
        }
    }
}
