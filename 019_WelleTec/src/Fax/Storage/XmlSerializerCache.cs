/*
 * Reuses XmlSerializer instances built with extra types, keyed by the main type together with the
 * set of extra types, under a reader-writer lock. Calls without extra types get a new serializer
 * from the single-type constructor each time, and the framework already caches that constructor
 * internally. The extra-types constructor is not cached that way, so this cache avoids generating
 * serializer code on every call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;

namespace Fax.Storage
{
    public class XmlSerializerCache
    {
        private static readonly XmlSerializerCache DefaultCache = new XmlSerializerCache();

        public static XmlSerializerCache Default { get { return DefaultCache; } }

        private readonly Dictionary<SerializerKey, XmlSerializer> serializers = new Dictionary<SerializerKey, XmlSerializer>();
        private readonly ReaderWriterLockSlim serializersLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        private class SerializerKey : IEquatable<SerializerKey>
        {
            public Type MainType { get; set; }
            public Type[] ExtraTypes { get; set; }

            #region IEquatable<SerializerKey> Members

            /// <summary>
            /// The Dictionary's default comparer uses this IEquatable method, so keys match when
            /// their main types are equal and their extra types hold the same members in any order.
            /// </summary>
            public bool Equals(SerializerKey other)
            {
                if (ReferenceEquals(null, other))
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                return other.MainType.Equals(MainType) && CompareExtraTypes(other.ExtraTypes, ExtraTypes);
            }

            /// <summary>
            /// The test ignores order, so {A, B} equals {B, A}: the counts must be equal and each
            /// type in typesA must appear in typesB.
            /// </summary>
            private static bool CompareExtraTypes(ICollection<Type> typesA, ICollection<Type> typesB)
            {
                if (typesA.Count != typesB.Count)
                {
                    return false;
                }

                foreach (Type type in typesA)
                {
                    if (!typesB.Contains(type))
                    {
                        return false;
                    }
                }
                return true;
            }
            #endregion

            #region Overrides of Object
            public override int GetHashCode()
            {
                // XOR over the extra types ignores order, matching Equals, so {A, B} and {B, A}
                // hash alike; the main type's hash is multiplied by 397 before the extra types are
                // mixed in.
                int hashCode = (MainType != null ? MainType.GetHashCode() : 0) * 397;
                if (ExtraTypes != null)
                {
                    foreach (Type type in ExtraTypes)
                    {
                        hashCode ^= type.GetHashCode();
                    }
                }
                return hashCode;
            }
            #endregion
        }

        public XmlSerializer GetSerializer(Type type, Type[] extraTypes)
        {
            if (extraTypes != null && extraTypes.Length > 0)
            {
                var key = new SerializerKey { MainType = type, ExtraTypes = extraTypes };
                serializersLock.EnterReadLock();
                try
                {
                    XmlSerializer readSerializer;
                    if (serializers.TryGetValue(key, out readSerializer))
                    {
                        return readSerializer;
                    }
                }
                finally
                {
                    serializersLock.ExitReadLock();
                }

                // Built outside any lock so that a slow construction does not block readers. Two
                // threads that miss at the same time may both build one; the last one stored stays
                // cached, and each caller still gets a working serializer.
                XmlSerializer serializer = new XmlSerializer(type, extraTypes);

                serializersLock.EnterWriteLock();
                try
                {
                    serializers[key] = serializer;
                }
                finally
                {
                    serializersLock.ExitWriteLock();
                }

                return serializer;
            }
            return new XmlSerializer(type);
        }
    }
}
