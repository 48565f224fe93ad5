using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WelleTec.DocTransport
{
    /// <summary>
    /// Handles the active vm queue
    /// Implements IVmNotifyInfo interface
    /// </summary>
    public class DTVmNotify : IVmNotifyInfo
    {
        #region Queue Constants
        /// <summary>
        /// A plain path with no FormatName prefix, so this queue is always addressed as a local
        /// path on the server in queueInfo.
        /// </summary>
        const string QueueVmNotifyFormat = @"{0}\private$\DocTransport_LocalSend_VMNotify";
        #endregion //Queue Constants

        /// <summary>
        /// queues vm notification information
        /// </summary>
        /// <param name="queueInfo">queue information</param>
        /// <param name="vmNotify">vm notify</param>
        public void EnqueueVmNotify(ref DTQueue.QueueBase queueInfo, DTVmNotify.VmNotify vmNotify)
        {
            // The label holds only a local timestamp; the struct carries no id to match on.
            string messageHeader = "Queuing VM notification @ " + DateTime.Now;

            //don't care about time out
            DTQueue.EnqueueItem<DTVmNotify.VmNotify>(QueueVmNotifyFormat, ref queueInfo, messageHeader, vmNotify, 1);
        }

        /// <summary>
        /// Dequeue vm notify object
        /// </summary>
        /// <param name="queueInfo"></param>
        /// <param name="secondsToWait">0 if no wait, otherwise waits for message for number of seconds</param>
        /// <param name="isAPeek">true to peek at message instead of removing the message</param>
        /// <param name="vmNotify">vm notify information</param>
        public void DequeueVmNotify(DTQueue.QueueBase queueInfo, int secondsToWait, bool isAPeek, ref DTVmNotify.VmNotify vmNotify)
        {
            // With a wait of 0 this checks once without blocking.
            DTQueue.DequeueItem<DTVmNotify.VmNotify>(QueueVmNotifyFormat, queueInfo, secondsToWait, isAPeek, ref vmNotify);
        }

        #region Structure Definition for .NET api32
        /// <summary>
        /// Voice Mail Notify
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct VmNotify
        {
            /// <summary>
            /// Fixed buffers of 128, 22 and 22 characters, laid out in order with Pack = 2; longer
            /// strings are cut short when marshaled, and resizing breaks the unmanaged side.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string Notification;                //User notification
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)]
            public string User;                        //User to notify
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)]
            public string Group;                        //Group to notify
        }
        #endregion //Structure Definition for .NET api32
    }
}
