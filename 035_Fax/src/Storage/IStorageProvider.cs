/*
 * Declares load, create, save and delete of instances by Type or generic T, plus a CanLoad flag.
 */
using System;

namespace Fax.Storage
{
    public interface IStorageProvider
    {
        Boolean CanLoad { get; }
        object Load(Type type);
        T Load<T>();
        void Save(Object instance);
        object Create(Type type);
        T Create<T>();
        void Delete(Object instance);
    }
}
