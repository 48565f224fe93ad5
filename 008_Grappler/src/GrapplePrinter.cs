using System.Runtime.Serialization;

namespace Grappler
{
    /// <summary>
    /// Printer objects represent a physical/logical printer on the WelleTec server.
    /// </summary>
    [DataContract]
    public class GrapplePrinter
    {
        [DataMember]
        public string Id {get; set;}

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Local, Group, or Comtact ID for the owner of the given printer.
        /// </summary>
        [DataMember]
        public string OwnerId { get; set; }
    }
}
