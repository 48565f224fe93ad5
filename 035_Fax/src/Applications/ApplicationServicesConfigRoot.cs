/*
 * Root object that XmlSerializer reads from and writes to the application-services XML file.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fax.Reflection;

namespace Fax.Applications
{
    [XmlRoot("ApplicationServices")]
    public class ApplicationServicesConfigRoot
    {
        public ApplicationServicesConfigRoot()
        {
            // Starts as an empty list, so a file with no Services element loads as zero services
            // rather than null.
            Services = new List<ApplicationServicesConfigService>();
        }

        [XmlArray("Services")]
        public List<ApplicationServicesConfigService> Services { get; set; }
    }
}
