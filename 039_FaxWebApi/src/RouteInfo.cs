/*
 * Ties a number and an optional line to a user; Line is null when no line is given.
 */
namespace Fax.WebApi
{
    public class RouteInfo : IId
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public int? Line { get; set; }
        public string Number { get; set; }
    }
}
