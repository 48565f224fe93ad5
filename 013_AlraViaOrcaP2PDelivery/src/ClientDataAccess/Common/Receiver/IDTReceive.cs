/*
 * Contract for enqueuing a receive activity log passed by reference; returns a string.
 */
using System;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Common.Receiver
{
    public interface IDTReceive
    {
        String EnqueueActivity(ref DTReceive.ActLogReceive myActivityLog);
    }
}
