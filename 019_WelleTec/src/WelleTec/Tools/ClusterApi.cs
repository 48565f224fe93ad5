/*
 * Reads the Windows cluster service state of a machine through GetNodeClusterState in clusapi.dll.
 * IsCluster reduces that state to a yes or no.
 */
#region Using directives

using System;
using System.Runtime.InteropServices;

#endregion

namespace WelleTec.Tools
{
    [CLSCompliant(false)]
    public class ClusterApi
    {
        //-------------------------------------------------
        #region DllImport
        [DllImport("clusapi.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int GetNodeClusterState(
            string lpszNodeName, ref ClusterState pdwClusterState);
        
        #endregion

        private ClusterApi()
        {
        }

        //-------------------------------------------------
        #region Static

        public static ClusterState GetState(string machine)
        {
            // An empty machine name is sent to the API as null.
            if (machine == String.Empty)
                machine = null;

            ClusterState state = ClusterState.NotInstalled;
            // The return value of the call is not examined, so state keeps its NotInstalled start
            // value unless the call writes it.
            GetNodeClusterState(machine, ref state);

            return state;
        }

        public static bool IsCluster(string machine)
        {
            // True only for Running; every other state, including NotInstalled, gives false.
            return GetState(machine) == ClusterState.Running;
        }

        #endregion

    }
}
