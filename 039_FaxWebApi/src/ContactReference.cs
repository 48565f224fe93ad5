/*
 * Minimal contact pointer carrying only an id and a name.
 */
namespace Fax.WebApi
{
	public class ContactReference : IId
	{
		public string Id { get; set; }
		public string Name { get; set; }
	}
}
