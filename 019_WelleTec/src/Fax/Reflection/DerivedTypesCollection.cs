using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Fax.Reflection
{
   /// <summary>
   /// An indexed list collection of types that derive from a specified base type or
   /// which support an interface.  The collection can be filtered and augmented by
   /// optional <see cref="IncludeDerived" /> options.
   /// </summary>
   public class DerivedTypesCollection : List<Type>
   {
      #region Construction

      /// <summary>
      /// Collects the types that derive from a specified base type using the specified
      /// options and from one or more assemblies.
      /// </summary>
      /// <param name="baseType">the base type.  If an interface type is specified, collects
      /// all the non-interface classes that supports the interface</param>
      /// <param name="include">option flags for inclusion</param>
      /// <param name="assemblies">the assemblies to search for derived types</param>
      public DerivedTypesCollection( Type baseType, IncludeDerived include, IEnumerable<Assembly> assemblies )
         : this( baseType, include, IncludeDerived.None, assemblies )
      {
      }


      /// <summary>
      /// Collects the types that derive from a specified base type using the specified
      /// options and from one or more assemblies.
      /// </summary>
      /// <param name="baseType">the base type.  If an interface type is specified, collects
      /// all the non-interface classes that supports the interface</param>
      /// <param name="include">option flags for inclusion</param>
      /// <param name="exclude">option flags for exclusion</param>
      /// <param name="assemblies">the assemblies to search for derived types</param>
      public DerivedTypesCollection( Type baseType, IncludeDerived include, IncludeDerived exclude, IEnumerable<Assembly> assemblies )
      {
         // Collects candidates from every assembly first, so a single pass can match them against
         // the base type.
         var types = new List<Type>();
         foreach ( var ass in assemblies )
         {
            foreach ( var type in GetTypes( ass ) )
            {
               // When a ReflectionTypeLoadException is caught, its Types array holds null for each
               // type that failed to load. Those nulls are dropped here.
               if ( type != null )
                  types.Add( type );
            }
         }

         GetDerivedTypes( baseType, include, exclude, types, new Type[0] );
      }

      /// <summary>
      /// Initializes <see cref="DerivedTypesCollection" /> to collect the types
      /// that derive from a specified base type, using the specified options,
      /// looking in the current entry assembly, calling assembly, and the assembly
      /// containing the base type. 
      /// </summary>
      /// <param name="baseType">The base type.  If an interface type is specified, it collects
      /// all the non-interface classes that supports the interface</param>
      /// <param name="include">option flags</param>
      public DerivedTypesCollection( Type baseType, IncludeDerived include )
         : this( baseType, include, GetAssemblies( baseType ) )
      {
      }

      /// <summary>
      /// Initializes <see cref="DerivedTypesCollection" /> to collect the types
      /// that derive from a specified base type, using the specified options,
      /// looking in the current entry assembly, calling assembly, and the assembly
      /// containing the base type. 
      /// </summary>
      /// <param name="baseType">The base type.  If an interface type is specified, it collects
      /// all the non-interface classes that supports the interface</param>
      /// <param name="include">option flags for inclusion</param>
      /// <param name="exclude">option flags for exclusion</param>
      public DerivedTypesCollection( Type baseType, IncludeDerived include, IncludeDerived exclude )
         : this( baseType, include, exclude, GetAssemblies( baseType ) )
      {
      }

      /// <summary>
      /// Initializes <see cref="DerivedTypesCollection" /> to collect the types
      /// that derive from a specified base type, using the specified options
      /// and the types in the specified collection.
      /// </summary>
      /// <param name="baseType">The base type.  If an interface type is specified, it collects
      /// all the non-interface classes that supports the interface</param>
      /// <param name="include">option flags for inclusion</param>
      /// <param name="types">The types to be considered for the collection</param>
      public DerivedTypesCollection( Type baseType, IncludeDerived include, IEnumerable<Type> types )
         : this( baseType, include, IncludeDerived.None, types )
      {
      }

      /// <summary>
      /// Initializes <see cref="DerivedTypesCollection" /> to collect the types
      /// that derive from a specified base type, using the specified options
      /// and the types in the specified collection.
      /// </summary>
      /// <param name="baseType">The base type.  If an interface type is specified, it collects
      /// all the non-interface classes that supports the interface</param>
      /// <param name="include">option flags for inclusion</param>
      /// <param name="exclude">option flags for exclusion</param>
      /// <param name="types">The types to be considered for the collection</param>
      public DerivedTypesCollection( Type baseType, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> types )
         : this( baseType, include, exclude, types, new Type[0] )
      {
      }

      /// <summary>
      /// Initializes <see cref="DerivedTypesCollection" /> to collect the types
      /// that derive from a specified base type, using the specified options,
      /// and the types in the specified collectiontypes to exclude in the collection.
      /// </summary>
      /// <param name="baseType">The base type.  If an interface type is specified, it collects
      /// all the non-interface classes that supports the interface</param>
      /// <param name="include">option flags for inclusion</param>
      /// <param name="exclude">option flags for exclusion</param>
      /// <param name="types">The types to be considered for the collection</param>
      /// <param name="excludeTypes">The types to be left out of the collection</param>
      public DerivedTypesCollection( Type baseType, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> types, IEnumerable<Type> excludeTypes )
      {
         GetDerivedTypes( baseType, include, exclude, types, excludeTypes );
      }
      #endregion

      #region Static Members
      /// <summary>
      /// Returns the entry assembly, the assembly holding this class and the one declaring the
      /// type, in that order. Nulls and duplicates are left out. The entry assembly can be null,
      /// for example when the process was not started from a managed executable.
      /// </summary>
      public static IEnumerable<Assembly> GetAssemblies( Type type )
      {
         var asses = new[]{ Assembly.GetEntryAssembly(),
                            Assembly.GetExecutingAssembly(),
                            Assembly.GetAssembly( type ) };
         var results = new List<Assembly>();
         foreach ( var ass in asses )
         {
            if ( ( ass != null ) && ( !results.Contains( ass ) ) )
               results.Add( ass );
         }

         return results;
      }

      /// <summary>
      /// Takes a partial load over no types at all, so one unloadable type does not hide the rest
      /// of the assembly.
      /// </summary>
      private static Type[] GetTypes( Assembly ass )
      {
         try
         {
            return ass.GetTypes();
         }
         catch ( ReflectionTypeLoadException ex )
         {
            return ex.Types;
         }
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// The base type is tried first and only kept when IncludeDerived.Base is set. Trying it also
      /// lets BuildGenerics expand an open generic base. Interface bases match any type that
      /// implements them by full name; class bases are matched through TypeHelper.IsSubClass.
      /// </summary>
      private void GetDerivedTypes( Type baseType, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> types, IEnumerable<Type> excludeTypes )
      {
         //is the base a valid instance type? needed to handle generic definitions
         TryAdd( this, baseType, baseType, types, include, exclude, excludeTypes );

         //look in all the types for derived types which will fit the requirements...
         foreach ( Type type in types )
         {
            if ( baseType.IsInterface )
            {
               if ( type.GetInterface( baseType.FullName ) != null )
                  TryAdd( this, type, baseType, types, include, exclude, excludeTypes );
            }
            else if ( TypeHelper.IsSubClass( type, baseType, false ) )
               TryAdd( this, type, baseType, types, include, exclude, excludeTypes );
         }
      }

      /// <summary>
      /// A type on the exclusion list is neither added nor used to build generic types. Otherwise
      /// it is added once when any include flag matches and no exclude flag matches.
      /// </summary>
      static private void TryAdd( ICollection<Type> list, Type type, Type baseType, IEnumerable<Type> types, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> excludeTypes )
      {
         //check for base inclusion...
         if ( ( type != baseType ) || ( ( include & IncludeDerived.Base ) != 0 ) )
         {
            if ( !excludeTypes.Contains( type ) )
            {
               //try to include this type...
               if ( IsIncluded( type, include ) && !IsIncluded( type, exclude ) && !list.Contains( type ) )
                  list.Add( type );

               //generate bound generic types from the open generic base type specifying IncludeDerived.BuildGenerics...
               if ( ( include & IncludeDerived.BuildGenerics ) != 0 )
                  GenerateGenericHardTypes( list, type, types, include, exclude, excludeTypes );
            }
         }
      }

      /// <summary>
      /// Builds closed types from an open generic definition. Each type argument is filled from the
      /// types deriving from that parameter's class constraint.
      /// </summary>
      static private void GenerateGenericHardTypes( ICollection<Type> collection, Type baseType, IEnumerable<Type> types, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> excludeTypes )
      {
         //generates generic types from generic type defintions...
         if ( !baseType.IsGenericTypeDefinition )
            return;

         var parameterClasses = new List<List<Type>>();
         int argumentCount = 0;
         foreach ( var argument in baseType.GetGenericArguments() )
         {
            // Scanning stops at the first constraint that is an interface, a value-type marker or
            // object. A parameter without a usable class constraint therefore gets no list.
            foreach ( var constraint in argument.GetGenericParameterConstraints() )
            {
               if ( !constraint.IsClass || constraint == typeof( object ) )
                  break;

               // Adding baseType to the exclusions keeps the nested search from offering or
               // expanding this same definition again.
               parameterClasses.Add( new DerivedTypesCollection( constraint,
                                                                 IncludeDerived.All,
                                                                 IncludeDerived.None,
                                                                 types,
                                                                 new List<Type>( excludeTypes ) { baseType } ) );
            }

            //each argument needs exactly one list of classes, else the lists do not line up with the arguments...
            if ( parameterClasses.Count != ++argumentCount )
               return;
         }


         if ( parameterClasses.Count != baseType.GetGenericArguments().Length )
            return;

         foreach ( List<Type> parameters in GetParameterClasses( parameterClasses, new List<Type>(), 0 ) )
         {
            TryAdd( collection, baseType.MakeGenericType( parameters.ToArray() ), baseType, types, include, exclude, excludeTypes );
         }
      }

      /// <summary>
      /// Returns every combination that takes one type per level, in level order. For example,
      /// lists [A, B] and [C] give [A, C] and [B, C]. Any empty list yields no combinations, and
      /// the result size is the product of the list sizes.
      /// </summary>
      static private List<List<Type>> GetParameterClasses( List<List<Type>> parameterClasses, List<Type> parameters, int level )
      {
         if ( level >= parameterClasses.Count )
            return new List<List<Type>>() { parameters };

         var result = new List<List<Type>>();
         foreach ( Type type in parameterClasses[ level ] )
         {
            var newParameters = new List<Type>( parameters );
            newParameters.Add( type );

            var sublist = GetParameterClasses( parameterClasses, newParameters, level + 1 );
            result.AddRange( sublist );
         }

         return result;
      }

      #endregion

      #region Internal Methods
      /// <summary>
      /// The flags are combined with OR: a type passes when any one set flag describes it. For
      /// example, Concrete | Public accepts a public abstract class. Interfaces are abstract, so
      /// Concrete never admits them.
      /// </summary>
      internal static bool IsIncluded( Type type, IncludeDerived include )
      {
         //filter for inclusion/exclusion...
         return ( type.IsAbstract && !type.IsInterface && ( include & IncludeDerived.Abstract ) != 0 ) ||
                ( type.IsInterface && ( include & IncludeDerived.Interfaces ) != 0 ) ||
                ( !type.IsAbstract && ( include & IncludeDerived.Concrete ) != 0 ) ||
                ( type.IsPublic && ( include & IncludeDerived.Public ) != 0 ) ||
                ( !type.IsPublic && ( include & IncludeDerived.NonPublic ) != 0 ) ||
                ( type.IsGenericTypeDefinition && ( include & IncludeDerived.UnboundGenerics ) != 0 ) ||
                ( type.IsGenericType && !type.IsGenericTypeDefinition && ( include & IncludeDerived.BoundGenerics ) != 0 );
      }

      #endregion
   }
}
