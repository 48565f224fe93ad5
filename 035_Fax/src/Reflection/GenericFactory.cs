using System;
using System.Collections.Generic;

namespace Fax.Reflection
{
    /// <summary>
    /// Factory which helps with constructing generic types.
    /// </summary>
    public class GenericFactory
    {
        /// <summary>
        /// The default.
        /// </summary>
        private static readonly GenericFactory DefaultFactory = new GenericFactory();

        /// <summary>
        /// Gets the default provider.
        /// </summary>
        public static GenericFactory Default
        {
            // One shared instance. The factory holds no state, so sharing it across callers
            // changes nothing.
            get { return GenericFactory.DefaultFactory; }
        }

        /// <summary>
        /// Static allocation.
        /// </summary>
        /// <typeparam name="T">The template for which a property instance should be created.</typeparam>
        /// <returns>Instance of static type.</returns>
        public T New<T>()
        {
            // T needs a public parameterless constructor, or this throws MissingMethodException.
            // For value types it returns the default value.
            return Activator.CreateInstance<T>();
        }

        /// <summary>
        /// Static allocation.
        /// </summary>
        /// <typeparam name="T">The template for which a property instance should be created.</typeparam>
        /// <typeparam name="TArg">Type of argument to pass to constructor.</typeparam>
        /// <param name="arg">Type of argument to pass to constructor.</param>
        /// <returns>Instance of static type.</returns>
        public T New<T, TArg>(TArg arg)
        {
            // The constructor is chosen from the runtime type of arg, not TArg. A null arg matches
            // any reference-type parameter and may be ambiguous.
            return (T)Activator.CreateInstance(typeof(T), arg);
        }

        /// <summary>
        /// Static allocation.
        /// </summary>
        /// <typeparam name="T">The template for which a property instance should be created.</typeparam>
        /// <typeparam name="TArg1">Type of argument to pass to constructor</typeparam>
        /// <typeparam name="TArg2">Type of argument to pass to constructor.</typeparam>
        /// <param name="arg1">Type of argument to pass to constructor</param>
        /// <param name="arg2">Type of argument to pass to constructor.</param>
        /// <returns>Instance of static type.</returns>
        public T New<T, TArg1, TArg2>(TArg1 arg1, TArg2 arg2)
        {
            // Arguments must match a public constructor in order. Otherwise MissingMethodException
            // is thrown.
            return (T)Activator.CreateInstance(typeof(T), arg1, arg2);
        }

        /// <summary>
        /// Static allocation.
        /// </summary>
        /// <typeparam name="T">The template for which a property instance should be created.</typeparam>
        /// <typeparam name="TArg1">Type of argument to pass to constructor.</typeparam>
        /// <typeparam name="TArg2">Type of argument to pass to constructor.</typeparam>
        /// <typeparam name="TArg3">Type of argument to pass to constructor.</typeparam>
        /// <param name="arg1">Type of argument to pass to constructor.</param>
        /// <param name="arg2">Type of argument to pass to constructor.</param>
        /// <param name="arg3">Type of argument to pass to constructor.</param>
        /// <returns>Instance of static type.</returns>
        public T New<T, TArg1, TArg2, TArg3>(TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            return (T)Activator.CreateInstance(typeof(T), arg1, arg2, arg3);
        }

        /// <summary>
        /// Dynamic allocation.
        /// </summary>
        /// <param name="genericType">The generic type to construct, e. g. <c>typeof(IList{})</c>.</param>
        /// <param name="typeParamType">Type passed as generic argument, e. g. "string".</param>
        /// <param name="args">Arguments passed to the constructor.</param>
        /// <returns>New instance of the specified type.</returns>
        public object NewDynamic(Type genericType, Type typeParamType, params object[] args)
        {
            // genericType must be an open generic class definition taking one type argument. For
            // example, typeof(List<>) with typeof(string) gives a List<string>.
            return CreateGenericInstance(genericType, new[] { typeParamType }, args);
        }

        /// <summary>
        /// Dynamic allocation.
        /// </summary>
        /// <param name="genericType">The generic type to construct, e. g. <c>typeof(IList{})</c>.</param>
        /// <param name="typeParamType1">First type passed as generic argument, e. g. "string".</param>
        /// <param name="typeParamType2">Second type passed as generic argument, e. g. "int".</param>
        /// <param name="args">Arguments passed to the constructor.</param>
        /// <returns>New instance of the specified type.</returns>
        public object NewDynamic(Type genericType, Type typeParamType1, Type typeParamType2, params object[] args)
        {
            // For example, typeof(Dictionary<,>) with string and int and args { 10 } builds a
            // Dictionary<string, int> with capacity 10.
            return CreateGenericInstance(genericType, new[] { typeParamType1, typeParamType2 }, args);
        }

        /// <summary>
        /// Dynamic allocation.
        /// </summary>
        /// <param name="genericType">The generic type to construct, e. g. <c>typeof(IList{})</c>.</param>
        /// <param name="typeParamType1">First type passed as generic argument, e. g. "string".</param>
        /// <param name="typeParamType2">Second type passed as generic argument, e. g. "int".</param>
        /// <param name="typeParamType3">Third type passed as generic argument, e. g. "float".</param>
        /// <param name="args">Arguments passed to the constructor.</param>
        /// <returns>New instance of the specified type.</returns>
        public object NewDynamic(Type genericType, Type typeParamType1, Type typeParamType2, Type typeParamType3, params object[] args)
        {
            return CreateGenericInstance(genericType, new[] { typeParamType1, typeParamType2, typeParamType3 }, args);
        }

        /// <summary>
        /// Creates a new instance of the specified generic type.
        /// </summary>
        /// <param name="genericType">The generic type.</param>
        /// <param name="typeParameters">The type parameters.</param>
        /// <param name="args">The arguments.</param>
        /// <returns>Instance of the specified type.</returns>
        private static object CreateGenericInstance(Type genericType, Type[] typeParameters, object[] args)
        {
            // Throws ArgumentException when the number of type arguments does not match, and
            // InvalidOperationException when genericType is not a generic definition.
            Type concreteType = genericType.MakeGenericType(typeParameters);
            // An empty args array selects the public parameterless constructor. Interfaces and
            // abstract types cannot be created here.
            return Activator.CreateInstance(concreteType, args);
        }
    }
}
