using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace Fax.Reflection
{
    /// <summary>
    /// Contains helper methods for cloning.
    /// </summary>
    public static class Cloner
    {
        /// <summary>
        /// Maps each original to its clone for one top-level call on this thread. It is null
        /// between calls and is never shared across threads.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<object, object> clones;

        /// <summary>
        /// Identity comparison keeps objects that override Equals apart and lets cycles be
        /// detected.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        /// <summary>
        /// Clones an object using binary serialization.
        /// </summary>
        /// <param name="original">The original value.</param>
        /// <returns>The clone.</returns>
        /// <remarks>
        /// CAUTION: 
        /// Using this method involves boxing and unboxing as well as increased memory consumption.
        /// The objects is basically copied twice in the process because this method needs a temporary stream.
        /// The method <see cref="Clone{T}"/> is preferrable. Use it as a quick but possibly slower alternative.
        /// </remarks>
        public static object BinarySerializationClone(object original)
        {
            object result;
            // Every object in the graph must be serializable by BinaryFormatter, or Serialize
            // throws SerializationException.
            System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                formatter.Serialize(stream, original);
                // Rewinds the stream so Deserialize reads from the start of the serialized data.
                stream.Position = 0;

                result = formatter.Deserialize(stream);
                stream.Close();
            }

            return result;
        }

        /// <summary>
        /// Clones an object of the specified type.
        /// </summary>
        /// <typeparam name="T">The type of object being cloned.</typeparam>
        /// <param name="original">The original value.</param>
        /// <returns>The cloned object.</returns>
        public static T Clone<T>(T original)
        {
            if (original == null)
            {
                throw new ArgumentNullException("original");
            }

            // The outermost call creates the map, recurses into itself, and clears the map in
            // finally. The next call starts fresh even after an exception.
            if (clones == null)
            {
                clones = new Dictionary<object, object>(new ReferenceComparer());
                try
                {
                    return Clone(original);
                }
                finally
                {
                    clones = null;
                }
            }

            object existing;
            // An object already cloned in this call returns its existing clone. Shared references
            // stay shared and cycles end here.
            if (clones.TryGetValue(original, out existing))
            {
                return (T)existing;
            }

            Type originalType = original.GetType();
            T result;

            if (originalType.IsArray)
            {
                Array originalArray = (original as Array);
                // Array.Clone is shallow. The copy is registered before its elements are cloned,
                // so an array that contains itself resolves to the copy.
                Array copy = (Array)originalArray.Clone();
                clones[originalArray] = copy;

                // The rank is checked after Array.Clone, so multidimensional arrays throw here.
                if (originalType.GetArrayRank() != 1)
                {
                    throw new InvalidOperationException("Multidimensional arrays are not currently supported.");
                }

                for (int i = 0; i < originalArray.Length; i++)
                {
                    object elementValue = originalArray.GetValue(i);
                    // Nulls, strings, Type instances and value-type elements keep the shallow copy
                    // from Array.Clone.
                    if (elementValue != null && CanClone(elementValue))
                    {
                        object elementClone = Clone(elementValue);
                        copy.SetValue(elementClone, i);
                    }
                }

                result = (T)(object)copy;
            }
            else if (original != null && originalType.GetConstructors().Any((cons => cons.GetParameters().Length == 1 && cons.GetParameters()[0].ParameterType == originalType))) // special copy constructor
            {
                // A public constructor taking exactly the same type counts as a copy constructor.
                // Its result is used as is, with no field copying.
                result = (T)Activator.CreateInstance(originalType, original);
            }
            else if (original is ICloneable) // explicit clone method
            {
                // How deep this copy goes is up to the type's own Clone.
                result = (T)((ICloneable)original).Clone();
            }
            else if (original is ExceptionDetail)
            {
                // ExceptionDetail instances are returned as the same reference, not copied.
                result = original;
            }
            else // no direct cloning available, copy target
            {
                // Passing true allows a non-public parameterless constructor. A type without any
                // parameterless constructor throws MissingMethodException.
                result = (T)Activator.CreateInstance(originalType, true);
                Copy(original, result);
            }

            clones[original] = result;
            return result;
        }

        /// <summary>
        /// Copies attribute values from <paramref name="from"/> to <paramref name="to">to</paramref>.
        /// </summary>
        /// <param name="from">The source object.</param>
        /// <param name="to">The object to copy values to.</param>
        public static void Copy(object from, object to)
        {
            if (from == null)
            {
                throw new ArgumentNullException("from");
            }

            if (to == null)
            {
                throw new ArgumentNullException("to");
            }

            if (!from.GetType().IsClass)
            {
                throw new ArgumentException("Argument does not specify a class.", "from");
            }

            if (!to.GetType().IsClass)
            {
                throw new ArgumentException("Argument does not specify a class.", "to");
            }

            if (from.GetType() != to.GetType())
            {
                throw new ArgumentException("Both the from and to argument must specify the same class type.");
            }

            if (clones == null)
            {
                clones = new Dictionary<object, object>(new ReferenceComparer());
                try
                {
                    Copy(from, to);
                    return;
                }
                finally
                {
                    clones = null;
                }
            }

            // Create new instance of copyObject which will be populated
            // with values of the original instance which is provided.
            clones[from] = to;
            Type classType = from.GetType();
            // The from/to pair was registered just above, so a field pointing back at from
            // resolves to to instead of recursing forever.
            CopyByClass(classType, from, to);
        }

        /// <summary>
        /// Base classes are copied first because GetFields with Instance does not return private
        /// fields declared on base types. The walk stops before object.
        /// </summary>
        private static void CopyByClass(Type classType, object from, object to)
        {
            // First recurse to the base types and copy those fields as well.
            if (classType.BaseType != typeof(object))
            {
                CopyByClass(classType.BaseType, from, to);
            }

            // Loop through all fields and copy their values from the original
            // object to the cloned object.
            FieldInfo[] fields = classType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo fi in fields)
            {
                // A field's own attribute wins. Without one, attributes on the field's declared
                // type and then its base types apply, and the first found is used.
                object[] attributes = fi.GetCustomAttributes(typeof(CloneAttribute), false);
                if (attributes.Length == 0)
                {
                    // check the definition of the type.
                    attributes = GetCustomAttributes(fi.FieldType, typeof(CloneAttribute), true);
                }

                CloneAttribute cloneAttribute;
                if (attributes.Length > 0)
                {
                    cloneAttribute = (CloneAttribute)attributes[0];
                }
                else
                {
                    cloneAttribute = new CloneAttribute(CloneAction.Normal);
                }

                switch (cloneAttribute.Action)
                {
                    case CloneAction.Skip:
                        // do nothing.
                        break;
                    case CloneAction.Normal:
                        object original = fi.GetValue(from);
                        // Reference values other than strings and Types are deep cloned through
                        // the shared map. Value types are copied, so a struct's reference fields
                        // stay shared.
                        if (CanClone(original))
                        {
                            original = Clone(original);
                        }

                        fi.SetValue(to, original);
                        break;
                    case CloneAction.ForceValue:
                        fi.SetValue(to, cloneAttribute.Value);
                        break;
                    case CloneAction.SkipToChildren:
                        // Copies into the object already in the target's field. That field must be
                        // non-null, or Copy throws ArgumentNullException.
                        Copy(fi.GetValue(from), fi.GetValue(to));
                        break;
                    case CloneAction.ShallowCopy:
                        original = fi.GetValue(from);
                        fi.SetValue(to, original);
                        break;
                    default:
                        throw new InvalidOperationException(string.Format("Unsupported CloneAction '{0}'", cloneAttribute.Action));
                }
            }
        }

        /// <summary>
        /// Gets a list of custom attributes defined for this member, optionally looking recursively into base classes.
        /// </summary>
        /// <param name="type">The type of the member.</param>
        /// <param name="attributeType">The type of the attribute to look for.</param>
        /// <param name="inherit">Whether to also look for attributes in base classes.</param>
        /// <returns>The collection of found attributes.</returns>
        public static object[] GetCustomAttributes(Type type, Type attributeType, bool inherit)
        {
            // The do-while always checks the given type. Base types are added, most derived first,
            // only when inherit is true, and object is never checked.
            var attributes = new List<object>();
            do
            {
                attributes.AddRange(type.GetCustomAttributes(attributeType, false));
                type = type.BaseType;
            }
            while (inherit && type != null && type != typeof(object));

            return attributes.ToArray();
        }

        // Workaround for silly string.IsInterned
        private static bool CanClone(object value)
        {
            // Only reference types other than string and Type are cloned. Boxed value types are
            // copied by value when assigned.
            bool result = false;
            if (value != null)
            {
                Type type = value.GetType();
                if (type != typeof(string))
                {
                    if (type.IsClass && !type.Equals(typeof(Type)) && !type.IsSubclassOf(typeof(Type)))
                    {
                        result = true;
                    }
                    else if (type.IsArray)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }
    }
}
