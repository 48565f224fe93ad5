using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;

namespace Fax.Storage
{
    /// <summary>
    /// Cache for xml serializer instances given the same type.
    /// </summary>
    public class XmlSerializerCache
    {
        /// <summary>
        /// The serializers.
        /// </summary>
        private readonly Dictionary<SerializerKey, XmlSerializer> serializers = new Dictionary<SerializerKey, XmlSerializer>();

        /// <summary>
        /// The lock for the serializers.
        /// </summary>
        private readonly ReaderWriterLockSlim serializersLock = new ReaderWriterLockSlim (LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// The default cache.
        /// </summary>
        private static readonly XmlSerializerCache DefaultCache = new XmlSerializerCache();

        /// <summary>
        /// Gets the default cache.
        /// </summary>
        public static XmlSerializerCache Default
        {
            get { return DefaultCache; }
        }

        /// <summary>
        /// Gets the specified serializer which deserializes or serializes the object of the specified type and subclasses.
        /// </summary>
        /// <param name="type">The root type of the rendered object.</param>
        /// <param name="extraTypes">The extra types included.</param>
        /// <returns>The serializer.</returns>
        public XmlSerializer GetSerializer(Type type, Type[] extraTypes)
        {
            // Only serializers with extra types are cached. A null or empty list builds a new
            // serializer on every call.
            bool hasExtraTypes = extraTypes != null && extraTypes.Length > 0;

            if (hasExtraTypes)
            {
                SerializerKey key = new SerializerKey { MainType = type, ExtraTypes = extraTypes };

                // Lookups share a read lock, so concurrent hits do not block each other.
                serializersLock.EnterReadLock();
                try
                {
                    XmlSerializer existing;
                    if (serializers.TryGetValue(key, out existing))
                    {
                        return existing;
                    }
                }
                finally
                {
                    serializersLock.ExitReadLock();
                }

                // The serializer is built outside any lock. Two threads missing the same key may
                // both build one. The last write stays cached, and each caller gets a usable
                // serializer.
                XmlSerializer serializer = new XmlSerializer(type, extraTypes);
                serializersLock.EnterWriteLock();
                try
                {
                    // The indexer overwrites instead of using Add, so a concurrent insert of the
                    // same key does not throw.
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

        /// <summary>
        /// Represents a key for the serializers cache.
        /// </summary>
        private class SerializerKey : IEquatable<SerializerKey>
        {
            /// <summary>
            /// Gets or sets the main type.
            /// </summary>
            public Type MainType { get; set; }

            /// <summary>
            /// Gets or sets the extra types.
            /// </summary>
            public Type[] ExtraTypes { get; set; }

            /// <summary>
            /// Determines whether the specified <see cref="SerializerKey"/> is equal to the current <see cref="SerializerKey"/>.
            /// </summary>
            /// <returns>
            /// true if the specified object  is equal to the current object; otherwise, false.
            /// </returns>
            /// <param name="other">The object to compare with the current object. </param>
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

                // Dictionary finds this typed Equals through IEquatable, so no object override is
                // needed for lookups.
                return other.MainType.Equals(this.MainType) && CompareExtraTypes(other.ExtraTypes, this.ExtraTypes);
            }

            private static bool CompareExtraTypes(ICollection<Type> typesA, ICollection<Type> typesB)
            {
                // The order of extra types does not matter: [string, int] equals [int, string].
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

            /// <summary>
            /// Serves as a hash function for a particular type.
            /// </summary>
            /// <returns>
            /// A hash code for the current <see cref="SerializerKey"/>.
            /// </returns>
            public override int GetHashCode()
            {
                unchecked
                {
                    // XOR over the extra types is order-independent, matching CompareExtraTypes.
                    // The unchecked block lets the multiplication by 397 wrap on overflow.
                    int result = (this.MainType != null ? this.MainType.GetHashCode() : 0) * 397;

                    if (this.ExtraTypes != null)
                    {
                        foreach (Type type in this.ExtraTypes)
                        {
                            result = result ^ type.GetHashCode();
                        }
                    }

                    return result;
                }
            }
        }
    }
}
