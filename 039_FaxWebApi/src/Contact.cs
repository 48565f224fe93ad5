/*
 * Models an address-book entry that is either a single contact or a group, with value equality
 * whose fields depend on the kind. A group compares Name and UserId. A contact compares Name,
 * FaxNumber, Company and PhoneNumber. Id, Tags, Links and the flag properties never affect
 * equality or the hash. The constructor gives Tags and Links non-null empty values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Fax.WebApi
{
    [DebuggerDisplay("Id={Id}, UserId={UserId}, Name={Name}, IsGroup={IsGroup}")]
    public class Contact:IId
    {
        public Contact() 
        {
            // Tags starts as an empty list and Links as a zero-length array, so both can be
            // enumerated at once; the string properties start null.
            Tags = new List<Tag>();
            Links = new Link[0];
        }

        public string Id { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Company { get; set; }
        public string FaxNumber { get; set; }
        public string PhoneNumber { get; set; }
        public List<Tag> Tags { get; set; }
        public bool IsGroup { get; set; }
        public bool IsShared { get; set; }
        public bool IsSharedModifiable { get; set; }
        public bool CanModify { get; set; }
        public Link[] Links { get; set; }
        /// <summary>
        /// The hash XORs the same fields that GroupEquals or ContactEquals compare, with a null
        /// field adding 0, so equal entries get equal hashes; for example, a group with Name and
        /// UserId both null hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (IsGroup)
            {
                return (Name != null ? Name.GetHashCode() : 0) ^ (UserId != null ? UserId.GetHashCode() : 0);
            }
            else
            {
                return (Name != null ? Name.GetHashCode() : 0) ^
                       (FaxNumber != null ? FaxNumber.GetHashCode() : 0) ^ 
                       (Company != null ? Company.GetHashCode() : 0) ^
                       (PhoneNumber != null ? PhoneNumber.GetHashCode() : 0);
            }
        }
        public override bool Equals(object obj)
        {
            var other = obj as Contact;
            if (other == null)
                return false;
            // This instance's IsGroup picks which comparison runs; Tags, Links and Id are never
            // compared.
            return IsGroup ? GroupEquals(other) : ContactEquals(other);
        }
        private bool GroupEquals(Contact other)
        {
            // A field passes when both values are null, or when both are non-null and
            // string.Equals matches them ordinally and case-sensitively; any other case returns
            // false at once.
            if (Name == null)
            {
                if (other.Name != null)
                    return false;
            }
            else if (other.Name == null || !Name.Equals(other.Name))
            {
                return false;
            }

            if (UserId == null)
            {
                if (other.UserId != null)
                    return false;
            }
            else if (other.UserId == null || !UserId.Equals(other.UserId))
            {
                return false;
            }
            return true;
        }
        private bool ContactEquals(Contact other)
        {
            if (Name == null)
            {
                if (other.Name != null)
                    return false;
            }
            else if (other.Name == null || !Name.Equals(other.Name))
            {
                return false;
            }

            // FaxNumber, Company and PhoneNumber are checked in the same null-aware way, and the
            // first mismatch ends the comparison.
            if (FaxNumber == null)
            {
                if (other.FaxNumber != null)
                    return false;
            }
            else if (other.FaxNumber == null || !FaxNumber.Equals(other.FaxNumber))
            {
                return false;
            }

            if (Company == null)
            {
                if (other.Company != null)
                    return false;
            }
            else if (other.Company == null || !Company.Equals(other.Company))
            {
                return false;
            }

            if (PhoneNumber == null)
            {
                if (other.PhoneNumber != null)
                    return false;
            }
            else if (other.PhoneNumber == null || !PhoneNumber.Equals(other.PhoneNumber))
            {
                return false;
            }
            return true;
        }
    }
}
