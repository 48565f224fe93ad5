/*
 * Lists the client applications, each built as a new ApplicationInfo from an executable path, a
 * display name, a publisher, a fourth argument that is null for all but one entry, and two
 * numbers. Every property read creates new objects, so callers can change what they receive
 * without affecting later reads.
 */
namespace WelleTec.Tools.Configuration
{
    /// <summary>
    /// Desktop client applications of the product. %welletec% in each path is left unexpanded here.
    /// </summary>
    public class WelleTecAppInfos
    {
        /// <summary>
        /// Entries are in initializer order, which does not follow their numbers; the viewer reuses
        /// the same pair of numbers as the first entry.
        /// </summary>
        public static ProcessInfoCollection All
        {
            get
            {
                ProcessInfoCollection infos = new ProcessInfoCollection(){ WelleTecFaxUtil, WelleTecEFM, WelleTecFaxControl, WelleTecEDCMonitor, WelleTecFaxViewer };
                return infos;
            }
        }

        public static ApplicationInfo WelleTecFaxUtil
        {
            get
            {
                return new ApplicationInfo(@"%welletec%\Client\fuw32.exe", "WelleTec FaxUtil", "AlraVia", null, 5000, 1000);
            }
        }

        public static ApplicationInfo WelleTecFaxViewer
        {
            get
            {
                return new ApplicationInfo(@"%welletec%\Client\RFViewer.exe", "WelleTec FaxViewer", "AlraVia", null, 5000, 1000);
            }
        }

        public static ApplicationInfo WelleTecEFM
        {
            get
            {
                return new ApplicationInfo(@"%welletec%\Client\efm.exe", "WelleTec Enterprise Fax Manager", "AlraVia", null, 5100, 1100);
            }
        }

        public static ApplicationInfo WelleTecFaxControl
        {
            get
            {
                return new ApplicationInfo(@"%welletec%\Client\faxctrl.exe", "WelleTec Print Driver (Fax Control)", "AlraVia", null, 5200, 1200);
            }
        }

        public static ApplicationInfo WelleTecEDCMonitor
        {
            get
            {
                // The only entry outside the Client folder and the only one with a non-null fourth
                // argument.
                return new ApplicationInfo(@"%welletec%\EDC\edcmon.exe", "WelleTec EDC Monitor", "AlraVia", "EDCMON", 5300, 1300);
            }
        }
    }
}
