using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Fax.Reflection
{
	/// <summary>
	/// Dynamically generate classes at run-time.
	/// </summary>
	public class ClassGenerator
	{
		/// <summary>
		/// Get or set the name of the assembly to dynamically create.
		/// </summary>
		public string AssemblyName { get; set; }

		/// <summary>
		/// Get or set the module contained in the dynamic assembly.
		/// </summary>
		public string ModuleName { get; set; }

		/// <summary>
		/// Get or set the name of the dynamically created class.
		/// </summary>
		public string ClassName { get; set; }

		/// <summary>
		/// Create a new <see cref="ClassGenerator" /> instance.
		/// </summary>
		public ClassGenerator()
		{
			// Random names avoid clashes between generators when several dynamic assemblies live
			// in one AppDomain.
			AssemblyName = GenerateUniqueName();
			ModuleName = GenerateUniqueName();
			ClassName = GenerateUniqueName();
		}

		/// <summary>
		/// Generate a unique name for a class, assembly, module, or member name.
		/// </summary>
		public static string GenerateUniqueName(string prefix = "")
		{
			// Example: prefix "P" gives "P_" followed by 32 hex digits; the default empty prefix
			// leaves a leading underscore.
			return prefix + '_' + Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// Add a new property to the generated class.
		/// </summary>
		public void AddProperty(string name, Type type, object value)
		{
			// Names are not checked here; a duplicate property name fails only when the type is
			// built.
			properties.Add(new PropertyInfo { Name = name, Value = value, ValueType = type });
		}

		/// <summary>
		/// Add a new property to the generated class.
		/// </summary>
		public void AddProperty<TValue>(string name, TValue value)
		{
			// The static type argument is used, so a value passed as object gets a property of
			// type object.
			AddProperty(name, typeof(TValue), value);
		}

		/// <summary>
		/// Create a new class.
		/// </summary>
		public Type GenerateClass()
		{
			var domain = AppDomain.CurrentDomain;
			var assemblyName = new AssemblyName
			{
				Name = AssemblyName,
			};
			// Each call defines a new run-only assembly under the same name, and the assembly
			// stays loaded until the AppDomain ends.
			var builder = domain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
			var module = builder.DefineDynamicModule(ModuleName);

			// create type
			var typeBuilder = module.DefineType(ClassName, TypeAttributes.Public);

			// define properties
			foreach (var property in properties)
			{
				AddProperty(typeBuilder, property.Name, property.ValueType);
			}

			// Only property types are fixed here; the stored values are applied by
			// GenerateClassAndCreateInstance.
			return typeBuilder.CreateType();
		}

		private readonly List<PropertyInfo> properties = new List<PropertyInfo>();

		/// <summary>
		/// Create and return an instance of the generated class.
		/// </summary>
		public object GenerateClassAndCreateInstance()
		{
			var type = GenerateClass();

			// create an instance to return
			var instance = Activator.CreateInstance(type);

			// set property values
			foreach (var property in properties)
			{
				var prop = type.GetProperty(property.Name);
				// The value must be assignable to the declared property type or SetValue throws.
				prop.SetValue(instance, property.Value, null);
			}
			return instance;
		}

		private static void AddProperty(TypeBuilder builder, string name, Type type)
		{
			PropertyBuilder pb = builder.DefineProperty(name, PropertyAttributes.HasDefault, type, null);
			// The backing field takes an underscore prefix, for example "Name" uses "_Name".
			FieldBuilder fb = builder.DefineField("_" + name, type, FieldAttributes.Private);

			// getter
			var getter = builder.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.Family | MethodAttributes.FamANDAssem | MethodAttributes.SpecialName | MethodAttributes.HideBySig, type, Type.EmptyTypes);
			var ilGenerator = getter.GetILGenerator();

			// Loads this and reads the backing field, so the getter returns the stored value.
			ilGenerator.Emit(OpCodes.Ldarg_0); // put 'this' on stack
			ilGenerator.Emit(OpCodes.Ldfld, fb); // put handle to our field onto the stack
			ilGenerator.Emit(OpCodes.Ret);

			// setter
			var setter = builder.DefineMethod("set_" + name, MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName, null, new[] { type });
			var setterIL = setter.GetILGenerator();

			// Loads this and the new value, then stores it in the backing field.
			setterIL.Emit(OpCodes.Ldarg_0); // put 'this' on stack
			setterIL.Emit(OpCodes.Ldarg_1); // put 'value' on stack
			setterIL.Emit(OpCodes.Stfld, fb);
			setterIL.Emit(OpCodes.Ret);

			// link through to getter/setter
			pb.SetGetMethod(getter);
			// Both accessors must be linked or reflection sees the property without a getter or
			// setter.
			pb.SetSetMethod(setter);
		}

		private class PropertyInfo
		{
			/// <summary>
			/// Get or set the name of the property.
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// Get or set the value of the property.
			/// </summary>
			public object Value { get; set; }


			/// <summary>
			/// Gets or sets the type of the value of the property.
			/// </summary>
			public Type ValueType { get; set; }
		}
	}
}
