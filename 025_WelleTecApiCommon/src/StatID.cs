/*
 * StatID names a statistic by module, name and indexer; StatIDValue inherits those fields and adds
 * an object Value, so it can be passed wherever a StatID is expected.
 */
using System;

namespace WelleTec.Api.Common
{
    /// <summary>
    /// Summary description for StatID.
    /// </summary>
    [Serializable]
    public class StatID
    {
        public string ModuleName;
        public string StatisticName;
        public string Indexer;

        public StatID()
        {
        }
    }

    [Serializable]
    public class StatIDValue : StatID
    {
        public object Value;

        public StatIDValue()
        {
        }
    }
}
