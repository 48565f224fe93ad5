/*
 * Contract for dequeuing a receive-response activity log by reference; returns a nullable Boolean.
 */
using System;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Common.Receiver
{
    public interface IDTReceiveResponse
    {
        Boolean? DequeueActivity(ref DTReceiveResponse.ActLogReceiveResponse myActivityLog);
    }
}
