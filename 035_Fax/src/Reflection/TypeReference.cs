using System;
using System.CodeDom;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Fax.Applications;
using Fax.Configuration;
using Fax.Localization;
using Fax.Text;

namespace Fax.Reflection
{
	/// <summary>
	/// Saves a reference to a type that can be easily converted to/from XML and visualized in a property grid.
	/// </summary>
	[DataContract(Namespace = "")]
	public class TypeReference : IEquatable<TypeReference>
	{
		/// <summary>
		/// FromText splits on this character, so neither AssemblyPath nor TypeName may contain it.
		/// </summary>
		private const char TextRepresentationDelimiter = '|';

		/// <summary>
		/// Will look here for the assembly if it can't be found at its defined location.
		/// </summary>
		public static string AlternateSearchFolder { get; set; }

		/// <summary>
		/// The full name of the type, as expected by <see cref="Type.GetType(string)" />.
		/// </summary>
		[DataMember]
		public string TypeName { get; set; }

		/// <summary>
		/// The path to the file that provides the assembly.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This may be a relative path.  Its location will be the calling executable or global assemblies cache.
		/// </para>
		/// </remarks>
		[DataMember]
		public string AssemblyPath { get; set; }

		/// <summary>
		/// Attempts to resolve <see cref="AssemblyPath"/> to an absolute path using various probing strategies.
		/// </summary>
		public string FullAssemblyPath
		{
			// NoInlining keeps this getter as a real frame, so the stack offset in
			// ResolveAssemblyPath lands on its caller.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ResolveAssemblyPath(1); }
		}

		private bool IsAssemblyQualifiedTypeName
		{
			get { return TypeName.Substring("[").IndexOf(',') >= 0; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ResolveAssemblyPath(int callerStackOffset)
		{
			// If type is assembly-qualified, it can't be resolved by attempting to load into the current app domain.
			if (IsAssemblyQualifiedTypeName)
			{
				return TypeName.Substring("[").Substring(",");
			}

			// The path given is already rooted in an absolute location.
			string path = Path.GetFullPath(AssemblyPath);
			if (File.Exists(path))
			{
				return path;
			}

			// The name of the assembly that the TypeReference object wants to resolve.
			string assemblyName = Path.GetFileName(AssemblyPath);

			// The file could not be resolved.  Now try to resolve it relative to other candidate folders.

			// Try to the entry assembly.
			path = ResolveRelativeToAssembly(Assembly.GetEntryAssembly(), assemblyName);
			if (path != null)
			{
				return path;
			}

			// Try this assembly.
			StackFrame frame = new StackFrame(++callerStackOffset, false);
			path = ResolveRelativeToAssembly(frame.GetMethod().DeclaringType.Assembly, assemblyName);
			if (path != null)
			{
				return path;
			}

			// Try the WelleTec bin folder from the product info, if available.
			IProductInfoProvider provider = ApplicationServices.TryGet<IProductInfoProvider>(null);
			if (provider != null && provider.AlreadyGotInfo)
			{
				path = ResolveRelativeToFolder(provider.Info.BinFolder, assemblyName);
				if (path != null)
				{
					return path;
				}
			}

			// When nothing is found, the unresolved path is returned unchanged for the loader to
			// attempt.
			return AssemblyPath;
		}

		private static string ResolveRelativeToAssembly(Assembly entryAssembly, string assemblyName)
		{
			if (entryAssembly == null)
			{
				return null;
			}

			// CodeBase is tried before Location because under shadow copying Location points into
			// the shadow cache.
			string path = entryAssembly.CodeBase;
			string folder = Path.GetDirectoryName(path);

			return ResolveRelativeToFolder(folder, assemblyName) ?? ResolveRelativeToFolder(Path.GetDirectoryName(entryAssembly.Location), assemblyName);
		}

		private static string ResolveRelativeToFolder(string folder, string assemblyName)
		{
			// In .NET4, the assemblies are suddenly loaded as file: URLs, not paths.
			if (folder.StartsWith("file:\\"))
			{
				folder = folder.Substring("file:\\".Length);
			}

			string path = Path.Combine(folder, assemblyName);
			if (File.Exists(path))
			{
				return path;
			}

			return null;
		}

		/// <summary>
		/// Loads the assembly and creates an instance of the type.
		/// </summary>
		public object CreateInstance(params object[] args)
		{
			return Activator.CreateInstance(GetReferencedType(), args);
		}

		/// <summary>
		/// Loads the assembly and retrieves the type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Type GetReferencedType()
		{
			// First, try straight-up type lookup, because sometimes the type is already loaded.
			Type referencedType = Type.GetType(TypeName);

			// If there was a problem and the type is assembly-qualified, just stuff the name
			// through the assembly loader and then look-up the type again.  It will be found.
			if (referencedType == null && IsAssemblyQualifiedTypeName)
			{
				// After the assembly is loaded, the retry passes throwOnError, so a type that is
				// still missing surfaces as an exception instead of null.
				Assembly.Load(FullAssemblyPath);
				referencedType = Type.GetType(TypeName, true);
			}

			// Otherwise, if this isn't an assembly-qualified name, we're lookup for the type as a non-fully-qualified
			// way, which means the type is in an assembly that may be probe-able by path.  In this final attempt,
			// we'll just load the assembly and then load the type.
			if (referencedType == null)
			{
				// Offset 1 makes the caller of GetReferencedType the assembly probed; this method
				// is NoInlining for the same reason.
				string path = ResolveAssemblyPath(1);
				// The alternate folder is tried only when probing produced no existing file, and
				// only the file name is carried over.
				if (AlternateSearchFolder != null && !File.Exists(path))
				{
					path = Path.Combine(AlternateSearchFolder, Path.GetFileName(path));
				}
				Assembly assembly = Assembly.LoadFrom(path);
				referencedType = assembly.GetType(TypeName, true);
			}

			return referencedType;
		}

		/// <summary>
		/// Converts a Type to a TypeReference.
		/// </summary>
		public static implicit operator TypeReference(Type type)
		{
			// Records the full file path and namespace-qualified name, the same form that ToText
			// and FromText round-trip.
			return new TypeReference {AssemblyPath = type.Assembly.Location, TypeName = type.FullName};
		}

		/// <summary>
		/// Loads the assembly and creates an instance of the type.
		/// </summary>
		public T CreateInstance<T>(params object[] args)
		{
			return (T) CreateInstance(args);
		}

		/// <summary>
		/// Transforms the object to an equivalent reference suitable for loading a local instance.
		/// </summary>
		public TypeReference ToLocalAssemblyPath()
		{
			var reference = new TypeReference { TypeName = TypeName };
			// Only the file name is kept, so resolution falls back to probing next to the entry or
			// calling assembly.
			reference.AssemblyPath = Path.GetFileName(AssemblyPath);
			return reference;
		}

		/// <summary>
		/// Returns a string representation of the object.
		/// </summary>
		public override string ToString()
		{
			return TypeName;
		}

		/// <summary>
		/// Returns a string representation of the <see cref="TypeReference"/> with the format
		/// "AssemblyPath|TypeName".
		/// </summary>
		/// <returns>Returns a string representation of the <see cref="TypeReference"/>.</returns>
		/// <remarks>
		/// This method is useful for saving a <see cref="TypeReference"/> object
		/// to a string to be persisted somewhere.  Use <see cref="FromText"/>
		/// to restore the object from the string representation.
		/// </remarks>
		public string ToText()
		{
			return string.Format("{0}{1}{2}", AssemblyPath, TextRepresentationDelimiter, TypeName);
		}

		/// <summary>
		/// Creates a new <see cref="TypeReference"/> object from a textual form that is
		/// persistable.
		/// </summary>
		/// <param name="text">The persistable form of the <see cref="TypeReference"/>.
		/// This text should be compatible with the output from <see cref="ToText"/>.</param>
		/// <returns>Returns a new <see cref="TypeReference"/> built from the text.</returns>
		public static TypeReference FromText(string text)
		{
			var components = text.Split(TextRepresentationDelimiter);
			// A missing delimiter or an extra '|' in either part gives a count other than 2 and is
			// rejected.
			if (components.Length != 2)
			{
				throw new ArgumentException(
					(string) new LocalizedString(typeof(TypeReference), "InvalidTextRepresentation", "The type reference cannot be rebuilt from the text \":{0}\"", text), "text");
			}

			return new TypeReference {AssemblyPath = components[0], TypeName = components[1]};
		}

		/// <summary>
		/// Creates a new <see cref="TypeReference"/> from only the type name (without assembly probing information) provided.
		/// </summary>
		/// <param name="typeName">Specifies an assembly identifying information in brackets if available to allow a
		/// fully-qualified type name to be used.</param>
		/// <returns>Returns a new <see cref="TypeReference"/> built from the given assembly-qualified type name.</returns>
		public static TypeReference FromTypeName(string typeName)
		{
            // Relies on the implicit Type conversion to fill in the assembly location.
            return Type.GetType(typeName, true);
		}

		/// <summary>
		/// Checks for equality among <see cref="TypeReference"/> objects.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Exact type match, so an instance of a subclass never equals a TypeReference.
			if (obj.GetType() != typeof (TypeReference)) return false;
			return Equals((TypeReference) obj);
		}

		/// <summary>
		/// Checks for equality among <see cref="TypeReference"/> objects.
		/// </summary>
		public bool Equals(TypeReference obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// TypeName is compared ordinally. Paths are compared ignoring case after GetFullPath,
			// so "a.dll" and ".\A.dll" match.
			return Equals(obj.TypeName, TypeName) && string.Compare(NormalizePath(obj.AssemblyPath), NormalizePath(AssemblyPath), StringComparison.InvariantCultureIgnoreCase) == 0;
		}

		/// <summary>
		/// Returns a relatively unique hashcode for this object.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				// Lowercases the full path to match the case-insensitive path comparison in Equals.
				string path = NormalizePath(AssemblyPath);
				return ((TypeName != null ? TypeName.GetHashCode() : 0) * 397) ^ (path != null ? path.ToLower(CultureInfo.InvariantCulture).GetHashCode() : 0);
			}
		}

		/// <summary>
		/// Checks for equality among <see cref="TypeReference"/> objects.
		/// </summary>
		public static bool operator ==(TypeReference left, TypeReference right)
		{
			// Static object.Equals handles nulls on either side before calling the override.
			return Equals(left, right);
		}

		/// <summary>
		/// Checks for inequality among <see cref="TypeReference"/> objects.
		/// </summary>
		public static bool operator !=(TypeReference left, TypeReference right)
		{
			return !Equals(left, right);
		}

		private static string NormalizePath(string path)
		{
			return string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path);
		}
	}
}
