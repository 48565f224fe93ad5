/*
 * Serializable billing code record with an id, two free-text info fields, a description and a
 * 64-bit Flags value whose bits are not interpreted here.
 */
using System;
using System.Runtime.Serialization;

namespace Grappler
{
    [System.Runtime.Serialization.DataContractAttribute()]
    public class GrappleBillingCode
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string BillInfo1 { get; set; }

        [DataMember]
        public string BillInfo2 { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public long Flags { get; set; }
    }
}
