namespace Fax.WebApi
{
	/// <summary>
	/// Links starts empty. Member may be null when only MemberId is given.
	/// </summary>
	public class ContactGroupMembership : IId
	{
		public ContactGroupMembership()
		{
			// pre-initialize properties that are guaranteed set by the server
			// so that they can be used immediately by clients without checking for null
			// (idea is to avoid null checks in client views)
			Links = new Link[0];
		}

		public string Id { get; set; }
		public string GroupId { get; set; }
		public string MemberId { get; set; }
		public Contact Member { get; set; }

		public Link[] Links { get; set; }
	}
}
