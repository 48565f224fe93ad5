/*
 * Builds a localized, multi-line text summary of one record's sender, host, client details and
 * result, fetching every label format from the linked History object by key. The other properties
 * are plain data that ToString only reads, and History must be set before it is called.
 */
using System;
using System.Text;
namespace GrapplerService
{
    public class HistorySecureDoc
    {
        public long? Flags { get; set; }
        public string SMTPSender { get; set; }
        public string SMTPHost { get; set; }
        public string RemoteIP { get; set; }
        public string UserAgent { get; set; }
        public string CurrentStatus { get; set; }
        public int? TermStat { get; set; }
        public string ExtendStatus { get; set; }
        public int handle { get; set; }

        public virtual History History { get; set; }

        public override string ToString()
        {
            // A null History makes every lookup here throw a NullReferenceException.
            var result = new StringBuilder().AppendLine(History.GetGlobalizedString("HistorySecureDocs.Title"));

            result.AppendLine(string.Format(History.GetGlobalizedString("HistorySecureDocs.From"), SMTPSender));
            result.AppendLine(string.Format(History.GetGlobalizedString("HistorySecureDocs.Host"), SMTPHost));
            // The RemoteIP and UserAgent lines are left out when their values are null or empty.
            if (!string.IsNullOrEmpty(RemoteIP))
                result.AppendLine(string.Format(History.GetGlobalizedString("HistorySecureDocs.RemoteIP"), RemoteIP));
            if (!string.IsNullOrEmpty(UserAgent))
                result.AppendLine(string.Format(History.GetGlobalizedString("HistorySecureDocs.UserAgent"), UserAgent));
            // The result line ends with a newline only when an extended-status line follows, so
            // the text never ends in a line break. TermStat above 20000 is shown less 20000 (20550
            // becomes 550), and a null TermStat formats as empty text.
            if (string.IsNullOrEmpty(ExtendStatus))
                result.Append(string.Format(History.GetGlobalizedString("HistorySecureDocs.Result"), TermStat > 20000 ? TermStat - 20000 : TermStat, CurrentStatus));
            else
                result.AppendLine(string.Format(History.GetGlobalizedString("HistorySecureDocs.Result"), TermStat > 20000 ? TermStat - 20000 : TermStat, CurrentStatus));

            if (!string.IsNullOrEmpty(ExtendStatus))
                result.Append(string.Format(History.GetGlobalizedString("HistorySecureDocs.ExtendStatus"), ExtendStatus));

            return result.ToString();
        }
    }
}
