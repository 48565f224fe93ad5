/*
 * Pairs a printer Id with its Name; both start null.
 */
namespace Fax.WebApi
{
    public class Printer : IId
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
