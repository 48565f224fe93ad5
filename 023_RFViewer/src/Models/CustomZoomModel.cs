/*
 * When accepted, checks the entered zoom percentage against the 1 to 1000 range and, if it falls
 * outside, shows an out-of-range message and reports the accept as failed.
 */
using System.Threading.Tasks;
using System.Windows;

namespace RFViewer.Models
{
    class CustomZoomModel : Fax.XamlTools.ModelBase
    {
        private const double MaxZoomPercentage = 1000;
        private const double MinZoomPercentage = 1;

        public double ZoomPercentage { get; set; }

        protected override Task<bool> OnAccept()
        {
            bool retval = true;

            // Validate the zoom percentage entered
            if (ZoomPercentage < MinZoomPercentage || ZoomPercentage > MaxZoomPercentage)
            {
                App.Current.ShowMessage(
                    string.Format(Properties.Resources.CustomZoom_OutOfRange_Format, MinZoomPercentage, MaxZoomPercentage),
                    MessageBoxButton.OK,
                    TryGetWindow());
                // A false result reports the entry as rejected; the bounds are inclusive, so 1 and
                // 1000 pass while 0.5 or 1000.1 fail.
                retval = false;
            }
            return Task.FromResult(retval); ;
        }
    }
}
