/*
 * Produces the interval settings that a periodic feed refetches every fifteen seconds.
 */
namespace Fax.WorkerContract.Feeds
{
    public interface IPeriodicallyFedServiceCriteriaFactory
    {
        IPeriodicallyFedServiceCriteria GetCriteria();
    }
}
