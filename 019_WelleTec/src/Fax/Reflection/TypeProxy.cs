using System;
using System.Runtime.Serialization;
using Fax.Internal.Enlightenment;

namespace Fax.Reflection
{
    /// <summary>
    /// This class acts as a proxy for types that are serialized as strings and have
    /// to be (de)serialized back into types.
    /// </summary>
    [DataContract(Namespace = "")]
    [CLSCompliant(true)]
    public class TypeProxy
    {
        private Type type;

        /// <summary>
        /// Constructor required for ser/deserialization.
        /// </summary>
        public TypeProxy()
        {
        }

        /// <summary>
        /// Constructor for constructing a type proxy from a type.
        /// </summary>
        public TypeProxy(Type type)
        {
            this.type = type;
            // A null type throws here, including through the implicit conversion from Type.
            this.Representation = type.FullName;
        }

        /// <summary>
        /// Constructor for constructing a typeproxy from a string.
        /// </summary>
        public TypeProxy(string fullTypeName)
        {
            // The name is not checked here; an unknown name only fails when RealType is read.
            this.Representation = fullTypeName;
        }

        /// <summary>
        /// Gets the type that is represented by this proxy.
        /// </summary>
        public Type RealType
        {
            // Resolved lazily and cached. A deserialized proxy has no type yet, so the first read
            // resolves it. Changing Representation later does not refresh a cached type.
            get { return type ?? (type = TypeResolver.Resolve(Representation)); }
        }

        public bool CanResolve()
        {
            // Resolves again on every call, without caching the result.
            return TypeResolver.TryResolve(this.Representation) != null;
        }

        /// <summary>
        /// Gets or sets the string representative of the type.
        /// </summary>
        [DataMember]
        public string Representation { get; set; }

        /// <summary>
        /// Implicity convert a type proxy into a type.
        /// </summary>
        public static implicit operator Type(TypeProxy proxy)
        {
            if (proxy == null)
            {
                return null;
            }
            return proxy.RealType;
        }

        /// <summary>
        /// Implicity convert a type to a type proxy.
        /// </summary>
        public static implicit operator TypeProxy(Type type)
        {
            return new TypeProxy(type);
        }

        /// <summary>
        /// Implicity convert a type proxy into a string.
        /// </summary>
        public static implicit operator string(TypeProxy proxy)
        {
            if (proxy == null)
            {
                // A null proxy converts to an empty string, not null.
                return string.Empty;
            }
            return proxy.Representation;
        }

        /// <summary>
        /// Implicity convert a string to a type proxy.
        /// </summary>
        public static implicit operator TypeProxy(string representation)
        {
            return new TypeProxy(representation);
        }
    }
}
