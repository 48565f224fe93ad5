/*
 * Produces the schedule that a weekly feed refetches every fifteen seconds.
 */
namespace Fax.WorkerContract.Feeds
{
    public interface IWeeklyFedServiceCriteriaFactory
    {
        IWeeklyFedServiceCriteria GetCriteria();
    }
}
