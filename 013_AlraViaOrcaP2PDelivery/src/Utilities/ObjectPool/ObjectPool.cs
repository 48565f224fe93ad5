/*
 * Keeps reusable objects, each made and held by a support object, grouped by the string they were
 * made from. CreateObject drops disposed supports and, under one lock, claims an idle support with
 * the same ParameterOne; failing that it builds a new one outside the lock and adds it already in
 * use. ReleaseObject marks the support idle again, and DisposeAll empties the pool and terminates
 * every support. Each pair of type arguments has its own static list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlraVia.Orca.P2PDelivery.Utilities.ObjectPool
{
    /// <summary>
    /// Base of the pool support objects: holds the pooled instance and the parameters it was made from.
    /// Derived classes build the instance in OnInitialize.
    /// </summary>
    public abstract class ObjectPoolSupport<T> : IPoolSupport<T>
    {
        /// <summary>Key of the first parameter in Parameters and ObjectParameters.</summary>
        public static readonly string ParameterOne = "ParameterOne";

        protected T baseInstance;
        private ObjectPoolSupportState _state;

        /// <summary>
        /// Raised synchronously on every State assignment, even to the same value; when
        /// CreateObject or ReleaseObject change the state, handlers run while the pool lock is
        /// held.
        /// </summary>
        public event ObjectPoolSupportStateChangeDelegate<T> ObjectPoolSupportStateChangeEventHandler;

        public ObjectPoolSupportState State
        {
            get { return _state; }
            set
            {
                _state = value;
                ObjectPoolSupportStateChangeEventHandler?.Invoke(this, value);
            }
        }

        public T PooledObject { get { return baseInstance; } }
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, object> ObjectParameters { get; set; } = new Dictionary<string, object>();
        public Dictionary<string, object> PoolSuportObjects { get; set; } = new Dictionary<string, object>();
        public DateTime LastAccessedTime { get; set; }

        public T Instance()
        {
            LastAccessedTime = DateTime.Now;
            return baseInstance;
        }

        /// <summary>
        /// If OnInitialize throws, CreateObject has not yet added the support, so it is dropped and
        /// the exception reaches the caller.
        /// </summary>
        public void Initialize()
        {
            OnInitialize();
            State = ObjectPoolSupportState.Created;
        }

        public void Terminate()
        {
            OnTerminate();
        }

        public bool IsPoolObjectEqual(T pooledObjet)
        {
            return ReferenceEquals(baseInstance, pooledObjet);
        }

        public abstract void OnInitialize();

        public abstract void OnTerminate();

        /// <summary>
        /// Applies the parameters again when a pooled object is handed out once more.
        /// </summary>
        public virtual void ExecuteObjectParameters()
        {
        }

        public virtual void Dispose()
        {
            State = ObjectPoolSupportState.ErrorOrDispose;
        }
    }

    /// <summary>
    /// Pool of objects of type TSource, each built and kept by a TSupport object, keyed by the parameters they
    /// were built from. An object comes out with CreateObject and goes back with ReleaseObject.
    /// </summary>
    public class ObjectPool<TSource, TSupport> where TSupport : ObjectPoolSupport<TSource>, new()
    {
        private static readonly List<TSupport> pool = new List<TSupport>();

        /// <summary>
        /// objectParameterOne is stored only when a new support is built; a reused support keeps
        /// the object it was made with.
        /// </summary>
        public static TSource CreateObject(string parameterOne, object objectParameterOne = null)
        {
            TSupport support;
            lock (pool)
            {
                pool.RemoveAll(s => s.State == ObjectPoolSupportState.ErrorOrDispose);
                support = pool.FirstOrDefault(s => s.State == ObjectPoolSupportState.NotInUse
                                                   && s.Parameters[ObjectPoolSupport<TSource>.ParameterOne] == parameterOne);
                if (support != null)
                {
                    support.State = ObjectPoolSupportState.InUse;
                }
            }

            // For example, two CreateObject("A") calls with no release build two supports; after
            // one is released, a third call reuses it and runs ExecuteObjectParameters.
            if (support != null)
            {
                support.ExecuteObjectParameters();
            }
            else
            {
                // Built outside the lock, so two callers that both miss at once may each build a
                // support for the same parameter.
                support = new TSupport();
                support.Parameters[ObjectPoolSupport<TSource>.ParameterOne] = parameterOne;
                if (objectParameterOne != null)
                    support.ObjectParameters[ObjectPoolSupport<TSource>.ParameterOne] = objectParameterOne;
                support.Initialize();
                // Marked in use before it joins the list, so no other caller can find it idle.
                support.State = ObjectPoolSupportState.InUse;
                lock (pool)
                    pool.Add(support);
            }
            return support.Instance();
        }

        /// <summary>
        /// Matching is by reference; null, or an object this pool did not hand out, changes
        /// nothing.
        /// </summary>
        public static void ReleaseObject(TSource pooledObject)
        {
            if (pooledObject == null)
                return;
            lock (pool)
            {
                foreach (TSupport support in pool.Where(s => s.IsPoolObjectEqual(pooledObject) && s.State == ObjectPoolSupportState.InUse))
                    support.State = ObjectPoolSupportState.NotInUse;
            }
        }

        /// <summary>
        /// Supports still held by callers are terminated too, and a later ReleaseObject for them
        /// finds nothing; as they have already left the list, a Terminate that throws leaves the
        /// rest neither terminated nor disposed.
        /// </summary>
        public static void DisposeAll()
        {
            List<TSupport> all;
            lock (pool)
            {
                all = new List<TSupport>(pool);
                pool.Clear();
            }
            foreach (TSupport support in all)
            {
                support.Terminate();
                support.Dispose();
            }
        }
    }
}
