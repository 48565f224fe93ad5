/*
 * Deep-copies object graphs by reflection. A per-thread map from each original to its copy makes
 * shared references and cycles resolve to a single copy. The outermost Clone or Copy call creates
 * the map, recurses into the same method to do the work, and clears the map in a finally block.
 * Clone tries, in order: copying an array element by element, a public copy constructor,
 * ICloneable, returning an ExceptionDetail unchanged, and finally building an empty instance whose
 * fields CopyByClass fills from the base class down, following any CloneAttribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.ServiceModel;

namespace Fax.Reflection
{
    public static class Cloner
    {
        /// <summary>
        /// Null means no clone is in progress on this thread; each thread gets its own map, so
        /// concurrent clones do not share entries.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<object, object> clones;

        /// <summary>
        /// Matches by object identity through RuntimeHelpers.GetHashCode and ignores overridden
        /// Equals and GetHashCode, so two equal but distinct objects still get separate copies.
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
        /// Works apart from the map and round-trips the whole graph through BinaryFormatter, so
        /// every object in the graph must be serializable.
        /// </summary>
        public static object BinarySerializationClone(object original)
        {
            IFormatter serializer = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, original);
                stream.Position = 0;
                object result = serializer.Deserialize(stream);
                stream.Close();
                return result;
            }
        }

        public static T Clone<T>(T original)
        {
            if (original == null)
            {
                throw new ArgumentNullException("original");
            }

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
            // Returns the copy already made for this exact instance. This is how a second
            // reference to the same object, or a cycle back to an array or to a fallback-branch
            // object, resolves to one copy.
            if (clones.TryGetValue(original, out existing))
            {
                return (T)existing;
            }

            Type originalType = original.GetType();
            T clone;

            if (originalType.IsArray)
            {
                Array originalArray = ((Array)(object)original);
                // Array.Clone makes a shallow copy, which is registered before the elements are
                // visited. Elements are then replaced with clones only where CanClone allows, so
                // for object[] { "a", list } the string is shared and the list is cloned.
                Array cloneArray = (Array)originalArray.Clone();
                clones[originalArray] = cloneArray;

                if (originalType.GetArrayRank() != 1)
                {
                    throw new InvalidOperationException("Multidimensional arrays are not currently supported.");
                }

                for (int i = 0; i < originalArray.Length; i++)
                {
                    object element = originalArray.GetValue(i);
                    if (element != null && CanClone(element))
                    {
                        object cloneElement = Clone(element);
                        cloneArray.SetValue(cloneElement, i);
                    }
                }

                clone = (T)(object)cloneArray;
            }
            else if (original != null && originalType.GetConstructors().Any(cons => cons.GetParameters().Length == 1 && cons.GetParameters()[0].ParameterType == originalType))
            {
                // Anything with a copy constructor is given the chance to do copying itself through that constructor.
                // This way, private state does not have to be known here to be cloned.
                clone = (T)Activator.CreateInstance(originalType, original);
            }
            else if (original is ICloneable)
            {
                // The copy is only as deep as that Clone implementation makes it.
                clone = (T)(object)((ICloneable)original).Clone();
            }
            else if (original is ExceptionDetail)
            {
                // Slightly nasty hack to fix http://stackoverflow.com/questions/16593309/cannot-create-instance-of-a-wcf-exceptiondetail-class
                // But this won't fix every type that somehow finds it's way here. Not sure what is the proper fix.
                clone = original;
            }
            else
            {
                // Uses the parameterless constructor even when it is not public, and a type
                // without one throws MissingMethodException. Copy accepts only classes, so a value
                // type that reaches this branch throws ArgumentException.
                clone = (T)Activator.CreateInstance(originalType, true);
                Copy(original, clone);
            }

            clones[original] = clone;
            return clone;
        }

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

            // The target is registered before any field is copied, so a field that points back to
            // from receives to instead of a new copy.
            clones[from] = to;
            Type classType = from.GetType();
            CopyByClass(classType, from, to);
        }

        private static void CopyByClass(Type classType, object from, object to)
        {
            // Base classes are copied first. Walking each level is what reaches private fields
            // declared in base classes, which GetFields on the derived type does not return.
            if (classType.BaseType != typeof(object))
            {
                CopyByClass(classType.BaseType, from, to);
            }

            FieldInfo[] fields = classType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo field in fields)
            {
                object attr = field.GetCustomAttributes(typeof(CloneAttribute), false);

                if (((object[])attr).Length == 0)
                {
                    // When the field itself has no attribute, the field's declared type and its
                    // base classes are checked. The first attribute found wins; otherwise the
                    // action is Normal.
                    attr = GetCustomAttributes(field.FieldType, typeof(CloneAttribute), true);
                }

                CloneAttribute cloneAttribute;
                if (((object[])attr).Length > 0)
                {
                    cloneAttribute = (CloneAttribute)((object[])attr)[0];
                }
                else
                {
                    cloneAttribute = new CloneAttribute(CloneAction.Normal);
                }

                switch (cloneAttribute.Action)
                {
                    case CloneAction.Skip:
                        break;

                    case CloneAction.Normal:
                        object copyObj = field.GetValue(from);
                        // Strings, Type objects, value types and null are assigned as they are;
                        // other objects and arrays are cloned through the shared map.
                        if (CanClone(copyObj))
                        {
                            copyObj = Clone(copyObj);
                        }
                        field.SetValue(to, copyObj);
                        break;

                    case CloneAction.ForceValue:
                        field.SetValue(to, cloneAttribute.Value);
                        break;

                    case CloneAction.SkipToChildren:
                        // Copies into the object already held in the target's field, so both
                        // fields must hold non-null objects of the same class or Copy throws.
                        Copy(field.GetValue(from), field.GetValue(to));
                        break;

                    case CloneAction.ShallowCopy:
                        object fromObj = field.GetValue(from);
                        field.SetValue(to, fromObj);
                        break;

                    default:
                        throw new InvalidOperationException(string.Format("Unsupported CloneAction '{0}'", cloneAttribute.Action));
                }
            }
        }

        public static object[] GetCustomAttributes(Type type, Type attributeType, bool inherit)
        {
            List<object> attributes = new List<object>();
            // The do-while checks the given type even when inherit is false; with inherit it walks
            // the base types up to, but not including, object.
            do
            {
                attributes.AddRange(type.GetCustomAttributes(attributeType, false));
                type = type.BaseType;
            }
            while (inherit && type != null && type != typeof(object));

            return attributes.ToArray();
        }

        /// <summary>
        /// For example, 5 and "x" give false, while a List&lt;int&gt; or an int[] gives true.
        /// </summary>
        private static bool CanClone(object value)
        {
            bool canClone = false;

            if (value != null)
            {
                Type type = value.GetType();
                if (type != typeof(string))
                {
                    if (type.IsClass && !type.Equals(typeof(Type)) && !type.IsSubclassOf(typeof(Type)))
                    {
                        canClone = true;
                    }
                    else if (type.IsArray)
                    {
                        canClone = true;
                    }
                }
            }

            return canClone;
        }
    }
}
