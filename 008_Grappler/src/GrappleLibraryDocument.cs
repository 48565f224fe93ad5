/*
 * Serializable library document entry. It holds a description, page count, file name, three usage
 * flags, catalog membership with a password, and an activation and expiration date.
 */
using System;
using System.Runtime.Serialization;

namespace Grappler
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class GrappleLibraryDocument
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int Pages { get; set; }

        [DataMember]
        public string Filename { get; set; }

        [DataMember]
        public bool CanUseFromLan { get; set; }

        [DataMember]
        public bool CanUseFromWeb { get; set; }

        [DataMember]
        public bool CanUseFromFod { get; set; }

        [DataMember]
        public bool IsInCatalog { get; set; }

        [DataMember]
        public string CatalogPassword { get; set; }

        /// <summary>
        /// Both dates are non-nullable, so an unset value reads as DateTime.MinValue; nothing here
        /// checks that Activation comes before Expiration.
        /// </summary>
        [DataMember]
        public DateTime Activation { get; set; }

        [DataMember]
        public DateTime Expiration { get; set; }
    }
}
