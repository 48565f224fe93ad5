using System;

namespace Fax.Reflection
{
    /// <summary>
    /// This class is here so that the correct CreateInstance override can be bound dynamically at runtime.
    /// Without this class, any time you want to create an instance of a type whose ctors take more than two args,
    /// it will error if you did not compile with the correct number of type args.
    /// Theoretically, this should be faster than Activator.CreateInstance.
    /// </summary>
    public class GenericFactory
    {
        /// <summary>
        /// Shared instance; the factory holds no state.
        /// </summary>
        private static readonly GenericFactory @default = new GenericFactory();
        public static GenericFactory Default { get { return @default; } }

        public T New<T>()
        {
            // T needs a public parameterless constructor.
            return Activator.CreateInstance<T>();
        }

        public T New<T, TArg>(TArg arg)
        {
            // The constructor is chosen by the runtime types of the arguments, not by TArg.
            return (T)Activator.CreateInstance(typeof(T), arg);
        }

        public T New<T, TArg1, TArg2>(TArg1 arg1, TArg2 arg2)
        {
            return (T)Activator.CreateInstance(typeof(T), arg1, arg2);
        }

        public T New<T, TArg1, TArg2, TArg3>(TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            return (T)Activator.CreateInstance(typeof(T), arg1, arg2, arg3);
        }

        /// <summary>
        /// genericType must be an open definition whose type parameter count matches, e.g.
        /// typeof(List&lt;&gt;) with typeof(int) builds a List&lt;int&gt;.
        /// </summary>
        public object NewDynamic(Type genericType, Type typeParamType, params object[] args)
        {
            return CreateGenericInstance(genericType, new[] { typeParamType }, args);
        }

        public object NewDynamic(Type genericType, Type typeParamType1, Type typeParamType2, params object[] args)
        {
            return CreateGenericInstance(genericType, new[] { typeParamType1, typeParamType2 }, args);
        }

        public object NewDynamic(Type genericType, Type typeParamType1, Type typeParamType2, Type typeParamType3, params object[] args)
        {
            return CreateGenericInstance(genericType, new[] { typeParamType1, typeParamType2, typeParamType3 }, args);
        }

        private static object CreateGenericInstance(Type genericType, Type[] typeParameters, object[] args)
        {
            // MakeGenericType throws ArgumentException when the type argument count does not
            // match.
            Type instanceType = genericType.MakeGenericType(typeParameters);
            return Activator.CreateInstance(instanceType, args);
        }
    }
}
