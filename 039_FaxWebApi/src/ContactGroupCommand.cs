/*
 * Request to change the membership of one contact group. GroupId names the group, and the
 * constructor starts both id lists empty so adds and removes can be appended without null checks.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
	public class ContactGroupCommand : IId
	{
        public ContactGroupCommand()
        {
            AddContactIds = new List<string>();
            RemoveContactIds = new List<string>();
        }

        public string Id { get; set; }

        public string GroupId { get; set; }

        public List<string> AddContactIds { get; set; }

        public List<string> RemoveContactIds { get; set; }
	}
}
