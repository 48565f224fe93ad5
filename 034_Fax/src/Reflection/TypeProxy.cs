using System;
using System.Runtime.Serialization;
using static Fax.Internal.Enlightenment;

namespace Fax.Reflection
{
	/// <summary>
	/// Acts as a proxy for types so that serialization can result in the same Type.
	/// </summary>
	[DataContract(Namespace = "")]
	[System.CLSCompliant(true)]
	public class TypeProxy
	{

		/// <summary>
		/// A parameterless constructor for deserialization, which fills only Representation.
		/// </summary>
		public TypeProxy()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TypeProxy"/> class.
		/// </summary>
		/// <param name="type">The type to use as the representation.</param>
		public TypeProxy(Type type)
		{
			this.type = type;
			// Only FullName is kept, so RealType after a round trip depends on TypeResolver
			// finding the type by that name alone.
			Representation = type.FullName;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TypeProxy"/> class.
		/// </summary>
		/// <param name="fullTypeName">Full name of the type.</param>
		public TypeProxy(string fullTypeName)
		{
			this.Representation = fullTypeName;
		}

		private Type type;

		/// <summary>
		/// Gets the real type.
		/// </summary>
		/// <value>The real type.</value>
		public Type RealType
		{
			// Resolved lazily once, then cached. A failure to resolve is not cached, so it is
			// retried on the next access.
			get { return type ?? (type = TypeResolver.Resolve(Representation)); }
		}

		/// <summary>
		/// Determines whether this instance can resolve our type proxy.
		/// </summary>
		/// <returns><c>true</c> if this instance can resolve the specified type; otherwise, <c>false</c>.</returns>
		public bool CanResolve()
		{
			return TypeResolver.TryResolve(Representation) != null;
		}

		/// <summary>
		/// Gets or sets the data type's full representation.
		/// </summary>
		/// <value>The data type's full representation.</value>
		[DataMember]
		public string Representation { get; set; }

		/// <summary>
		/// Performs an implicit conversion from <see cref="Fax.Reflection.TypeProxy" /> to <see cref="System.Type" />.
		/// </summary>
		/// <param name="proxy">The proxy.</param>
		/// <returns>The result of the conversion.</returns>
		public static implicit operator Type(TypeProxy proxy)
		{
			return proxy == null ? null : proxy.RealType;
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="System.Type" /> to <see cref="Fax.Reflection.TypeProxy" />.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>The result of the conversion.</returns>
		public static implicit operator TypeProxy(Type type)
		{
			// A null Type throws here when FullName is read.
			return new TypeProxy(type);
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="Fax.Reflection.TypeProxy" /> to <see cref="System.String" />.
		/// </summary>
		/// <param name="proxy">The proxy.</param>
		/// <returns>The result of the conversion.</returns>
		public static implicit operator string(TypeProxy proxy)
		{
			// A null proxy converts to the empty string, not null.
			return proxy == null ? "" : proxy.Representation;
		}

		/// <summary>
		/// Performs an implicit conversion from <see cref="System.String" /> to <see cref="Fax.Reflection.TypeProxy" />.
		/// </summary>
		/// <param name="representation">The representation.</param>
		/// <returns>The result of the conversion.</returns>
		public static implicit operator TypeProxy(string representation)
		{
			return new TypeProxy(representation);
		}
	}
}
