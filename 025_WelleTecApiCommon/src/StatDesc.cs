/*
 * Describes one statistic by module and name; MinValue and MaxValue start at the full int range
 * and Expiration at Int32.MaxValue until a caller assigns them.
 */
using System;

namespace WelleTec.Api.Common
{
    /// <summary>
    /// Summary description for StatDesc.
    /// </summary>
    [Serializable]
    public class StatDesc
    {
        public string ModuleName;
        public string StatisticName;
        public string IndexingFormat;
        public bool RequiresAdmin;
        public int Expiration = Int32.MaxValue;
        public int MinValue = Int32.MinValue;
        public int MaxValue = Int32.MaxValue;

        public StatDesc()
        {
        }
    }
}
