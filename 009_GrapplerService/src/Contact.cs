/*
 * Holds an address-book entry with name, company, postal address, fax, voice, mobile and email
 * numbers, notes, billing info and flags. It also carries a User navigation property and a
 * collection of DistributionList rows.
 */
using System;
using System.Collections.Generic;

namespace GrapplerService
{
    public class Contact
    {
        /// <summary>
        /// DistributionLists starts as an empty set, so callers can add to it without a null check.
        /// Because DistributionList does not override equality, the same instance added twice is
        /// kept once.
        /// </summary>
        public Contact()
        {
            this.DistributionLists = new HashSet<DistributionList>();
        }

        public int handle { get; set; }
        public int OwnerHandle { get; set; }
        public string ID { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string PrimaryFax { get; set; }
        public string SecondaryFax { get; set; }
        public string PrimaryVoice { get; set; }
        public string SecondaryVoice { get; set; }
        public string MobilePhone { get; set; }
        public string EmailAddress { get; set; }
        public string Notes { get; set; }
        public string BillInfo1 { get; set; }
        public string BillInfo2 { get; set; }
        public System.Nullable<long> Flags { get; set; }
        public string SecureCSID { get; set; }
        public System.Nullable<System.Guid> ObjectGuid { get; set; }
    
        public virtual User User { get; set; }
        public virtual ICollection<DistributionList> DistributionLists { get; set; }
    }
}
