/*
 * One read-write Version property that implementing types expose for callers to get and set.
 */
namespace CommonInstall.Tasks
{
    using CommonInstall;
    using Fax.Configuration;

    using System;


    public interface IAccumulatedMinimumVersion
    {
        Version AccumulatedMinimumVersion { get; set; }
    }
}
