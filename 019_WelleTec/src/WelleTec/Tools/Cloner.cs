using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Reflection;
using WelleTec.Tools.Types;

namespace WelleTec.Tools
{
	/// <summary>
	/// This class provides two methods for cloning objects.  The first uses
	/// serialization to create a deep clone of the object, allowing you to 
	/// copy all values from all object.  The second uses reflection to copy
	/// each instance property and field to another object.  Fields can be 
	/// marked with a clone action (may be skip, shallow or deep) to override
	/// the default action of deep copying the value.  
	/// This class was written with the purpose of being able to copy and paste
	/// it from one project to another with no other implementation other than
	/// Cloner.Clone, but some obvious current limitations are,
	/// 1. The BinarySerializationClone requires that types be marked as serializable
	/// 2. BinarySerializationClone requires key references to be marked as IDictionarySerializable if need to serialize them
	/// 3. Multidimensional arrays are not supported
	/// </summary>
	public static class Cloner
	{
		// The clones made so far in the running Clone call, so back-references and shared
		// references are cloned once.
		[ThreadStatic]
		private static Dictionary<object, object> clones;

		private sealed class ReferenceComparer : IEqualityComparer<object>
		{
			bool IEqualityComparer<object>.Equals(object x, object y) { return ReferenceEquals(x, y); }
			int IEqualityComparer<object>.GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
		}

		/// <summary>
		/// Creates a clone of the object and all of its values by serializing the
		/// object to a in-memory stream and then deserializing it to a new object.
		/// This method will require that the specified object and its values be
		/// marked serializable.
		/// </summary>
		/// <param name="original">The original object instance to copy from</param>
		/// <returns>A copy of the original object</returns>
		public static object BinarySerializationClone(object original)
		{
			//create a return object
			object ret = null;

			//create a formatter for serializing
			IFormatter formatter = new BinaryFormatter();

			//create a stream to serialize and deserialize through
			using(MemoryStream mem = new MemoryStream())
			{
				//serialize the original object to the memory stream
				formatter.Serialize(mem, original);

				//set our stream back to the beginning
				mem.Position = 0;

				//deserialize the object from the stream we just serialized the
				//original object to, allowing us to create a deep copy of the object
				ret = formatter.Deserialize(mem);
				mem.Close();
			}

			//return the new object copy
			return ret;
		}

		/// <summary>
		/// Create a deep clone of the object and its values by using
		/// reflection to create new instances of values and assign them
		/// onto new instances.  Explicit fields marked as shallow will 
		/// copy only the top instance, marked as skip will avoid copying 
		/// or setting at all, and by default deep clones will be created
		/// by cloning them as you go.
		/// An object reached twice, such as through a back-reference to a parent,
		/// is cloned once and the clone is shared.
		/// </summary>
		/// <param name="original">The original object instance to copy from</param>
		/// <returns>A copy of the original object</returns>
		public static object Clone(object original)
		{
			// A boxed struct passed here reaches Copy, which rejects non-class types; only calls
			// made through CanClone are limited to classes and arrays. Non-array types need a
			// parameterless constructor, which may be non-public.
			if(original == null)
				throw new ArgumentNullException("original");

			if(clones == null)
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
			if(clones.TryGetValue(original, out existing))
				return existing;

			//get the type
			Type type = original.GetType();

			//set a return object
			object ret = null;

			//array clone
			if(type.IsArray)
			{
				//type is an array so we cast it to an array
				Array originalArray = (Array)original;

				//use the clone function on the array object to create a base 
				//of our new array
				Array newArray = (Array)originalArray.Clone();
				clones[original] = newArray;

				//multidimensional arrays currently unsupported
				if(type.GetArrayRank() != 1)
					throw new InvalidOperationException("Multidimensional arrays are not currently supported.");

				//iterate the array copying every cloneable value over the 
				//same indexed value in the new array
				for(int i = 0; i < originalArray.Length; i++)
				{
					//get the value
					object value = originalArray.GetValue(i);

					//clone the value if there is one and it needs to be cloned
					if(value != null
						&& CanClone(value))
					{
						//set the cloned copy of the value into the new array
						object newValue = Cloner.Clone(value);
						// Array.Clone already copied every element by reference. Only class
						// elements other than strings and Type objects are replaced by their own
						// deep clones, so value types and strings keep the shallow copy.
						newArray.SetValue(newValue, i);
					}
				}

				//set the return value
				ret = newArray;
			}//class clone
			else
			{
				//create a new instance of the object to return
				ret = Activator.CreateInstance(type, true);
				clones[original] = ret;

				//copy the values over
				Copy(original, ret);
			}
			//return the final object
			return ret;
		}
		/// <summary>
		/// Copies values from one instance of a class to another instance of the
		/// same class. Classes in the hierarchy are transversed to the top to 
		/// copy base classes first and progress down the hierarchy copying 
		/// properties of inheriting classes down to the inheriting class that
		/// exists as the top level type of the object.
		/// </summary>
		/// <param name="from">The object to copy from</param>
		/// <param name="to">The object to copy to</param>
		public static void Copy(object from, object to)
		{
			//verify objects are set and are the same class
			if(from == null)
				throw new ArgumentNullException("from");
			if(to == null)
				throw new ArgumentNullException("to");
			// Value types are rejected, so a struct cannot be the root of a Copy.
			if(!from.GetType().IsClass)
				throw new ArgumentException("Argument does not specify a class.", "from");
			if(!to.GetType().IsClass)
				throw new ArgumentException("Argument does not specify a class.", "to");
			// Types must match exactly; a derived instance cannot be copied into its base type or
			// the other way round.
			if(from.GetType() != to.GetType())
				throw new ArgumentException("Both the from and to argument " +
					"must specify the same class type.");
			
			//get the type of the objects
			Type type = from.GetType();

			//start recursively copying by class starting at the top of the 
			//class hierarchy
			CopyByClass(type, from, to);
		}

		/// <summary>
		/// Copies the fields in the given type from the given from instance to 
		/// the given to instance.  It copies the values in order starting with
		/// class types then progresses down the inheritance tree to the top 
		/// most class type, copying the values only of the fields defined by
		/// the particular class type.
		/// </summary>
		/// <param name="classType">The type to copy at this level</param>
		/// <param name="from">The object instance of the specified type to copy 
		/// field values from</param>
		/// <param name="to">The object instance of the specified type to copy
		/// field values to</param>
		private static void CopyByClass(Type classType, object from, object to)
		{
			//recurse the base type up the hierarchy chain
			if(classType.BaseType != null && classType.BaseType != typeof(System.Object))
				CopyByClass(classType.BaseType, from, to);

			//copy every field in this class level from the object to the object
			FieldInfo[] fields = classType.GetFields(BindingFlags.Public 
                | BindingFlags.NonPublic | BindingFlags.Instance);
			// Private fields of a base type are only returned for that base type itself. That is
			// why every level up to, but not including, Object is walked, base first.
			foreach(FieldInfo field in fields)
			{
				//get the correct clone actions to take
				object value = null;
				//get the correct clone action. start by checking for a field-level 
				//attribute, then fall back to an attribute on the field's type and
				//default to normal if neither exists
				object[] attributes = field.GetCustomAttributes(typeof(CloneAttribute), false);
				// The field's own attribute wins over one on the field's type; with neither, the
				// field is handled as Normal. Only the first attribute found is used.
				CloneAttribute cloneAttribute = null;

				//fall back to the field type's attribute if no field-specific attribute exists
				if(attributes.Length == 0)
					//if no field attribute is found we use the field type to get the attribute
					attributes = Reflections.GetCustomAttributes(
						field.FieldType, typeof(CloneAttribute), true);
				//if we found an attribute use it, if not default to normal operation
				if(attributes.Length > 0)
					cloneAttribute = ((CloneAttribute)attributes[0]);
				else
					cloneAttribute = new CloneAttribute(CloneAction.Normal);

				//execute specific behavior by clone action
				switch(cloneAttribute.Action)
				{
					// The target keeps whatever value its constructor gave the field.
					case CloneAction.Skip:
						//don't do anything
						break;
					// Strings, value types and Type objects are assigned as they are; every other
					// object goes through Clone again.
					case CloneAction.Normal:
						//get the field value
						value = field.GetValue(from);

						//clone if we can
						if(CanClone(value))
							value = Cloner.Clone(value);

						//set the value on the target
						field.SetValue(to, value);
						break;
					// Value must be assignable to the field's type, or SetValue throws.
					case CloneAction.ForceValue:
						//set the value on the target with the value specified in
						//the attribute
						field.SetValue(to, cloneAttribute.Value);
						break;
					// This copies into the object the target already holds. The target's
					// constructor must have created it, and it must be the same class as the
					// source value; a null on either side makes Copy throw.
					case CloneAction.SkipToChildren:
						//get the value from the source and attempt to copy to the 
						//new object
						Copy(field.GetValue(from), field.GetValue(to));
						break;
					// The clone and the original share this reference.
					case CloneAction.ShallowCopy:
						//get the value to set
						value = field.GetValue(from);

						//set the value to the new object
						field.SetValue(to, value);
						break;
					default:
						throw new InvalidOperationException(
							String.Format("Unsupported CloneAction '{0}'",
								cloneAttribute.Action.ToString()));
				}
			}
		}

		/// <summary>
		/// Determines if an object value should be cloned to have it's instance
		/// copied. Objects and object arrays should generally be cloned you don't
		/// want references to.  Primitives and value types should generally not 
		/// be cloned as they are going to be copied by value regardless, also 
		/// strings should not be cloned because they are immutable.  There 
		/// are several checks on this method that can be modified to the needs
		/// of your project, and some other discussions about designating objects
		/// to be cloned or not.  Because this function checks for 
		/// System.Type.IsClass it returns false for value type objects
		/// because they are declared in C# as structs.
		/// </summary>
		/// <param name="value">The object value to check for cloning</param>
		/// <returns>true if the object value should be cloned, false otherwise</returns>
		private static bool CanClone(object value)
		{
			//return value
			bool ret = false;

			//check for some criteria to see if the object can be cloned
			if(value != null)
			{
				//get the type of the object
				Type type = value.GetType();

				//compile a series of checks to determine if the object can be
				//cloned.
				if(type != typeof(String))
				{
					//check if it is a class type outright
					if(type.IsClass && !type.Equals(typeof(Type))
						&& !type.IsSubclassOf(typeof(Type)))
						ret = true;
					//check if it is an array type
					else if(type.IsArray)
						ret = true;
				}//end if not string type
			}//end if value not null

			//return the contained result
			return ret;
		}
	} //end class
} //end namespace
