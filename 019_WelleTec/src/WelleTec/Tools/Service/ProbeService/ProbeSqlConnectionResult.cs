/*
 * A ProbeResult subtype for SQL connection probes. It adds no data and passes each constructor
 * straight to the base, so its type alone marks the kind of probe in serialized results.
 */
using System;
using WelleTec.Tools.Text;

namespace WelleTec.Tools.Service.ProbeService
{
    [Serializable]
    public class ProbeSqlConnectionResult : ProbeResult
    {
        public ProbeSqlConnectionResult(Type prober, ProbeResultCondition condition, string result)
            : base(prober, condition, result)
        { }

        public ProbeSqlConnectionResult(Type prober, ProbeResultCondition condition, Exception result)
            : base(prober, condition, result)
        { }

        public ProbeSqlConnectionResult(Type prober, Exception result)
            : base(prober, result)
        { }

        protected ProbeSqlConnectionResult()
        { }
    }
}
