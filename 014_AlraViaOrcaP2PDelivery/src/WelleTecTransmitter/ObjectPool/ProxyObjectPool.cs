using System.ServiceModel;
using AlraVia.Orca.P2PDelivery.Utilities.ObjectPool;

namespace AlraVia.Orca.P2PDelivery.WelleTecTransmitter.ObjectPool
{
    /// <summary>
    /// Object pool of communication proxies.
    /// </summary>
    public class ProxyObjectPool<TSource>
        : ObjectPool<TSource, ProxyObjectPoolSupport<TSource>>
        where TSource : ICommunicationObject, new()
    {
        
    }
}
