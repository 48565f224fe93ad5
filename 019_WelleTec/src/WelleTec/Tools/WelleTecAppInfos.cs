/*
 * Defines the desktop client applications as ApplicationInfo objects: executable path, display
 * name, publisher, an optional extra name and two numbers. Each getter builds a new object, so
 * changes to a returned object are not seen by later callers. All gathers the four applications
 * into a new collection.
 */
namespace WelleTec.Tools
{
    public class WelleTecAppInfos
    {
        /// <summary>
        /// Collection of all WelleTec applications as a ProcessInfoCollection of ApplicationInfo.
        /// </summary>
        /// <remarks>For a property that knows about other certain object types, use WelleTecProcessInfos class.</remarks>
        public static ProcessInfoCollection All
        {
            get
            {
                // The collection is rebuilt on every read, with fresh ApplicationInfo objects in
                // this fixed order.
                return new ProcessInfoCollection() {
                    WelleTecFaxUtil,
                    WelleTecEFM,
                    WelleTecFaxControl,
                    WelleTecEDCMonitor
                };
            }
        }

        public static ApplicationInfo WelleTecFaxUtil {
            get {
                // The %welletec% prefix in the path is left for ApplicationInfo or its callers to
                // expand; nothing here resolves it.
                return new ApplicationInfo(@"%welletec%\Client\fuw32.exe", "WelleTec FaxUtil", "Lorvidex", null, 5000, 1000);
            }
        }

        public static ApplicationInfo WelleTecEFM
        {
            get
            {
                return new ApplicationInfo(@"%welletec%\Client\efm.exe", "WelleTec Enterprise Fax Manager", "Lorvidex", null, 5100, 1100);
            }
        }

        public static ApplicationInfo WelleTecFaxControl
        {
            get
            {
                return new ApplicationInfo(@"%welletec%\Client\faxctrl.exe", "WelleTec Print Driver (Fax Control)", "Lorvidex", null, 5200, 1200);
            }
        }

        public static ApplicationInfo WelleTecEDCMonitor
        {
            get
            {
                // The only application here given a non-null fourth argument.
                return new ApplicationInfo(@"%welletec%\EDC\edcmon.exe", "WelleTec EDC Monitor", "Lorvidex", "EDCMON", 5300, 1300);
            }
        }    
    }
}
