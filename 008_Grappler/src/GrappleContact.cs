/*
 * Serializable contact entry that is either a single contact or a group, as IsGroup says. It
 * carries a user id, name, company, fax and phone numbers, sharing and modify flags, and a tag
 * list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Grappler
{
	[DataContract]
	public class GrappleContact
    {
        /// <summary>
        /// Starts Tags as an empty list so tags can be added to a newly built contact without a
        /// null check; the setter can still replace it with null.
        /// </summary>
        public GrappleContact()
        {
            Tags = new List<GrappleTag>();
        }

		[DataMember]
		public string Id
        {
            get; set;
        }

		[DataMember]
		public string UserId
        {
            get; set;
        }

		[DataMember]
		public string Name
        {
            get; set;
        }

		[DataMember]
		public string Company
        {
            get; set;
        }

		[DataMember]
		public string FaxNumber
        {
            get; set;
        }

		[DataMember]
		public string PhoneNumber
        {
            get; set;
        }

		[DataMember]
		public bool IsGroup
        {
            get; set;
        }

		[DataMember]
		public bool IsShared
        {
            get; set;
        }

		[DataMember]
		public bool CanModify
        {
            get; set;
        }

		[DataMember]
		public List<GrappleTag> Tags
        {
            get; set;
        }
    }
}
