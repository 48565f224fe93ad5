/*
 * Lists the available cultures and time zones with a default of each. CultureDescriptor gives a
 * culture's name, native name and whether users may pick it.
 */
namespace Fax.WebApi
{
	public class LocaleInfo : Settings
	{
		public CultureDescriptor[] Cultures { get; set; }
		public TimeZoneDescriptor[] TimeZones { get; set; }

		public TimeZoneDescriptor DefaultTimeZone { get; set; }
		public CultureDescriptor DefaultCulture { get; set; }
	}

	public class CultureDescriptor
	{
		public string CultureName { get; set; }
		public string NativeName { get; set; }
		public bool IsUserSelectable { get; set; }
	}
}
