/*
 * Declares four callbacks: Loaded, Saved, Created and Deleted.
 */
namespace Fax.Storage
{
    public interface IStorageAware
    {
        void Loaded();
        void Saved();
        void Created();
        void Deleted();
    }
}
