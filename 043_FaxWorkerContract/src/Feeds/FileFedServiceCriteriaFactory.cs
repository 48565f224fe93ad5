/*
 * Criteria factory that returns the instance given at construction, so each periodic refresh of a
 * file feed gets back that same object.
 */
namespace Fax.WorkerContract.Feeds
{
    public class FileFedServiceCriteriaFactory : IFileFedServiceCriteriaFactory
    {
        private readonly IFileFedServiceCriteria criteria;

        public FileFedServiceCriteriaFactory(IFileFedServiceCriteria criteria)
        {
            this.criteria = criteria;
        }

        public IFileFedServiceCriteria GetCriteria()
        {
            return criteria;
        }
    }
}
