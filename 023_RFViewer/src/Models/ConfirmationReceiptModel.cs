using Fax.Text;
using Fax.XamlTools;

namespace RFViewer.Models
{
    /// <summary>
    /// The confirmation receipt of a sent or received fax, shown in the <see cref="ConfirmationReceiptWindow"/>
    /// when the command line carries receipt data. No sender of the viewer's command line is in the checkout,
    /// so the switches that carry the receipt are unknown: none is read, and no receipt is loaded.
    /// </summary>
    public class ConfirmationReceiptModel : ModelBase
    {
        public string DocumentName { get; set; }

        public bool ReceiptDataLoaded { get; private set; }

        public void ProcessCommandLine(CommandLineBuilder cmdLine)
        {
        }

        /// <summary>Deletes the receipt's files (-deleteOnExit); there are none while no receipt is loaded.</summary>
        public void DeleteFiles()
        {
        }
    }
}
