/*
 * Combines every service instance on the local machine with the client applications into one new
 * collection.
 */
using System.Linq;

namespace WelleTec.Tools
{
    public class WelleTecProcessInfos
    {
        public static ProcessInfoCollection All
        {
            get {
                // The default constructor targets the local machine. The applications from
                // WelleTecAppInfos.All are then added to the new service collection.
                var serviceInfos = new WelleTecServiceInfos();
                var all = serviceInfos.All;
                all.Add(WelleTecAppInfos.All);
                return all;
            }
        }
    }
}
