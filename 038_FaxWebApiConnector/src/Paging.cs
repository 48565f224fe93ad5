/*
 * Holds optional skip and take counts that cannot change after construction; null means no limit,
 * and HasValue is true when either count is set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fax.WebApi.Connector
{
    public class Paging
    {
        public Paging()
            : this(skip: null, take: null)
        {
        }

        public Paging(int? skip, int? take)
        {
            Skip = skip;
            Take = take;
        }

        public bool HasValue
        {
            get { return (Skip != null || Take != null); }
        }

        public int? Skip
        {
            get;
            private set;
        }

        public int? Take
        {
            get;
            private set;
        }

        /// <summary>
        /// Skip runs before Take, so Skip 10 and Take 5 yield items 10 to 14, counted from zero.
        /// The result is a deferred LINQ query; with neither count set, the input comes back
        /// unchanged.
        /// </summary>
        public IEnumerable<T> Apply<T>(IEnumerable<T> enumerable)
        {
            if (Skip != null)
            {
                enumerable = enumerable.Skip(Skip.Value);
            }
            if (Take != null)
            {
                enumerable = enumerable.Take(Take.Value);
            }
            return enumerable;
        }
    }
}
