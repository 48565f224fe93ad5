/*
 * Declares string serialization, typed deserialization with extra known types, and cloning, each
 * taking an optional Type.
 */
using System;

namespace Fax.Storage
{
    public interface ISerialize
    {
        string Serialize(object instance, Type type = null);
        T Deserialize<T>(string data, Type type = null, params Type[] knownTypes);
        T Clone<T>(T original, Type type = null);
    }
}
