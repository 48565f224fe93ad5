using System;
using System.Text;

namespace GrapplerService
{
    /// <summary>
    /// File routing entry of a document history; ToString needs History to be set.
    /// </summary>
    public class HistoryFileRouted
    {
        public Nullable<long> Flags { get; set; }
        public Nullable<long> Error { get; set; }
        public string RoutePath { get; set; }
        public int handle { get; set; }
    
        public virtual History History { get; set; }

        /// <summary>
        /// Simulate WelleTec Entry in the History table. Easy for creating WelleTec
        /// style histories, unit tests and for demos.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder().AppendLine(History.GetGlobalizedString("HistoryFileRouted.Title"));
            // A null Error does not equal 0, so a missing error code takes the error branch.
            if (Error == 0)
                result.Append(String.Format(History.GetGlobalizedString("HistoryFileRouted.FileRouteOK"), RoutePath));
            else
                result.Append(String.Format(History.GetGlobalizedString("HistoryFileRouted.FileRouteERROR"),Error,RoutePath));  
            return result.ToString();
        }
    }
}
