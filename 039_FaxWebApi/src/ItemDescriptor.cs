/*
 * A Value paired with a Description; used for folder sort options and import target columns.
 */
namespace Fax.WebApi
{
	public class ItemDescriptor
	{
		public string Description { get; set; }
		public string Value { get; set; }
	}
}
