/*
 * Describes one service entry in the configuration XML. Type names the service key and
 * Implementation names the concrete class to create. The two attributes control deferred creation
 * and the registration name, and the Properties list holds Setter and Adder elements that are
 * applied to the new instance in order.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using Fax.Reflection;

namespace Fax.Applications
{
    [XmlType("Service")]
    [DebuggerDisplay("Type={Type.TypeName}, Implementation={Implementation.TypeName})")]
    public class ApplicationServicesConfigService
    {
        public TypeReference Type { get; set; }

        public TypeReference Implementation { get; set; }

        [XmlAttribute]
        public bool DeferInstantiation { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// The two XmlArrayItem types let one list hold both kinds of modifier, with XmlSerializer
        /// choosing the subclass by element name.
        /// </summary>
        [XmlArray("Properties")]
        [XmlArrayItem(typeof(ApplicationServicesConfigServicePropertySetter))]
        [XmlArrayItem(typeof(ApplicationServicesConfigServicePropertyAdder))]
        public List<ApplicationServicesConfigServicePropertyModifier> PropertyModifiers { get; set; }
    }
}
