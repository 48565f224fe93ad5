/*
 * Pairs a label with the value it sorts by; both properties start null.
 */
namespace Fax.WebApi
{
    public class SortOption
    {
        public string label { get; set; }
        public string value { get; set; }
    }
}
