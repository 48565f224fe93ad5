/*
 * Holds a module's configuration instance and its first, last and next pulse times, with the Guid
 * starting at Guid.Empty and every pulse time at DateTime.MinValue until assigned.
 */
using System;

namespace WelleTec.Api.Common
{
    /// <summary>
    /// Summary description for StatLife.
    /// </summary>
    [Serializable]
    public class StatLife
    {
        public string ModuleName;
        public string ConfigurationInstance;
        public Guid Instance = Guid.Empty;
        public DateTime FirstPulse = DateTime.MinValue;
        public DateTime LastPulse = DateTime.MinValue;
        public DateTime NextPulse = DateTime.MinValue;

        public StatLife()
        {
        }
    }
}
