using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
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
   ///  A TypeReference represents a reference a .NET Type that lives in
   /// a specific Assembly.  This class is intended to be serialized to
   /// fully describe a particular type of an object and the assembly
   /// it lives in so that the object can be recreated through reflection
   /// without having to know these details at compile time.
   /// </summary>
   [DataContract( Namespace = "" )]
   public class TypeReference : IEquatable<TypeReference>
   {
      #region Private Fields
      /// <summary>
      /// ToText and FromText depend on this character. If it appears in either the path or the type
      /// name, the text can no longer be rebuilt.
      /// </summary>
      private const char TextRepresentationDelimiter = '|';
      #endregion

      #region Static Properties
      /// <summary>
      /// Gets or sets a secondary search folder to be used to look for an assembly
      /// when it cannot be found in the working directory.
      /// </summary>
      public static String AlternateSearchFolder { get; set; }
      #endregion

      #region Public Properties
      /// <summary>
      /// Gets or sets the name of the type which may or may not be fully qualified.
      /// </summary>
      [DataMember]
      public String TypeName { get; set; }

      /// <summary>
      /// Gets or sets the path to the assembly containing the type specified
      /// in <see name="TypeName"/>.  Usually this is just the name of the
      /// assembly that can be resolved relative to the calling process.
      /// </summary>
      [DataMember]
      public String AssemblyPath { get; set; }

      /// <summary>
      /// Gets or sets the full resolved path to the assembly.
      /// </summary>
      /// <remarks>
      /// The path to the assembly should usually be stored as only the
      /// name of the file, its path is then resolved relative to the
      /// current executable.
      /// </remarks>
      public String FullAssemblyPath
      {
         // NoInlining keeps this getter as a real stack frame, so the frame offset used in
         // ResolveAssemblyPath lands on the code that read the property.
         [MethodImpl( MethodImplOptions.NoInlining )]
         get { return ResolveAssemblyPath( 1 ); }
      }
       
      /// <summary>
      /// A comma left in what Substring("[") returns is taken to mean the name carries its
      /// assembly, as in "Namespace.Type, AssemblyName".
      /// </summary>
      private bool IsAssemblyQualifiedTypeName
      {
         get { return TypeName.Substring( "[" ).IndexOf(',' ) >= 0; }
      }
      #endregion

      #region Private Methods

      /// <summary>
      /// callerStackOffset counts the frames above this method. Passing 1 from a non-inlined caller
      /// makes StackFrame(2) the method that called that caller.
      /// </summary>
      [MethodImpl( MethodImplOptions.NoInlining )]
      private string ResolveAssemblyPath( int callerStackOffset )
      {
         //if the type is assembly qualfied, we can use that...
         if ( IsAssemblyQualifiedTypeName )
            return TypeName.Substring( "[" ).Substring( "," );

         // GetFullPath resolves a relative path against the current working directory, so the
         // result depends on where the process is running from.
         string path = Path.GetFullPath( AssemblyPath );

         //is the specified path returning a valid file?
         if ( File.Exists( path ) )
         {
            return path;
         }

         //otherwise, the strategy is to drop any directory portions
         //and resolve relative to the current entry assembly...
         string path2 = Path.GetFileName( AssemblyPath );
         // Only the file name is kept from here on, so a stale directory in AssemblyPath does not
         // stop the search.
         path = ResolveRelativeToAssembly( Assembly.GetEntryAssembly(), path2 );
         if ( path != null )
            return path;

         // The pre-increment turns the offset into the frame of the caller's caller. That frame's
         // assembly is the next place searched.
         var info = new StackFrame( ++callerStackOffset );
         path = ResolveRelativeToAssembly( info.GetMethod().DeclaringType.Assembly, path2 );
         if ( path != null )
            return path;

         // The product bin folder is only used when the provider has already loaded its info. That
         // way, resolving a path never triggers that load itself.
         var provider = ApplicationServices.TryGet<IProductInfoProvider>();
         if ( provider != null &&
              provider.AlreadyGotInfo )
         {
            path = ResolveRelativeToFolder( provider.Info.BinFolder, path2 );
            if ( path != null )
               return path;
         }

         //fallback...
         return AssemblyPath;
      }

      private static string ResolveRelativeToAssembly(Assembly entryAssembly, String assemblyName)
      {
         if (entryAssembly == null)
            return null;

         // CodeBase is tried before Location, so a shadow-copied assembly still resolves next to
         // its original file.
         return ResolveRelativeToFolder(Path.GetDirectoryName(entryAssembly.CodeBase), assemblyName) ??
            ResolveRelativeToFolder(Path.GetDirectoryName(entryAssembly.Location), assemblyName);
      }

      private static String ResolveRelativeToFolder( String folder, String assemblyName )
      {
         // Path.GetDirectoryName turns a CodeBase URI into a "file:\" prefix. The 6 characters of
         // that prefix are cut off to leave a plain folder path.
         if ( folder.StartsWith( "file:\\" ) )
            folder = folder.Substring( 6 );

         String path = Path.Combine( folder, assemblyName );
         if ( File.Exists( path ) )
            return path;

         return null;
      }
      #endregion

      #region Public Methods

      /// <summary>
      /// Instantiates an instance of the type through reflection.
      /// </summary>
      /// <param name="args">Arguments to pass to the type's constructor.</param>
      /// <returns>The newly created instance.</returns>
      public Object CreateInstance( params Object[] args )
      {
         return Activator.CreateInstance( GetReferencedType(), args );
      }

      /// <summary>
      /// Locates the type and returns a System.Type object representing it.
      /// </summary>
      [MethodImpl( MethodImplOptions.NoInlining )]
      public Type GetReferencedType()
      {
         //1. attempt to load the type as per normal...
         var type = Type.GetType( TypeName );

         //2. try loading the type as assembly qualified specifier...
         //   note: this would have been derrived in 1 if the assembly was already loaded...
         if ( ( type == null ) && ( IsAssemblyQualifiedTypeName ) )
         {
            // FullAssemblyPath yields the assembly part of the qualified name here. The GetType
            // call after it throws if the type is still missing, so step 3 does not run in that
            // case.
            Assembly.Load( FullAssemblyPath );
            type = Type.GetType( TypeName, true );
         }

         //3. try loading from an absolute or relative path...
         if ( type == null )
         {
            // With 1, the frame looked at is the caller of GetReferencedType. NoInlining on this
            // method keeps that count correct.
            var path = ResolveAssemblyPath( 1 );

            //fallback...
            if ( ( AlternateSearchFolder != null ) && ( !File.Exists( path ) ) )
               path = Path.Combine( AlternateSearchFolder, Path.GetFileName( path ) );

            // LoadFrom throws if the file does not exist. GetType with throwOnError set throws if
            // the type is absent, so this method never returns null.
            var ass = Assembly.LoadFrom( path );
            type = ass.GetType( TypeName, true );
         }

         return type;
      }
      #endregion

      #region Conversion Operators
      /// <summary>
      /// Creates a TypeReference to reference a specific <see cref="System.Type"/>.
      /// </summary>
      /// <param name="type">Type to reference.</param>
      /// <returns>TypeReference to the Type.</returns>
      public static implicit operator TypeReference( Type type )
      {
         var reference = new TypeReference();
         // Stores the absolute location of the loaded assembly. ToLocalAssemblyPath reduces it to
         // a file name for separately packaged use. A null type throws here.
         reference.AssemblyPath = type.Assembly.Location;
         reference.TypeName = type.FullName;
         return reference;
      }

      /// <summary>
      /// Instantiates a new instance of the referenced type with the
      /// specified constructor arguments.  Use this
      /// method if you expect the referenced type and assembly to always
      /// exist.  It allows you to conveniently specify that TReturn is
      /// the return type of the function to simplify usage.
      /// </summary>
      /// <typeparam name="T">Return object type to cast the return value to.</typeparam>
      /// <param name="args">Constructor arguments.</param>
      /// <returns>The instance cast to the return value.</returns>
      public T CreateInstance<T>( params Object[] args )
      {
         return (T)CreateInstance(args);
      }
      #endregion

      #region Conversion Methods

      /// <summary>
      /// Gets a version of this type reference intended to be used in an assembly packaged
      /// seperately from its parent.
      /// </summary>
      /// <returns>A new type reference with the same type name whose assembly path
      /// holds only the file name of the AssemblyPath.</returns>
      public TypeReference ToLocalAssemblyPath()
      {
         var localRef = new TypeReference();
         localRef.TypeName = TypeName;
         localRef.AssemblyPath = Path.GetFileName( AssemblyPath );
         return localRef;
      }

      /// <summary>
      /// Converts a reference type to its string equivalent.
      /// </summary>
      /// <returns>The string equivalent.</returns>
      public override String ToString()
      {
         return TypeName;
      }
      #endregion

      /// <summary>
      /// Converts the type reference to a text representation
      /// that may be used to rebuild the type reference.
      /// </summary>
      /// <returns>The text representation.</returns>
      public string ToText()
      {
         return AssemblyPath + TextRepresentationDelimiter + TypeName;
      }

      /// <summary>
      /// Converts the text generated by <see cref="ToText" /> to
      /// a type reference.
      /// </summary>
      /// <param name="text">The text.</param>
      /// <returns>The type reference.</returns>
      public static TypeReference FromText( string text )
      {
         // Exactly one delimiter is required. Text from ToText with a null AssemblyPath still
         // parses, giving an empty path.
         string[] components = text.Split( TextRepresentationDelimiter );
         if ( components.Length != 2 )
            throw new ArgumentException( new LocalizedString( typeof( TypeReference ), "InvalidTextRepresentation", "The type reference cannot be rebuilt from the text \":{0}\"", text ), "text" );

         var reference = new TypeReference();
         reference.AssemblyPath = components[0];
         reference.TypeName = components[1];
         return reference;
      }

      /// <summary>
      /// Converts a type name to a type reference.
      /// </summary>
      /// <param name="typeName">The type name.</param>
      /// <returns>The type reference.</returns>
      public static TypeReference FromTypeName( string typeName )
      {
         // Throws when the name cannot be resolved. The result goes through the implicit
         // conversion, so it records the assembly's location.
         return (TypeReference)Type.GetType( typeName, true );
      }

      #region IEquatable<TypeReference> Implementation

      /// <summary>
      /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
      /// </summary>
      /// <returns>
      /// true if the specified object  is equal to the current object; otherwise, false.
      /// </returns>
      /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. </param><filterpriority>2</filterpriority>
      public override bool Equals( object obj )
      {
         if ( ReferenceEquals( null, obj ) ) return false;
         if ( ReferenceEquals( this, obj ) ) return true;
         // The exact type is compared, so a subclass instance never equals a TypeReference.
         if ( obj.GetType() != typeof( TypeReference ) ) return false;
         return Equals( (TypeReference)obj );
      }

      /// <summary>
      /// Determines whether the current type reference is equal to another type reference.
      /// </summary>
      /// <param name="obj">The object to compare it to.</param>
      /// <returns>True if they are the same.</returns>
      public bool Equals( TypeReference obj )
      {
         if ( ReferenceEquals( null, obj ) ) return false;
         if ( ReferenceEquals( this, obj ) ) return true;

         //type names must be equal...
         if ( !Equals( obj.TypeName, TypeName ) )
            return false;

         //are the assemblies the same?
         return String.Compare( 
            NormalizePath( obj.AssemblyPath ), 
            NormalizePath( AssemblyPath ), 
            StringComparison.InvariantCultureIgnoreCase ) == 0;
      }


      /// <summary>
      /// Serves as a hash function for a particular type. 
      /// </summary>
      /// <returns>
      /// A hash code for the current <see cref="T:System.Object"/>.
      /// </returns>
      public override int GetHashCode()
      {
         unchecked
         {
            //hashed on the full path, as Equals compares it...
            string path = NormalizePath( AssemblyPath );
            // The path is lowercased to match the case-insensitive comparison in Equals, so equal
            // references hash alike.
            return ( ( TypeName != null ? TypeName.GetHashCode() : 0 ) * 397 ) ^
                   ( path != null ? path.ToLower( CultureInfo.InvariantCulture ).GetHashCode() : 0 );
         }
      }

      /// <summary>
      /// Null and empty paths are passed through unchanged, because Path.GetFullPath throws on
      /// them.
      /// </summary>
      private static string NormalizePath( string path )
      {
         return string.IsNullOrEmpty( path ) ? path : Path.GetFullPath( path );
      }

      /// <summary>
      /// Determines whether this object is equal to another object.
      /// </summary>
      /// <param name="left">Type Reference</param>
      /// <param name="right">Type Reference</param>
      /// <returns>True if the objects are equal.</returns>
      public static bool operator ==( TypeReference left, TypeReference right )
      {
         // this is required for database contexts...
         return Object.Equals( left, right );
      }

      /// <summary>
      /// Determines whether this object is not equal to another object.
      /// </summary>
      /// <param name="left">Type Reference</param>
      /// <param name="right">Type Reference</param>
      /// <returns>True if the objects are not equal.</returns>
      public static bool operator !=( TypeReference left, TypeReference right )
      {
         // this is required for database contexts...
         return !Object.Equals( left, right );
      }

      #endregion

   }

   /// <summary>
   /// A collection of type references.
   /// </summary>
   public class TypeReferenceCollection : System.Collections.ObjectModel.Collection<TypeReference>
   {
      /// <summary>
      /// Each item goes through Add, so any item insertion logic in the collection runs once per
      /// element. A null argument throws.
      /// </summary>
      public void AddRange( System.Collections.Generic.IEnumerable<TypeReference> collection )
      {
         foreach ( TypeReference item in collection )
         {
            Add(item);
         }
      }
   }

   /// <summary>
   /// Helper converter to make an editable list of types in the .NET
   /// property grid designer view.
   /// </summary>
   public class TypeStandardValues : TypeConverter
   {
      private DerivedTypesCollection derivedTypes;

      #region Configuration
      /// <summary>
      /// Subclasses override this to narrow the offered types. The result is cached after the first
      /// GetStandardValues call, so it must not change afterwards.
      /// </summary>
      public virtual Type GetBaseType()
      {
         return typeof( object );
      }

      public virtual IEnumerable<Assembly> GetAssemblies()
      {
         return DerivedTypesCollection.GetAssemblies( GetBaseType() );
      }
      #endregion

      #region Private Methods
      private DerivedTypesCollection GetDerivedTypes()
      {
         // The type scan runs once per converter instance. Later changes to the loaded assemblies
         // are not picked up.
         if ( derivedTypes == null )
            derivedTypes = new DerivedTypesCollection( GetBaseType(),
                                                       IncludeDerived.Concrete | IncludeDerived.Base,
                                                       GetAssemblies() );
         return derivedTypes;
      }
      #endregion

      #region Standard Value Overrides
      public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
      {
         return new StandardValuesCollection( GetDerivedTypes() );
      }

      public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
      {
         return true;
      }

      public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
      {
         return true;
      }

      public override bool IsValid( ITypeDescriptorContext context, object value )
      {
         Type type = value as Type;
         // A string is looked up in each assembly in order, and the first match wins.
         if ( value is string )
         {
            foreach ( var assembly in GetAssemblies() )
            {
               type = assembly.GetType( (string)value, false );
               if ( type != null )
                  break;
            }
         }

         // IsSubclassOf is false for the base type itself and for interface implementations, so
         // only strict subclasses count as valid.
         return type != null && type.IsSubclassOf( GetBaseType() );
      }
      #endregion

      #region Conversion Method Overrides
      public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
      {
         if ( sourceType == typeof( string ) )
            return true;

         return base.CanConvertFrom( context, sourceType );
      }

      public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
      {
         if ( value is string )
         {
            foreach ( var assembly in GetAssemblies() )
            {
               // Names that match no assembly fall through to the base converter, which throws
               // NotSupportedException for a string.
               Type type = assembly.GetType( (string)value, false );
               if ( type != null )
                  return type;
            }
         }

         return base.ConvertFrom( context, culture, value );
      }
      #endregion
   }

   /// <summary>
   /// Helper converter that offers type references instead of types.
   /// </summary>
   public class TypeReferenceStandardValues : TypeStandardValues
   {
      #region Private Methods
      // extends the base implementaiton to convert Types to TypeReferences
      public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
      {
         var coll = base.GetStandardValues( context );
         var list = new List<TypeReference>();

         // Each Type becomes a TypeReference through the implicit conversion, which records the
         // assembly location.
         foreach ( Type type in coll )
            list.Add( type );

         return new StandardValuesCollection( list );
      }

      // changing the result of the base implementaiton from a Type to a TypeReference
      public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
      {
         var result = base.ConvertFrom( context, culture, value );
         // Only a Type result is wrapped. Anything else from the base conversion is returned as it
         // is.
         if ( result is Type )
            return (TypeReference)(Type)result;

         return result;
      }
      #endregion
   }

   /// <summary>
   /// Type reference converter for types derived from <typeparamref name="T"/>.
   /// </summary>
   public class TypeReferenceStandardValues<T> : TypeReferenceStandardValues
   {
      public override Type GetBaseType()
      {
         return typeof( T );
      }
   }

   /// <summary>
   /// Type converter for types derived from <typeparamref name="T"/>.
   /// </summary>
   public class TypeStandardValues<T> : TypeStandardValues
   {
      public override Type GetBaseType()
      {
         return typeof( T );
      }
   }
}
