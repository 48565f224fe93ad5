/*
 * Formats a print history entry as a title, then a success line when neither error code is set,
 * then the message.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GrapplerService
{
    public class HistoryPrint
    {
        public long Flags { get; set; }
        public Nullable<int> TimeToPrint { get; set; }
        public Nullable<long> Error1 { get; set; }
        public Nullable<long> Error2 { get; set; }
        public Nullable<int> PagesPrinted { get; set; }
        public Nullable<int> CopiesPrinted { get; set; }
        public string NetPrintID { get; set; }
        public string Msg { get; set; }
        public int handle { get; set; }
    
        public virtual History History { get; set; }

        /// <summary>
        /// Simulate WelleTec Entry in the History table. Easy for creating WelleTec
        /// style histories, unit tests and for demos.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder().AppendLine(History.GetGlobalizedString("HistoryPrint.Title"));
            // GetValueOrDefault treats a null error as 0, so two null errors count as success. For
            // example, a TimeToPrint of 125 passes 2 and 5 as the format's second and third
            // arguments, after NetPrintID.
            if (Error1.GetValueOrDefault() == 0 && Error2.GetValueOrDefault() == 0)
                result.AppendLine(String.Format(History.GetGlobalizedString("HistoryPrint.PrintSuccess"), NetPrintID, Convert.ToInt32(TimeToPrint / 60), TimeToPrint % 60));
            // The message is always appended with a leading tab, even when Msg is null or empty.
            result.Append("\t" + Msg);
            return result.ToString();
        }
    }
}
