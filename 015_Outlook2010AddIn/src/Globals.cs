namespace Outlook2010AddIn
{
    using System.Collections.Generic;
    using Microsoft.Office.Tools.Outlook;
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// The add-in's globals (as VSTO generates them): the running add-in and the form regions shown in each inspector.
    /// </summary>
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static ThisFormRegionCollection FormRegions { get; } = new ThisFormRegionCollection();
    }

    /// <summary>The form regions of each open inspector; a region leaves when its inspector closes.</summary>
    internal sealed class ThisFormRegionCollection
    {
        private readonly Dictionary<Outlook.Inspector, List<IFormRegion>> regions = new Dictionary<Outlook.Inspector, List<IFormRegion>>();

        internal WindowFormRegionCollection this[Outlook.Inspector inspector]
        {
            get
            {
                List<IFormRegion> list;
                return new WindowFormRegionCollection(this.regions.TryGetValue(inspector, out list) ? list : new List<IFormRegion>());
            }
        }

        internal void Add(FormRegionBase region)
        {
            List<IFormRegion> list;
            if (!this.regions.TryGetValue(region.Inspector, out list))
                this.regions[region.Inspector] = list = new List<IFormRegion>();
            list.Add(region);
            region.FormRegionClosed += (s, e) => this.regions.Remove(region.Inspector);
        }
    }
}
