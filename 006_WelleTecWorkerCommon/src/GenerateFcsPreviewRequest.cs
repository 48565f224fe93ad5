using Fax.Messaging;

namespace WelleTec.WorkerCommon
{
    /// <summary>
    /// Message carrying the path of a cover sheet file whose preview a worker renders.
    /// </summary>
    public class GenerateFcsPreviewRequest : Fax.Messaging.IServerMessage
    {
        /// <summary>
        /// The complete path of fully qualified name of the fsp to preview.
        /// </summary>
        public string CoverSheetFile { get; set; }
    }
}
