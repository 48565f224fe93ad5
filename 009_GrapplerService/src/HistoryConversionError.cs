using System;
using System.Text;

namespace GrapplerService
{
    /// <summary>
    /// Conversion error entry of a document history; ToString needs History to be set.
    /// </summary>
    public class HistoryConversionError
    {
        public string ConvType { get; set; }
        public Nullable<long> Error1 { get; set; }
        public Nullable<long> Error2 { get; set; }
        public string ErrorMsg { get; set; }
        public int handle { get; set; }
        public string ErrorMsgCont { get; set; }
    
        public virtual History History { get; set; }

        /// <summary>
        /// Simulate WelleTec Entry in the History table. Easy for creating WelleTec
        /// style histories, unit tests and for demos.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder().AppendLine(History.GetGlobalizedString("HistoryConversionError.Title"));
            // A null or empty ErrorMsg prints only the title.
            if(!string.IsNullOrEmpty(ErrorMsg))
                result.Append("\t" + ErrorMsg);
            return result.ToString();
        }
    }
}
