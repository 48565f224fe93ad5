/*
 * Emits a new runtime type whose public class has one auto-style property per AddProperty call,
 * each backed by a private field. Properties are queued in a list with their name, type and value.
 * GenerateClass emits the type from the names and types only. GenerateClassAndCreateInstance then
 * creates an instance and assigns the queued values. Assembly, module and class names default to
 * fresh unique names.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Fax.Reflection
{
    public class ClassGenerator
    {
        public ClassGenerator()
        {
            // Each instance gets different default names, so classes generated by separate
            // generators do not clash unless the names are set explicitly.
            AssemblyName = GenerateUniqueName();
            ModuleName = GenerateUniqueName();
            ClassName = GenerateUniqueName();
        }

        public string AssemblyName { get; set; }
        public string ModuleName { get; set; }
        public string ClassName { get; set; }

        public static string GenerateUniqueName(string prefix = "")
        {
            // Example: an empty prefix gives "_" followed by a GUID in "N" format, which is 32 hex
            // digits without hyphens.
            return prefix + "_" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The queued properties, kept in call order. A duplicate name is queued twice.
        /// </summary>
        private readonly List<PropertyInfo> properties = new List<PropertyInfo>();

        public void AddProperty(string name, Type type, object value)
        {
            properties.Add(new PropertyInfo { Name = name, Value = value, ValueType = type });
        }

        public void AddProperty<TValue>(string name, TValue value)
        {
            // The type recorded is the static TValue, not the runtime type of value. Example:
            // AddProperty<object>("x", "s") declares the property as object.
            AddProperty(name, typeof(TValue), value);
        }

        public Type GenerateClass()
        {
            AppDomain appDomain = AppDomain.CurrentDomain;
            var assemblyName = new AssemblyName { Name = AssemblyName };
            // Each call defines a new in-memory dynamic assembly in the current AppDomain. Run
            // access means it can execute but cannot be saved, and calling twice produces two
            // separate types.
            AssemblyBuilder assemblyBuilder = appDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
            ModuleBuilder moduleBuilder = assemblyBuilder.DefineDynamicModule(ModuleName);
            // No constructor is defined, so TypeBuilder supplies a public parameterless one, which
            // Activator.CreateInstance relies on later.
            TypeBuilder typeBuilder = moduleBuilder.DefineType(ClassName, TypeAttributes.Public);

            foreach (PropertyInfo property in properties)
            {
                AddProperty(typeBuilder, property.Name, property.ValueType);
            }

            // CreateType finalizes the type. The builder cannot take more members afterwards.
            return typeBuilder.CreateType();
        }

        public object GenerateClassAndCreateInstance()
        {
            Type type = GenerateClass();

            // Every new instance starts with default field values until the loop below assigns the
            // queued values.
            object instance = Activator.CreateInstance(type);

            foreach (PropertyInfo property in properties)
            {
                // Each generated property is looked up by its name and the queued value is
                // assigned through reflection. The value must therefore be assignable to the
                // declared type.
                type.GetProperty(property.Name).SetValue(instance, property.Value, null);
            }

            return instance;
        }

        /// <code language="CIL">
        ///     .class public auto ansi  Person extends [mscorlib]System.Object
        ///     {
        ///     .method public hidebysig specialname
        ///     instance string get_CustomerName()  cil managed
        ///     {
        ///         ldarg.0 // Get `this` instance
        ///         ldfld string CustomerName // Get value of `this.CustomerName`
        ///         ret // Return result
        ///     }
        ///
        ///     .method public hidebysig specialname
        ///     instance void  set_CustomerName(string 'value')  cil managed
        ///     {
        ///         ldarg.0 // Get `this` instance
        ///         ldarg.1 // Pass in parameter
        ///         stfld string CustomerName // Set `this.CustomerName` to input parameter value
        ///         ret // Return unit
        ///     }
        ///     }
        /// </code>
        /// <code language="C#">
        ///     public class Person
        ///     {
        ///         public string CustomerName { get; set; }
        ///     }
        /// </code>
        private static void AddProperty(TypeBuilder builder, string name, Type type)
        {
            // Emits a property with a private backing field named "_" plus the name (for example
            // "Title" gets "_Title") and two accessor methods holding hand-written IL.
            PropertyBuilder property = builder.DefineProperty(name, PropertyAttributes.HasDefault, type, null);

            FieldBuilder field = builder.DefineField('_' + name, type, FieldAttributes.Private);

            // These attributes are shared by both accessor methods. SpecialName marks them as
            // property accessors.
            const MethodAttributes methodAttributes = MethodAttributes.FamANDAssem | MethodAttributes.Family | MethodAttributes.HideBySig | MethodAttributes.SpecialName;

            // The variable named setter holds the get_ method, which takes no arguments and
            // returns the property type.
            MethodBuilder setter = builder.DefineMethod("get_" + name, methodAttributes, type, Type.EmptyTypes);

            ILGenerator getIL = setter.GetILGenerator();
            // The getter IL loads this, reads the backing field, and returns it.
            getIL.Emit(OpCodes.Ldarg_0);
            getIL.Emit(OpCodes.Ldfld, field);
            getIL.Emit(OpCodes.Ret);

            // The variable named getter holds the set_ method, which returns void and takes one
            // argument of the property type.
            MethodBuilder getter = builder.DefineMethod("set_" + name, methodAttributes, null, new[] { type });

            ILGenerator setIL = getter.GetILGenerator();
            // The setter IL loads this (argument 0) and the incoming value (argument 1), then
            // stores the value into the backing field.
            setIL.Emit(OpCodes.Ldarg_0);
            setIL.Emit(OpCodes.Ldarg_1);
            setIL.Emit(OpCodes.Stfld, field);
            setIL.Emit(OpCodes.Ret);

            // Each method is attached by its role: the get_ method becomes the property's getter
            // and the set_ method becomes its setter.
            property.SetGetMethod(setter);
            property.SetSetMethod(getter);
        }

        /// <summary>
        /// Inside ClassGenerator this nested type hides System.Reflection.PropertyInfo, so every
        /// PropertyInfo here means this record.
        /// </summary>
        private class PropertyInfo
        {
            public string Name { get; set; }
            public object Value { get; set; }
            public Type ValueType { get; set; }
        }
    }
}
