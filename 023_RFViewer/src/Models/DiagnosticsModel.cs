using Fax.XamlTools;

namespace RFViewer.Models
{
    /// <summary>Model of the <see cref="DiagnosticsWindow"/>: the command line the viewer was started with.</summary>
    public class DiagnosticsModel : ModelBase
    {
        public string CommandLine { get; set; }
    }
}
