/*
 * Pairs a time zone Id with its display name; it defines no equality override.
 */
namespace Fax.WebApi
{
    public class TimeZoneDescriptor
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }
}
