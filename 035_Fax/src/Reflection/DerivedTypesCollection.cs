using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Fax.Reflection
{
    /// <summary>
    /// Provides a type-safe collection of <see cref="Type"/> instances that are derived from a specified base class.
    /// </summary>
    public class DerivedTypesCollection : List<Type>
    {
        /// <summary>
        /// Create a new collection from all loaded assemblies.
        /// </summary>
        /// <param name="baseType">Search for types derived from this base class.</param>
        /// <param name="include">Specifies which derived types to include.</param>
        /// <param name="assemblies">A collection of all loaded assemblies to inspect.</param>
        public DerivedTypesCollection(Type baseType, IncludeDerived include, IEnumerable<Assembly> assemblies) : this(baseType, include, IncludeDerived.None, assemblies)
        {

        }

        /// <summary>
        /// Flattens every assembly's types into one list with no extra excluded types. Types that
        /// failed to load come back as null entries and are dropped here.
        /// </summary>
        public DerivedTypesCollection(Type baseType, IncludeDerived include, IncludeDerived exclude, IEnumerable<Assembly> assemblies)
        {
            List<Type> allTypes = new List<Type>();
            foreach (Assembly assembly in assemblies)
            {
                foreach (Type type in GetTypes(assembly))
                {
                    if (type != null)
                    {
                        allTypes.Add(type);
                    }
                }
            }
            GetDerivedTypes(baseType, include, exclude, allTypes, new Type[0]);
        }

        /// <summary>
        /// Create a new collection from the assemblies associated with the base type.
        /// </summary>
        /// <param name="baseType">Search for types derived from this base class.</param>
        /// <param name="include">Specifies which derived types to include.</param>
        /// <remarks>
        /// <para>
        /// The assemblies will be determine from the given <see cref="Type"/> and a
        /// few selected well-known assemblies like the main entry assembly.
        /// </para>
        /// </remarks>
        public DerivedTypesCollection(Type baseType, IncludeDerived include) : this(baseType, include, GetAssemblies(baseType))
        {
        }

        /// <summary>
        /// Create a new collection from the assemblies associated with the base type.
        /// </summary>
        /// <param name="baseType">Search for types derived from this base class.</param>
        /// <param name="include">Specifies which derived types to include.</param>
        /// <param name="exclude">Specifies which derived types to always exclude, overriding "include".</param>
        /// <remarks>
        /// <para>
        /// The assemblies will be determine from the given <see cref="Type"/> and a
        /// few selected well-known assemblies like the main entry assembly.
        /// </para>
        /// </remarks>
        public DerivedTypesCollection(Type baseType, IncludeDerived include, IncludeDerived exclude) : this(baseType, include, exclude, GetAssemblies(baseType))
        {
        }

        /// <summary>
        /// Create a new collection from a given collection of types.
        /// </summary>
        /// <param name="baseType">Search for types derived from this base class.</param>
        /// <param name="include">Specifies which derived types to include.</param>
        /// <param name="types">A collection of types to inspect.</param>
        /// <remarks>
        /// <para>
        /// That was a collection of types instead of just assemblies because sometimes it is not possible to get the
        /// assemblies.  For example, when dealing with XML serialization, the properties of type <see cref="Type"/>
        /// are only stored as type names, and the inverse conversion must happen without access to assemblies.
        /// </para>
        /// </remarks>
        public DerivedTypesCollection(Type baseType, IncludeDerived include, IEnumerable<Type> types) : this(baseType, include, IncludeDerived.None, types)
        {
        }

        /// <summary>
        /// Create a new collection from a given collection of types.
        /// </summary>
        /// <param name="baseType">Search for types derived from this base class.</param>
        /// <param name="include">Specifies which derived types to include.</param>
        /// <param name="exclude">Specifies which derived types to always exclude, overriding "include".</param>
        /// <param name="types">A collection of types to inspect.</param>
        /// <remarks>
        /// <para>
        /// That was a collection of types instead of just assemblies because sometimes it is not possible to get the
        /// assemblies.  For example, when dealing with XML serialization, the properties of type <see cref="Type"/>
        /// are only stored as type names, and the inverse conversion must happen without access to assemblies.
        /// </para>
        /// </remarks>
        public DerivedTypesCollection(Type baseType, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> types) : this(baseType, include, exclude, types, new Type[0])
        {
        }

        /// <summary>
        /// Create a new collection from a given collection of types.
        /// </summary>
        /// <param name="baseType">Search for types derived from this base class.</param>
        /// <param name="include">Specifies which derived types to include.</param>
        /// <param name="exclude">Specifies which derived types to always exclude, overriding "include".</param>
        /// <param name="types">A collection of types to inspect.</param>
        /// <param name="excludeTypes">A collection of types to exclude always, regardless of configuration.</param>
        /// <remarks>
        /// <para>
        /// That was a collection of types instead of just assemblies because sometimes it is not possible to get the
        /// assemblies.  For example, when dealing with XML serialization, the properties of type <see cref="Type"/>
        /// are only stored as type names, and the inverse conversion must happen without access to assemblies.
        /// </para>
        /// </remarks>
        public DerivedTypesCollection(Type baseType, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> types, IEnumerable<Type> excludeTypes)
        {
            GetDerivedTypes(baseType, include, exclude, types, excludeTypes);
        }

        /// <summary>
        /// Return a list of assemblies that can be used to load derived types.
        /// </summary>
        /// <param name="type">Search for assemblies where derived types may exist.</param>
        /// <returns>Return a list of assemblies that can be used to load derived types.</returns>
        public static IEnumerable<Assembly> GetAssemblies(Type type)
        {
            // Search order is the entry assembly, then this library, then the base type's own
            // assembly. The entry assembly can be null, for example under unmanaged hosts, so
            // nulls are skipped. Duplicates are removed when two of these are the same assembly.
            Assembly[] assemblies = new Assembly[] { Assembly.GetEntryAssembly(), Assembly.GetExecutingAssembly(), Assembly.GetAssembly(type) };

            List<Assembly> results = new List<Assembly>();
            foreach (Assembly assembly in assemblies)
            {
                if (assembly != null && !results.Contains(assembly))
                {
                    results.Add(assembly);
                }
            }

            return results;
        }

        /// <summary>
        /// Returns whatever loaded even when some types fail, so one broken dependency does not
        /// hide the whole assembly.
        /// </summary>
        private static Type[] GetTypes(Assembly ass)
        {
            try
            {
                return ass.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Some of the types might be non-null.  Those that are null indicate problems
                // leading to failure to load.
                return ex.Types;
            }
        }

        private void GetDerivedTypes(Type baseType, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> types, IEnumerable<Type> excludeTypes)
        {
            // The base type is offered first, so when it is accepted it sits at the head of the
            // list.
            TryAdd(this, baseType, baseType, types, include, exclude, excludeTypes);

            foreach (Type type in types)
            {
                // Interfaces are matched by full name on the candidate type. Classes are matched
                // through TypeHelper.IsSubClass instead.
                if (baseType.IsInterface)
                {
                     if (type.GetInterface(baseType.FullName) != null)
                     {
                         TryAdd(this, type, baseType, types, include, exclude, excludeTypes);
                     }
                }
                else if (TypeHelper.IsSubClass(type, baseType, false))
                {
                    TryAdd(this, type, baseType, types, include, exclude, excludeTypes);
                }
            }
        }

        private static void TryAdd(ICollection<Type> list, Type type, Type baseType, IEnumerable<Type> types, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> excludeTypes)
        {
            // The base type itself passes only with IncludeDerived.Base set. An entry in
            // excludeTypes beats every flag.
            if ((type != baseType || (include & IncludeDerived.Base) != 0) && !excludeTypes.Contains(type))
            {
                // A type is added when it matches any include flag and no exclude flag. The
                // Contains check keeps the list free of duplicates, at a linear cost per add.
                if (IsIncluded(type, include) && !IsIncluded(type, exclude) && !list.Contains(type))
                {
                    list.Add(type);
                }

                // Generic expansion runs even when the open type itself was filtered out. An
                // unbound generic can therefore contribute closed forms without appearing itself.
                if ((include & IncludeDerived.BuildGenerics) != 0)
                {
                    GenerateGenericHardTypes(list, type, types, include, exclude, excludeTypes);
                }
            }
        }

        /// <summary>
        /// Closes an open generic over the classes derived from its argument constraints. Example:
        /// Foo&lt;T&gt; where T : Bar, and Bar has subclasses A and B, yields Foo&lt;A&gt; and
        /// Foo&lt;B&gt;, each still filtered by include and exclude.
        /// </summary>
        private static void GenerateGenericHardTypes(ICollection<Type> collection, Type baseType, IEnumerable<Type> types, IncludeDerived include, IncludeDerived exclude, IEnumerable<Type> excludeTypes)
        {
            if (!baseType.IsGenericTypeDefinition)
            {
                return;
            }

            List<List<Type>> collectionList = new List<List<Type>>();
            int argumentCount = 0;
            foreach (Type genericArgument in baseType.GetGenericArguments())
            {
                foreach (Type constraint in genericArgument.GetGenericParameterConstraints())
                {
                    // Quit upon finding any constraint that isn't a class or is an object.
                    if (!constraint.IsClass || constraint == typeof(object))
                    {
                        // An object or non-class constraint ends the scan of that argument's
                        // constraints. Lists already added for it are kept.
                        break;
                    }

                    // The open generic is added to the exclusions of the nested search so it is
                    // not expanded inside its own constraint search again.
                    collectionList.Add(new DerivedTypesCollection(constraint, IncludeDerived.All, IncludeDerived.None, types, new List<Type>(excludeTypes) { baseType }));
                }

                // The definition can only be closed when every argument has exactly one class list.
                if (collectionList.Count != ++argumentCount)
                {
                    return;
                }
            }

            // Without one list per generic argument no closed type can be built.
            if (collectionList.Count != baseType.GetGenericArguments().Length)
            {
                return;
            }

            // Every combination of one class per list is tried. Example: lists [A, B] and [C] give
            // [A, C] and [B, C]. An empty list yields no combinations.
            foreach (List<Type> parameterClasses in GetParameterClasses(collectionList, new List<Type>(), 0))
            {
                TryAdd(collection, baseType.MakeGenericType(parameterClasses.ToArray()), baseType, types, include, exclude, excludeTypes);
            }
        }

        private static List<List<Type>> GetParameterClasses(List<List<Type>> parameterClasses, List<Type> parameters, int level)
        {
            // Once past the last list, the accumulated parameters form one complete combination.
            // With zero lists this is a single empty combination.
            if (level >= parameterClasses.Count)
            {
                return new List<List<Type>> { parameters };
            }

            List<List<Type>> results = new List<List<Type>>();
            foreach (Type type in parameterClasses[level])
            {
                List<Type> nextParameters = new List<Type>(parameters) { type };
                List<List<Type>> subList = GetParameterClasses(parameterClasses, nextParameters, level + 1);
                results.AddRange(subList);
            }    

            return results;        
        }

        /// <summary>
        /// The flags are ORed, so matching any one of them includes the type. Interfaces are
        /// abstract, so Concrete alone never includes them.
        /// </summary>
        internal static bool IsIncluded(Type type, IncludeDerived include)
        {
            if (type.IsAbstract && !type.IsInterface && (include & IncludeDerived.Abstract) != 0)
            {
                return true;
            }

            if (type.IsInterface && (include & IncludeDerived.Interfaces) != 0)
            {
                return true;
            }

            if (!type.IsAbstract && (include & IncludeDerived.Concrete) != 0)
            {
                return true;
            }

            if (type.IsPublic && (include & IncludeDerived.Public) != 0)
            {
                return true;
            }

            if (!type.IsPublic && (include & IncludeDerived.NonPublic) != 0)
            {
                return true;
            }

            if (type.IsGenericTypeDefinition && (include & IncludeDerived.UnboundGenerics) != 0)
            {
                return true;
            }

            // BoundGenerics means constructed generics such as List<int>, never open definitions.
            return type.IsGenericType && !type.IsGenericTypeDefinition && (include & IncludeDerived.BoundGenerics) != 0;
        }
    }
}
