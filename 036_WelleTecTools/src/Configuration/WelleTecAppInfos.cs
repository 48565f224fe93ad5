/*
 * Builds fixed descriptors for five client programs, one per static property, and All gathers them
 * into a collection. Every property read creates a new ApplicationInfo, and every read of All a
 * new collection, so changes a caller makes to a returned object never reach later reads.
 */
using WelleTec.Toolbox.Logging;
using WelleTec.Windows;

namespace WelleTec.Tools.Configuration
{
    // List of WelleTec client applications
    public class WelleTecAppInfos
    {
       
        // List of all applications
        public static ProcessInfoCollection All
        {
            get
            {
                // Items go in FaxUtil, EFM, FaxControl, EDC Monitor, FaxViewer order, which is not
                // the order the properties are declared in.
                ProcessInfoCollection apps = new ProcessInfoCollection
                {
                    WelleTecFaxUtil,
                    WelleTecEFM,
                    WelleTecFaxControl,
                    WelleTecEDCMonitor,
                    WelleTecFaxViewer

                };
                return apps;
            }
        }


        // List of WelleTec client application infos
        public static ApplicationInfo WelleTecFaxUtil
        {
            // The path keeps the %welletec% placeholder unexpanded; only the EDC Monitor entry has
            // a service name, the others pass null.
            get { return new ApplicationInfo("%welletec%\\Client\\fuw32.exe", "WelleTec FaxUtil", "AlraVia", null, 5000, 1000); }
        }
        public static ApplicationInfo WelleTecFaxViewer
        {
            // Uses the same two numbers as FaxUtil (5000, 1000), while the next entries step both
            // by 100.
            get { return new ApplicationInfo("%welletec%\\Client\\RFViewer.exe", "WelleTec FaxViewer", "AlraVia", null, 5000, 1000); }
        }
        public static ApplicationInfo WelleTecEFM
        {
            get { return new ApplicationInfo("%welletec%\\Client\\efm.exe", "WelleTec Enterprise Fax Manager", "AlraVia", null, 5100, 1100); }
        }
    
        public static ApplicationInfo WelleTecFaxControl
        {
            get { return new ApplicationInfo("%welletec%\\Client\\faxctrl.exe", "WelleTec Print Driver (Fax Control)", "AlraVia", null, 5200, 1200); }
        }
        public static ApplicationInfo WelleTecEDCMonitor
        {
            // The verbatim string gives the same single backslashes as the escaped paths, but
            // points to the EDC folder rather than Client.
            get { return new ApplicationInfo(@"%welletec%\EDC\edcmon.exe", "WelleTec EDC Monitor", "AlraVia", "EDCMON", 5300, 1300); }
        }
    }
}
