using System;
using System.Collections.Generic;
using System.Linq;

namespace AlraVia.Orca.P2PDelivery.Utilities.ObjectPool
{
    /// <summary>
    /// Delegate raised when the state of a pool support object changes
    /// </summary>
    public delegate void ObjectPoolSupportStateChangeDelegate<TSource>(IPoolSupport<TSource> poolSupport, ObjectPoolSupportState poolSupportState);

    /// <summary>
    /// Enumerated type to specify state of the Pool Support object
    /// </summary>
    public enum ObjectPoolSupportState { Created, InUse, NotInUse, ErrorOrDispose, NotOperational }

    /// <summary>
    /// IPoolSupport Interface
    /// </summary>
    public interface IPoolSupport<T> : IDisposable
    {
        /// <summary>
        /// ObjectPool support state change event
        /// </summary>
        event ObjectPoolSupportStateChangeDelegate<T> ObjectPoolSupportStateChangeEventHandler;

        /// <summary>
        /// ObjectPool support state attribute
        /// </summary>
        ObjectPoolSupportState State { get; set; }

        /// <summary>
        /// Pooled object
        /// </summary>
        T PooledObject { get; }

        /// <summary>
        /// Parameters attribute
        /// </summary>
        Dictionary<string, string> Parameters { get; set; }

        /// <summary>
        /// Object parameters attribute
        /// </summary>
        Dictionary<string, object> ObjectParameters { get; set; }

        /// <summary>
        /// Pool support object attribute
        /// </summary>
        Dictionary<string, object> PoolSuportObjects { get; set; }

        /// <summary>
        /// LastAccessed attribute
        /// </summary>
        DateTime LastAccessedTime { get; set; }

        /// <summary>
        /// This function can be used to retrieve object from the pool
        /// </summary>
        T Instance();

        /// <summary>
        /// This function to initialize the pool support object
        /// </summary>
        void Initialize();

        /// <summary>
        /// This function to destruct the pool support object
        /// </summary>
        void Terminate();

        /// <summary>
        /// This function to verify whether the passed object is same as the pool object or not
        /// </summary>
        bool IsPoolObjectEqual(T pooledObjet);
    }
}
