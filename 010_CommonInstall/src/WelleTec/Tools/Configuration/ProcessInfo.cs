/*
 * Plain enumerations for process entries that are either applications or services: sort keys,
 * pending operations, kind, run status and the reaction when a collection operation fails.
 */
using System;

using WelleTec.Tools.Service;
using System.ServiceProcess;

namespace WelleTec.Tools.Configuration
{
    public enum PICSortCriteria
    {
        Display,
        Type,
        Exe,
        Publisher,
        StartOrder,
        StopOrder,
        Status,
    }

    public enum ProcessInfoOperation
    {
        None,
        Refresh,
        Stop,
        Start,
    }

    public enum ProcessInfoType
    {
        Application,
        Service,
    }

    public enum ProcessInfoStatus
    {
        /// <summary>
        /// Unknown comes first, so it is the default zero value of any ProcessInfoStatus field.
        /// </summary>
        Unknown,
        Stopped,
        Running,
    }

    public enum ProcessInfoCollectionOperationErrorAction
    {
        None,
        Throw,
        Retry,
    }

}
