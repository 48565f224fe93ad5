/*
 * Base of the settings types. Unlike Account or Device, Links is not pre-set and starts null.
 */
namespace Fax.WebApi
{
	public abstract class Settings
	{
		protected Settings()
		{
		}

		public Link[] Links { get; set; }
	}
}
