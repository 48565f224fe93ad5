/*
 * Produces the criteria that a file feed refetches on its interval.
 */
namespace Fax.WorkerContract.Feeds
{
    public interface IFileFedServiceCriteriaFactory
    {
        IFileFedServiceCriteria GetCriteria();
    }
}
