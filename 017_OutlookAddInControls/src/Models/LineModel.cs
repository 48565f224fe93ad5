/*
 * A rectangle model whose Top and Left always read 0, whatever the base class holds.
 */
using Fax.Localization;
using Fax.XamlTools;

namespace OutlookAddInControls.Models
{
    public class LineModel : RectangleModel
    {
        public override double Top { get { return 0; } }
        public override double Left { get { return 0; } }
    }
}
