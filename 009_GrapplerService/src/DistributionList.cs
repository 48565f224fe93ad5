/*
 * Holds one distribution-list entry that joins a list handle to an item handle, with a contact
 * type, an optional extension and a Contact navigation property.
 */
namespace GrapplerService
{
    public class DistributionList
    {
        public int ID { get; set; }
        public int ItemHandle { get; set; }
        public int ListHandle { get; set; }
        public string ContactType { get; set; }
        public System.Nullable<int> Extension { get; set; }
        public virtual Contact Contact { get; set; }
    }
}
