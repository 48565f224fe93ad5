using System;
using System.Text;

namespace GrapplerService
{
    /// <summary>
    /// OCR entry of a document history; ToString needs History to be set.
    /// </summary>
    public class HistoryOCR
    {
        public Nullable<int> TimeToOCR { get; set; }
        public Nullable<long> Error1 { get; set; }
        public string Msg { get; set; }
        public int handle { get; set; }
    
        public virtual History History { get; set; }

        /// <summary>
        /// Simulate WelleTec Entry in the History table. Easy for creating WelleTec
        /// style histories, unit tests and for demos.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder().AppendLine(History.GetGlobalizedString("HistoryOCR.Title"));
            // Seconds are split into minutes and seconds, so 125 gives 2 and 5. A null Error1
            // skips this line.
            if (Error1 == 0)
                result.AppendLine(String.Format(History.GetGlobalizedString("HistoryOCR.OCR"), TimeToOCR / 60, TimeToOCR % 60));
            result.Append(String.Format(History.GetGlobalizedString("HistoryOCR.Message"), Msg));
            return result.ToString();
        }
    }
}
