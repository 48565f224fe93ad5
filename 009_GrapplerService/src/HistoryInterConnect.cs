/*
 * Formats an interconnect history entry as a localized title followed by one of three messages,
 * chosen from Flags and then Error.
 */
using System;
using System.Text;

namespace GrapplerService
{
    public class HistoryInterConnect
    {
        /// <summary>
        /// This is bit 0 of Flags. When it is set, the FromMessage text is used whatever Error
        /// holds.
        /// </summary>
        private const long HISTXROUTEFLAGS_SENTTOSERVER = 0x00000001;
        
        public Nullable<long> Flags { get; set; }
        public string FromServer { get; set; } 
        public string Msg { get; set; }
        public int handle { get; set; }
    
        public virtual History History { get; set; }
        public Nullable<long> Error { get; set; }

        /// <summary>
        /// Simulate WelleTec Entry in the History table. Easy for creating WelleTec
        /// style histories, unit tests and for demos.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder().AppendLine(History.GetGlobalizedString("HistoryInterConnect.Title"));
            // A null Flags makes the lifted & give null, which does not equal the constant, so the
            // Error check runs. A null Error does not equal 0, so it falls through to the error
            // message. For example, Flags 3 has bit 0 set and takes the first branch. Only the
            // ToMessage branch ends with a newline.
            if ((Flags & HISTXROUTEFLAGS_SENTTOSERVER) == HISTXROUTEFLAGS_SENTTOSERVER)
                result.Append(String.Format(History.GetGlobalizedString("HistoryInterConnect.FromMessage"),FromServer)); 
            else if (Error == 0) 
                result.AppendLine(String.Format(History.GetGlobalizedString("HistoryInterConnect.ToMessage"),FromServer)); 
            else 
                result.Append(String.Format(History.GetGlobalizedString("HistoryInterConnect.ErrorMessage"),Error,FromServer)); 
            return result.ToString();
        }
    }
}
