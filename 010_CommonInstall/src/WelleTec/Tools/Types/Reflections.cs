using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace WelleTec.Tools.Types
{
    /// <summary>
    /// 	<para>
    /// 		Basic class for utilizing .NET's reflections capabilities.
    /// 	</para>
    /// 	<para>
    /// 		The class has also several method for converting and copying objects and their
    /// 		fields or properties into and from any <see cref="DataRow" /> or <see cref="DataTable" />.
    ///         </para>
    /// </summary>
    public static class Reflections
    {
        private const BindingFlags c_bfAccessFlags =
                BindingFlags.Instance
            |   BindingFlags.Public
            |   BindingFlags.NonPublic
            ;
        /// <summary>
        /// Finds all <see cref="Type">types</see> that inherit the specified class.
        /// </summary>
        public static Type[] FindSubClassesOf(System.Type baseClass)
        {
            // Rejects a null base type up front so the scan below never runs with nothing to
            // compare against.
            if (baseClass == null)
            {
                throw new System.ArgumentNullException("baseClass");
            }

            // Only classes can have subclasses, so interfaces, enums and structs are turned away
            // here rather than giving an empty result.
            if (!baseClass.IsClass)
            {
                throw new System.ArgumentException("Must be a class.","baseClass");
            }

            System.Collections.Generic.List<System.Type> list = new System.Collections.Generic.List<System.Type>();
            
            // Every assembly loaded in the current AppDomain is scanned, so the result depends on
            // what has been loaded at call time. An assembly loaded later is not searched.
            foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                // GetTypes throws ReflectionTypeLoadException if any type in an assembly cannot be
                // loaded, and that ends the whole search.
                foreach (System.Type type in assembly.GetTypes())
                {
                    // IsSubclassOf is false for the base class itself, so baseClass is never part
                    // of the result.
                    if (type.IsSubclassOf(baseClass))
                    {
                        list.Add(type);
                    }
                }
            }
            // Copies the list into an array of exactly the same length. With no matches this is an
            // empty array, not null.
            System.Type[] rval = new System.Type[list.Count];
            list.CopyTo(rval);
            return rval;
        }

        /// <summary>
        /// Matches a <see cref="TypeCode"/> to an object, performing a loose search for the
        /// best match.  For example, an object could return may be <c>TypeCode.Int32</c> may
        /// also be convertible to <c>String</c>, <c>DateTime</c>,...
        /// </summary>
        /// <param name="oValue">Value for which you are trying to find a matching <see cref="System.TypeCode"/></param>
        /// <returns>TypeCode that matches</returns>
        /// <remarks>The order is performed semi-arbitrarily and might need tweaking for
        /// extreme cases where the type of a value could go either way.</remarks>
        public static TypeCode GetTypeOfValue(Object oValue)
        {
            // The order of this array is the order of preference. The first code that the value
            // converts to wins, so "2020" would be reported as DateTime if it parsed as one before
            // Int32 were tried.
            TypeCode[] rgTypes =
                new TypeCode [] {
                                    TypeCode.DateTime,
                                    TypeCode.Int32,
                                    TypeCode.Double,
                                    TypeCode.String
                                };
            
            foreach (TypeCode typeCode in rgTypes)
            {
                try
                {
                    // Any conversion failure (format, cast or overflow) is swallowed and the next
                    // type code is tried.
                    if (Convert.ChangeType(oValue,typeCode)  != null)
		            {
		                // ChangeType to String returns null for a null value, so a null input
		                // never matches and falls through to Object.
		                return typeCode;	
		            }        
                }
                catch (Exception)
                {
                }
            }
            // Reached only when no candidate produced a non-null result, for example for a null
            // value.
            return TypeCode.Object;
        }

        /// <summary>
        /// Gets the value for an object's property name
        /// </summary>
        /// <param name="strName">Name of the property or sub property (nested by dot)</param>
        /// <param name="oObj">Object whos property is to be requested</param>
        /// <returns>Value of the specified object's property.</returns>
        public static Object GetPropertyValue(String strName, Object oObj)
        {
            // A thin wrapper: a dotted path still resolves the middle segments as fields or
            // properties, and only the final member is restricted to properties.
            return GetMemberValue(strName,oObj,MemberTypes.Property);
        }

        /// <summary>
        /// Gets the value for an object's property name
        /// </summary>
        /// <param name="strName">Name of the property, field or sub properties / fields (nested by dot)</param>
        /// <param name="oObj">Object whose value is to be requested</param>
        /// <param name="types">Type of members desired</param>
        /// <returns>Value of the specified object's member.</returns>
        public static Object GetMemberValue(String strName, Object oObj, MemberTypes types)
        {
            // Resolves one dotted segment per call and recurses on the rest, e.g. "A.B.C" reads A,
            // then "B.C" on that result.
            Object oRval = null;

            Control control = oObj as Control;
            // A WinForms control created on another thread must be read on its own UI thread.
            // Invoke marshals the whole call there and blocks until it returns.
            if (control != null && control.InvokeRequired)
            {
                // The delegate re-enters this same method on the UI thread, where InvokeRequired
                // is false, so the call does not loop.
                oRval = control.Invoke (
                            new GetMemberValueDelegate(GetMemberValue),
                            new Object[] {strName,oObj,types}
                            );
            }
            else
            {
                // Nested property?
                String strSubMember = null;
                // Only the first dot is split here, so strSubMember keeps any further dots for the
                // recursive call.
                Int32 iDelimPos = strName.IndexOf('.');
                if (iDelimPos >= 0)
                {
                    strSubMember = strName.Substring(iDelimPos+1);
                    strName = strName.Substring(0,iDelimPos);
                }

                MemberTypes memberTypes = types;
                if (strSubMember != null)
                {
                    // Intermediate segments may be either a field or a property whatever the
                    // caller asked for. This filter decides the binding flags below.
                    memberTypes = MemberTypes.Field | MemberTypes.Property;  
                }

                BindingFlags bfAccessFlags =
                        BindingFlags.Instance
                    |   BindingFlags.Public | BindingFlags.NonPublic;
                // The binding flags come from memberTypes. When both GetField and GetProperty are
                // set, InvokeMember resolves whichever member exists.
                if ((memberTypes & MemberTypes.Field) != 0)
                {
                    bfAccessFlags |= BindingFlags.GetField;
                }
                if ((memberTypes & MemberTypes.Property) != 0)
                {
                    bfAccessFlags |= BindingFlags.GetProperty;
                }

                // Throws MissingFieldException or MissingMethodException if no member of that name
                // matches the flags. A null oObj throws before this line.
                oRval = oObj.GetType().InvokeMember(strName,bfAccessFlags,Type.DefaultBinder,oObj,null);
                
                if (strSubMember != null)
                {
                    // A null in the middle of the path cannot be walked further, so it is reported
                    // as an exception rather than returned as null.
                    if (oRval != null)
                    {
                        // The original types filter is passed down, so the final segment is
                        // filtered the same way as an undotted name.
                        oRval = GetMemberValue(strSubMember,oRval,types);                  
                    }
                    else
                    {
                        throw new System.NullReferenceException("Path object reference resolved to null and final value cannot be retrieved");
                    }
                }
            }
            return oRval;
        }

        /// <summary>
        /// Gets the type of a property or sub-property in an object type.
        /// </summary>
        /// <param name="strName">Name of the property or sub property (nested by dot)</param>
        /// <param name="type">Type of object to search for the specified member's type</param>
        /// <param name="MemberTypes">Types of members to search for</param>
        /// <returns>Type of a property or sub-property in an type.</returns>
        public static Type GetMemberType(String strName, Type type, MemberTypes MemberTypes)
        {
            // Mirrors GetMemberValue but works on a Type, with no instance. It follows the
            // declared member types down the path.
            Type typeRval = null;
            // Keeps the full dotted name for the error message, because strName is cut down to the
            // first segment below.
            String strFullName = strName;

            // Nested property?
            String strSubMember = null;
            Int32 iDelimPos = strName.IndexOf('.');
            if (iDelimPos >= 0)
            {
                strSubMember = strName.Substring(iDelimPos+1);
                strName = strName.Substring(0,iDelimPos);
            }

            MemberTypes memberTypes = MemberTypes;
            if (strSubMember != null)
            {
                // Middle segments can be fields or properties, the same rule as in GetMemberValue.
                memberTypes = MemberTypes.Field | MemberTypes.Property;  
            }

            // GetMember may return several matches, for example an overload set or a member hidden
            // by a derived class. Only the first is used to decide field versus property.
            MemberInfo[] rgMemberInfos = type.GetMember (
                                                strName,memberTypes,
                                                BindingFlags.Instance
                                                |BindingFlags.Public | BindingFlags.NonPublic
                                         );
            if (rgMemberInfos != null && rgMemberInfos.Length > 0)
            {
                MemberInfo memberInfo = rgMemberInfos[0];

                // Member kinds other than field and property leave typeRval null.
                switch (memberInfo.MemberType)
                {
                    case MemberTypes.Field:
                        // Looked up again by name to get FieldType from a FieldInfo. This finds
                        // the same field that GetMember matched.
                        typeRval = type.GetField(strName, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic).FieldType;
                        break;
                    case MemberTypes.Property:
                        // DeclaredOnly is tried first. A property redeclared with new in a derived
                        // class would otherwise make GetProperty throw AmbiguousMatchException.
                        PropertyInfo propertyInfo = type.GetProperty(strName,BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.DeclaredOnly);
                        if (propertyInfo == null)
                        {
                            // For some reason sometimes the above search does not find the object
                            propertyInfo = type.GetProperty(strName,BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic);
                        }
                        typeRval = propertyInfo.PropertyType;
                        break;
                }
                if (strSubMember != null)           // Get subMember type
                {
                    // Recurses with the caller's original filter for the remainder of the path.
                    typeRval= GetMemberType(strSubMember,typeRval,MemberTypes);
                }
            }
            else
            {
                // The message shows the filter that was used, the full path and the first segment
                // that failed to resolve.
                throw new System.ApplicationException (String.Format("No such {0}, \"{1}\", in {2}",memberTypes,strFullName,strName));
            }
            return typeRval;
        }

        /// <summary>
        /// Gets one of a struct's fields by matching the type of one of it's fields
        /// </summary>
        /// <param name="type">Type (or base type) to locate in </param>
        /// <param name="oValues">Object / struct to be searched for the type</param>
        /// <param name="iIter">Iteration of type to look for, in case more than one field of a 
        /// particular type exists</param>
        /// <returns>Object that was found based on the type it had to match</returns>
        public static object GetFieldByType(Type type, object oValues, int iIter)
        {
            // Only public instance fields are searched (GetFields with no flags), in the order
            // reflection returns them.
            object oRval = null;
            int iFound = 0;
            foreach (FieldInfo fi in oValues.GetType().GetFields())
            {                
                // Matches the exact type or any subclass of it. Interface implementations do not
                // match, because IsSubclassOf ignores interfaces.
                if (fi.FieldType.IsSubclassOf(type) || fi.FieldType == type)
                {
                    // iIter is zero-based: 0 returns the first matching field, 1 the second, and
                    // so on. A count higher than the number of matches returns null.
                    if (iFound++ == iIter)
                    {
                        oRval = fi.GetValue(oValues);
                        break;
                    }
                }
            }
            return oRval;
        }

        /// <summary>
        /// Determines whether a property or sub-property is present in an type.
        /// </summary>
        /// <param name="strName">Name of the member or sub member to locate(nested by dot)</param>
        /// <param name="type">Type to search for the specified member</param>
        /// <param name="types">Types of members to search for</param>
        /// <returns><c>true</c> if the member exists; otherwise, <c>false</c>.</returns>
        public static bool IsMember(String strName, Type type, MemberTypes types)
        {
            // Everything before the last dot is resolved to a type, and only the last segment is
            // tested for existence.
            bool bRval = false;

            // check for nested member
            int iDelimPos = strName.LastIndexOf('.');
            if (iDelimPos >= 0)
            {
                string strPath = strName.Substring(0,iDelimPos);
                strName = strName.Substring(iDelimPos+1);
                // Resolving the path throws ApplicationException when a middle segment is missing,
                // so a bad path ends in an exception rather than in false.
                type = GetMemberType(strPath,type,MemberTypes.All);
            }

            if (type != null)
            {
                // For a plain name, false simply means no member of the requested kind exists.
                MemberInfo[] rgMemberInfos = type.GetMember(strName, types,BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic);
                bRval = (rgMemberInfos != null && rgMemberInfos.Length > 0);
            }
            else
            {
                // Reached only when the path resolved to a member of a kind that yields no type.
                throw new System.ApplicationException (String.Format("No such {0}, \"{1}\"",types, strName));
            }
            return bRval;
        }

        /// <summary>
        /// Determines whether a property or sub-property is present in an object.
        /// </summary>
        /// <param name="strName">Name of the member or sub member to locate(nested by dot)</param>
        /// <param name="oObj">Object instance in which to search for the specified member</param>
        /// <param name="MemberTypes">Types of members to search for</param>
        /// <returns><c>true</c> if the member exists; otherwise, <c>false</c>.</returns>
        public static bool IsMember(String strName, Object oObj, MemberTypes MemberTypes)
        {
            // The check is made on the runtime type of the instance, not on a declared type. A
            // null oObj throws here.
            return IsMember(strName,oObj.GetType(),MemberTypes);
        }

        /// <summary>
        /// Determines whether a property or sub-property is present in an object.
        /// </summary>
        /// <param name="oObj">Object instance in which to search for the specified member</param>
        /// <param name="strName">Name of the member or sub member to locate(nested by dot)</param>
        /// <returns>
        /// 	<c>true</c> if the property exists; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsProperty(String strName, Object oObj)
        {
            // Only the last segment must be a property; middle segments may be fields or
            // properties.
            return IsMember(strName,oObj.GetType(),MemberTypes.Property);
        }

        /// <summary>
        /// Gets the value for an object's field name
        /// </summary>
        /// <param name="strName">Name of the field or sub field (nested by dot)</param>
        /// <param name="oObj">Object whos field is to be requested</param>
        /// <returns>Value of the specified object's field.</returns>
        public static Object GetFieldValue(String strName, Object oObj)
        {
            // Only the final segment is restricted to fields.
            return GetMemberValue(strName,oObj,MemberTypes.Field);
        }

        /// <summary>
        /// Sets the value of a property in an object.
        /// </summary>
        /// <param name="strName">Name of the property to be set (nested by dot)</param>
        /// <param name="oObj">Object to be set with the specified value</param>
        /// <param name="oValue">Value to be set in the specified object</param>
        /// <param name="bChangeType">if set to <c>true</c> [b change type].</param>
        /// <returns></returns>
        public static bool SetPropertyValue(String strName, Object oObj, Object oValue, bool bChangeType)
        {
            // Only the final segment is restricted to properties.
            return SetMemberValue(strName,oObj,oValue,bChangeType,MemberTypes.Property);
        }

        /// <summary>
        /// Sets one of an object's members (Field or Property) using the specified member name
        /// (path may be specified to get a member of a subobject) with the specified value.  The
        /// specified value may be changed to compensate for the target field by specifying
        /// <c>bChangeType</c> as <c>true</c>.
        /// </summary>
        /// <param name="strName">Name of <c>Field</c> or <c>Property</c>.  Nested paths are supported with an embedded
        /// period</param>
        /// <param name="oObj">Object to be searched</param>
        /// <param name="oValue">Value to change object's property to</param>
        /// <param name="bChangeType">Whether or not to change the type of the specified value
        /// to the type of the member</param>
        /// <param name="types">Types of members to set (i.e., <c>Fields</c> and/or <c>Properties</c>)</param>
        /// <returns>Whether or not the value was successfully set</returns>
        public static bool SetMemberValue(String strName, Object oObj, Object oValue, bool bChangeType, MemberTypes types)
        {
            // Returns true when the set went through. Every failure is reported by an exception,
            // so false is never returned.
            bool bRval = false;

            Control control = oObj as Control;
            // Setting a member on a control from another thread is marshalled to its UI thread, as
            // in GetMemberValue.
            if (control != null && control.InvokeRequired)
            {
                bRval = (bool) control.Invoke (
                            new SetMemberValueDelegate(SetMemberValue),
                            new object[] { strName,oObj,oValue,bChangeType,types }
                            );
            }
            else
            {
                // Nested property?
                Int32 iDelimPos = strName.LastIndexOf('.');
                string strPath = null;
                Object oParent = oObj;
                // Splits at the last dot: the owner object is read by path, and the final segment
                // is set on it, e.g. "A.B.C" sets C on the value of A.B.
                if (iDelimPos >= 0)
                {
                    strPath = strName.Substring(0,iDelimPos);
                    strName = strName.Substring(iDelimPos+1);
                    // The owner is read with MemberTypes.All, so it may be a field or a property
                    // whatever types says.
                    oObj = GetMemberValue(strPath,oObj,MemberTypes.All);
                }
                
                // If the owner is a value type, the object read above is a boxed copy. It is
                // written back to the parent after the set.
                if (oObj != null)
                {
                    if (bChangeType)
                    {
                        // The target type is looked up with the caller's types filter, so a member
                        // of the wrong kind throws here before any conversion.
                        Type typeMember = GetMemberType(strName,oObj.GetType(),types);
                        if (typeMember.IsEnum && oValue.GetType() == typeof(System.String))
                        {
                            // Enum text is parsed case-insensitively. A non-string value takes the
                            // ChangeType branch instead, and a null oValue throws on GetType.
                            oValue = Enum.Parse(typeMember,oValue.ToString(),true);
                        }
                        else if (typeMember == typeof(Type))
                        {
                            // Type.GetType returns null for a name it cannot resolve, so a Type
                            // member can be set to null.
                            oValue = Type.GetType(oValue.ToString());
                        }
                        else if (typeMember == typeof(Guid))
                        {
                            string strValue = oValue as string;
                            // A Guid value is turned into its "B" (braced) text and parsed back,
                            // so the string and Guid inputs share one path.
                            if (strValue == null && oValue is Guid)
                            {
                                Guid guid = (Guid) oValue;
                                strValue = guid.ToString("B");
                            }
                            oValue = new Guid(strValue);
                        }
                        else
                        {
                            // Convert.ChangeType uses the current culture and throws on failed or
                            // overflowing conversions. A null is allowed only for reference-type
                            // targets.
                            Type typeTarget = Nullable.GetUnderlyingType(typeMember) ?? typeMember;
                            oValue = typeTarget.IsEnum
                                ? Enum.ToObject(typeTarget,oValue)
                                : Convert.ChangeType(oValue,typeTarget);
                        }
                    }

                    BindingFlags bfAccessFlags =
                            BindingFlags.Instance
                        |   BindingFlags.Public | BindingFlags.NonPublic;
                    // The kind of member set follows the caller's types, as in GetMemberValue.
                    if ((types & MemberTypes.Field) != 0)
                    {
                        bfAccessFlags |= BindingFlags.SetField;
                    }
                    if ((types & MemberTypes.Property) != 0)
                    {
                        bfAccessFlags |= BindingFlags.SetProperty;
                    }

                    oObj.GetType().InvokeMember(strName, bfAccessFlags,Type.DefaultBinder,oObj,new Object[] {oValue});
                    if (strPath != null && oObj.GetType().IsValueType)
                    {
                        SetMemberValue(strPath,oParent,oObj,false,MemberTypes.All);
                    }
                    bRval = true;
                }
                else
                {
                    throw new System.NullReferenceException("Object reference resolved to null and cannot be set");
                }
            }
            return bRval;
        }

        /// <summary>
        /// Sets the value of a property in an object.
        /// </summary>
        /// <param name="strName">Name of the property to be set</param>
        /// <param name="oObj">Object to be set with the specified value</param>
        /// <param name="oValue">Value to be set in the specified object</param>
        /// <returns></returns>
        public static bool SetPropertyValue(String strName, Object oObj, Object oValue)
        {
            // Sets the value as given, with no type conversion.
            return SetPropertyValue(strName,oObj,oValue,false);
        }

        /// <summary>
        /// Sets the value of a field in an object.
        /// </summary>
        /// <param name="strName">Name of the field to be set (nested by dot)</param>
        /// <param name="oObj">Object to be set with the specified value</param>
        /// <param name="oValue">Value to be set in the specified object</param>
        /// <param name="bChangeType">if set to <c>true</c> [b change type].</param>
        /// <returns></returns>
        public static bool SetFieldValue(String strName, Object oObj, Object oValue, bool bChangeType)
        {
            return SetMemberValue(strName,oObj,oValue,bChangeType, MemberTypes.Field);
        }

        /// <summary>
        /// Sets the value of a field in an object.
        /// </summary>
        /// <param name="strName">Name of the field to be set (nested by dot)</param>
        /// <param name="oObj">Object to be set with the specified value</param>
        /// <param name="oValue">Value to be set in the specified object</param>
        /// <returns></returns>
        public static bool SetFieldValue(String strName, Object oObj, Object oValue)
        {
            // Sets the value as given, with no type conversion.
            return SetFieldValue(strName,oObj,oValue,false);
        }

        /// <summary>
        /// Clones the specified source to the specified destination by copying all
        /// value <see cref="MemberInfo">members</see> like <see cref="PropertyInfo">properties</see>.
        /// </summary>
        /// <param name="oSrc">The source object to clone</param>
        /// <param name="oDst">The destination object to copy to</param>
        /// <param name="bChangeType">Whether or not to change the types when setting values</param>
        public static void CloneByProperties(object oSrc, object oDst, bool bChangeType)
        {
            // A shallow copy: reference members end up shared between oSrc and oDst.
            Clone(oSrc, oDst, MemberTypes.Property, bChangeType);   
        }

        /// <summary>
        /// Clones the specified source to the specified destination by copying all
        /// value <see cref="MemberInfo">members</see> like <see cref="FieldInfo">fields</see>.
        /// </summary>
        /// <param name="oSrc">The source object to clone</param>
        /// <param name="oDst">The destination object to copy to</param>
        /// <param name="bChangeType">Whether or not to change the types when setting values</param>
        public static void CloneByFields(object oSrc, object oDst, bool bChangeType)
        {
            // A shallow copy that includes private fields, so the destination's internal state
            // takes the source's references.
            Clone(oSrc, oDst, MemberTypes.Field, bChangeType);   
        }

        /// <summary>
        /// Clones the specified source to the specified destination by copying all
        /// value <see cref="MemberInfo">members</see> like <see cref="PropertyInfo">properties</see>.
        /// </summary>
        /// <param name="oSrc">The source object to clone</param>
        /// <param name="oDst">The destination object to copy to</param>
        /// <param name="bChangeType">Whether or not to change the types when setting values</param>
        /// <param name="types">The types of members to copy, i.e., <see cref="MemberTypes.Field"/> or
        /// <see cref="MemberTypes.Property"/></param>
        public static void Clone(object oSrc, object oDst, MemberTypes types, bool bChangeType)
        {
            // Members are listed from oSrc's runtime type, so oDst must have members with the same
            // names and kinds. A missing one throws and stops the copy midway.
            ArrayList lstMembers = new ArrayList();
            if ((types & MemberTypes.Field) != 0)
            {
                lstMembers.AddRange(oSrc.GetType().GetFields(BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic));
            }
            if ((types & MemberTypes.Property) != 0)
            {
                // Only properties that can be both read and written, and have no index
                // parameters, are copied.
                foreach (PropertyInfo pi in oSrc.GetType().GetProperties(BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic))
                {
                    if (pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0)
                    {
                        lstMembers.Add(pi);
                    }
                }
            }
            foreach (MemberInfo mi in lstMembers)
            {
                // Each member is read and then written by name in turn, with no rollback. An
                // exception leaves oDst partly copied.
                SetMemberValue(mi.Name,oDst,GetMemberValue(mi.Name, oSrc, types),bChangeType,types);   
            }
        }

        /// <summary>
        /// Clones the specified source to the specified destination by copying all value 
        /// <see cref="PropertyInfo">properties</see>.
        /// </summary>
        /// <param name="oSrc">The source object to clone</param>
        /// <param name="bChangeType">Whether or not to change the types when setting values</param>
        /// <returns>An object that is a clone of the object <c>oSrc</c>.</returns>
        public static object CloneByProperties(object oSrc, bool bChangeType)
        {
            // The new object is created from oSrc's runtime type, not from a declared type.
            return Clone(oSrc,MemberTypes.Property,bChangeType);
        }

        /// <summary>
        /// Clones the specified source to the specified destination by copying all value 
        /// <see cref="FieldInfo">fields</see>.
        /// </summary>
        /// <param name="oSrc">The source object to clone</param>
        /// <param name="bChangeType">Whether or not to change the types when setting values</param>
        /// <returns>An object that is a clone of the object <c>oSrc</c>.</returns>
        public static object CloneByFields(object oSrc, bool bChangeType)
        {
            // The new object is created from oSrc's runtime type, so private fields are copied
            // onto a matching layout.
            return Clone(oSrc,MemberTypes.Field,bChangeType);
        }

        /// <summary>
        /// Clones the specified source to the specified destination by copying all value 
        /// <see cref="MemberInfo">members</see> like <see cref="PropertyInfo">properties</see>.
        /// </summary>
        /// <param name="oSrc">The source object to clone</param>
        /// <param name="bChangeType">Whether or not to change the types when setting values</param>
        /// <param name="types">The types of members to copy, i.e., <see cref="MemberTypes.Field"/> or
        /// <see cref="MemberTypes.Property"/></param>
        /// <returns>An object that is a clone of the object <c>oSrc</c>.</returns>
        public static object Clone(object oSrc, MemberTypes types, bool bChangeType)
        {
            // Requires a parameterless constructor (public or non-public), or
            // MissingMethodException is thrown.
            object oDst = Activator.CreateInstance(oSrc.GetType(),false);
            Clone(oSrc,oDst, types, bChangeType);
            return oDst;
        }
        
        /// <summary>
        /// Copies an object's <see cref="PropertyInfo">properties</see> into the <c>DataRow</c>s fields by matching name.
        /// </summary>
        /// <param name="rowDst"><c>DataRow</c> to copy values into</param>
        /// <param name="oSrc">Object to copy <c>Property</c>es from</param>
        /// <param name="types">Types of members to match (i.e., <c>Fields</c> and/or <c>Properties</c>)</param>
        public static void FillRowFromObj(DataRow rowDst, Object oSrc, MemberTypes types)
        { 
            // Only columns whose name matches a member on oSrc are filled. Other columns keep
            // their current values.
            foreach (DataColumn col in rowDst.Table.Columns)
            {
                if (Reflections.IsMember(col.ColumnName,oSrc,types))
                {
                    object oValue = Reflections.GetMemberValue(col.ColumnName,oSrc,types);
                    // Null members are skipped rather than written, so the row keeps its existing
                    // value (or its default) instead of DBNull.
                    if (oValue != null)
                    {
                        rowDst[col] = oValue;                        
                    }
                }
            } 
        }
        
        /// <summary>
        /// Copies the specified <c>DataRow</c>'s fields into an objects <see cref="PropertyInfo">properties</see> by matching name.
        /// </summary>
        /// <param name="oDst">Object to copy <c>Property</c>es into</param>
        /// <param name="rowSrc">Row to copy values from</param>
        /// <param name="types">Types of members to match (i.e., <c>Fields</c> and/or <c>Properties</c>)</param>
        public static void FillObjFromRow(object oDst,DataRow rowSrc, MemberTypes types)
        { 
            foreach (DataColumn col in rowSrc.Table.Columns)
            {
                // DBNull cells are skipped, so the destination member keeps its current value.
                if (!rowSrc.IsNull(col))
                {
                    if (Reflections.IsMember(col.ColumnName,oDst,types))
                    {
                        // Type conversion is always on here, because row values rarely match
                        // member types exactly, e.g. an Int64 column into an Int32 property.
                        Reflections.SetMemberValue(col.ColumnName,oDst,rowSrc[col], true, types);
                    }
                }
            } 
        }
        
        /// <summary>
        /// Creates a <c>DataTable</c> (no rows) based upon the object type so that it can be used
        /// with a <c>DataSet</c>.
        /// </summary>
        /// <param name="obj">Object whose properties are to be used to set the table and schema</param>
        /// <param name="flags">Specifies the flags by which <see cref="PropertyInfo">Properties</see> are to retrieved.  (e.g., BindingFlags.Public | BindingFlags.Instance)</param>
        /// <returns>A <c>DataTable</c> with no data (<c>Rows.Count</c> is 0) and it's schema set to match an object's <see cref="PropertyInfo">properties</see>.</returns>
        public static DataTable ObjectToDataTableSchema(object obj, BindingFlags flags)
        {
            // Only the type of obj is used; its values are ignored.
            if (obj == null)
            {
                throw new ArgumentNullException("obj","Object cannot be null");
            }

            ArrayList alProperties = new ArrayList();

            Type type = obj.GetType();
            
            // Fields come first and then properties, which sets the column order. A field and a
            // property with the same name would add a duplicate column, and DataTable throws on
            // that.
            FieldInfo[] fields = type.GetFields(flags);
            foreach (FieldInfo fi in fields)
            {
                alProperties.Add(fi.Name);
            }
            PropertyInfo[] props = type.GetProperties(flags);
            foreach (PropertyInfo pi in props)
            {
				alProperties.Add(pi.Name);
			}
			// Column names can be dotted paths, because GetMemberType in the overload resolves
			// them.
			return ObjectToDataTableSchema(obj, (string[]) alProperties.ToArray(typeof(string)));
        }

        /// <summary>
        /// Creates a <c>DataTable</c> (no rows) based upon the object type so that it can be used
        /// with a <c>DataSet</c>.
        /// </summary>
        /// <param name="obj">Object whose properties are to be used to set the table and schema</param>
		/// <param name="astrColumns">Properties to use for the schema</param>
        /// <returns>A <c>DataTable</c> with no data (<c>Rows.Count</c> is 0) and it's schema set to match an object's <see cref="PropertyInfo">properties</see>.</returns>
        public static DataTable ObjectToDataTableSchema (object obj, params string [] astrColumns)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj","Object cannot be null");
            }
            if (astrColumns == null)
            {
                throw new ArgumentNullException("astrColumns","Columns must be specified");
            }

            Type type = obj.GetType();
            
            // The table name is always "Collection", so two such tables cannot go into one DataSet
            // without renaming one.
            DataTable table = new DataTable("Collection");
            foreach (string column in astrColumns)
            {
                // Each column takes the member's declared type, with a Nullable<T> member type
                // reduced to T, which DataColumn supports.
                Type typeColumn = Reflections.GetMemberType(column,type,MemberTypes.Field | MemberTypes.Property);
                table.Columns.Add(new DataColumn(column,Nullable.GetUnderlyingType(typeColumn) ?? typeColumn));        
            }
            
            return table;
        }

        /// <summary>
        /// Fills a <c>DataTable</c> with <see cref="PropertyInfo">properties</see> from an object collection.
        /// </summary>
        /// <param name="coll">Collection of objects whose properties are to be converted to a collection
        /// of  <c>DataRow</c></param>
        /// <param name="table">Table to be filled with rows based upon row->name/value pairs</param>
        public static void FillDataTableFromCollection (ICollection coll, DataTable table)
        {
            if (coll == null)
            {
                throw new ArgumentNullException("coll","The collection cannot be null");
            }
            if (table == null)
            {
                throw new ArgumentNullException("table","The table cannot be null");
            }

            // Every item must have a member for each column name. Items of a different type throw
            // partway through, and the rows already added stay in the table.
            foreach (Object oObj in coll)
            {
                DataRow row = table.NewRow();
                foreach (DataColumn col in table.Columns)
                {
                    // A null member value is stored as null, which the row reports as DBNull.
                    row[col] = GetMemberValue(col.ColumnName,oObj, MemberTypes.Field | MemberTypes.Property);
                }
                table.Rows.Add(row);
            }
        }

        /// <summary>
        /// Converts a collection of custom objects (each with properties) into a <c>DataTable</c>
		/// using the fields and properties selected by the specified flags for each object.
        /// </summary>
        /// <param name="coll">Collection of objects to be converted</param>
        /// <param name="flags">Specifies the flags by which <see cref="PropertyInfo">Properties</see> are to retrieved.  (e.g., BindingFlags.Public | BindingFlags.Instance)</param>
        /// <returns>A <c>DataTable</c> containing a row for each object in the collection.</returns>
        public static DataTable CollectionToDataTable (ICollection coll, BindingFlags flags)
        {
            if (coll == null)
            {
                throw new ArgumentNullException("coll","The collection cannot be null");
            }
            // The schema is taken from the first item, so an empty collection cannot produce one.
            if (coll.Count < 1)
            {
                throw new ArgumentException("Collection must contain at least one element in order to be converted to a DataTable","coll");
            }

            IEnumerator enumerator = coll.GetEnumerator();
            // The first element's runtime type decides the columns for every row.
            enumerator.MoveNext();
            Object oObj = enumerator.Current;

            DataTable table = ObjectToDataTableSchema(oObj, flags);
            FillDataTableFromCollection(coll,table);
            return table;
        }

        /// <summary>
        /// Converts a collection of custom objects (each with properties) into a <c>DataTable</c>
        /// using the property names specified.
        /// </summary>
        /// <param name="coll">Collection of objects to be converted</param>
        /// <param name="astrColumns">Names of properties (columns) in the object that are to be converted to <c>DataRows</c></param>
        /// <returns>A <c>DataTable</c> containing a row for each object in the collection.</returns>
        public static DataTable CollectionToDataTable (ICollection coll, params string [] astrColumns)
        {
            if (coll == null)
            {
                throw new ArgumentNullException("coll","The collection cannot be null");
            }
            if (coll.Count < 1)
            {
                throw new ArgumentException("Collection must contain at least one element in order to be converted to a DataTable","coll");
            }
            if (astrColumns == null)
            {
                throw new ArgumentNullException("astrColumns","Columns must be specified");
            }

            // As in the other overload, the first element is used only for its type.
            IEnumerator enumerator = coll.GetEnumerator();
            enumerator.MoveNext();
            Object oObj = enumerator.Current;

            DataTable table = ObjectToDataTableSchema(oObj, astrColumns);
            FillDataTableFromCollection(coll,table);
            return table;
        }

        /// <summary>
        /// Invokes the object-dependent method by the specified name.
        /// </summary>
        /// <param name="obj">Object on which to invoke the method</param>
        /// <param name="methodName">Name of method that belongs to the object</param>
        /// <returns>Object returned by the method (<c>null</c> on <c>Sub</c>) after invokation</returns>
        public static object InvokeMethod(object obj, string methodName)
        {
            return InvokeMethod(obj,methodName,(object[])null);
        }

        /// <summary>
        /// Invokes the object-dependent method by the specified name.
        /// </summary>
        /// <param name="obj">Object on which to invoke the method</param>
        /// <param name="methodName">Name of method that belongs to the object</param>
        /// <param name="arg1">First argument for method</param>
        /// <returns>Object returned by the method (<c>null</c> on <c>Sub</c>) after invokation</returns>
        public static object InvokeMethod(object obj, string methodName, object arg1)
        {
            return InvokeMethod (obj,methodName,new object [] { arg1 } );
        }

        /// <summary>
        /// Invokes the object-dependent method by the specified name.
        /// </summary>
        /// <param name="obj">Object on which to invoke the method</param>
        /// <param name="methodName">Name of method that belongs to the object</param>
        /// <param name="args">Arguments to be passed to the method when invoked</param>
        /// <returns>Object returned by the method (<c>null</c> on <c>Sub</c>) after invokation</returns>
        public static object InvokeMethod(object obj, string methodName, object [] args)
        {
            // GetMethod throws AmbiguousMatchException when the name is overloaded. A missing name
            // gives null, so the Invoke below throws NullReferenceException.
            MethodInfo method = obj.GetType().GetMethod(methodName,BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic);
            // Exceptions thrown by the target method arrive wrapped in TargetInvocationException.
            return method.Invoke(obj,args);
        }

        #region Type Fields

        /// <summary>
        /// Gets all fields for the specified type whose <see cref="Type"/> is that of the field specified or is inherited
        /// from the field's <see cref="Type"/>.
        /// </summary>
        /// <param name="type">Type to search for fields</param>
        /// <param name="fieldType">Type of field to find</param>
        /// <param name="recurse">whether or not the type's hierarchy should be searched</param>
        /// <returns>List of <see cref="FieldInfo"/>s that are members of the specified type</returns>
        public static List<FieldInfo> GetFieldInfoByType(Type type, Type fieldType, bool recurse)
        {
            List<FieldInfo> list = new List<FieldInfo>();
            
            // A do-while, so the given type is always searched once even when recurse is false.
            do
            {
                // DeclaredOnly, combined with the walk up BaseType, picks up private fields of
                // base classes, which a plain GetFields call leaves out.
                foreach (FieldInfo fi in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (fi.FieldType == fieldType || fi.FieldType.IsSubclassOf(fieldType))
                    {
                        list.Add(fi);
                    }
                }
                type = type.BaseType;
            } while (recurse && type != typeof(object));

            return list;
        }
        #endregion

        #region Type Attributes

        /// <summary>
        /// Gets all custom attributes of the specified attribute type for a particular <see cref="Type"/>.
        /// </summary>
        /// <param name="type">Type whose custom attributes are to be found</param>
        /// <param name="attributeType">Type of attribute to locate</param>
        /// <param name="inherit">Whether or not the <paramref name="type"/> specified is to be searched as well as the 
        /// type's inheritance hierarchy</param>
        /// <returns>List of attributes that were found for this type.</returns>
        public static object [] GetCustomAttributes(Type type, Type attributeType, bool inherit)
        {
            List<object> list = new List<object>();
            // Each level is read with inherit false, and this loop does the walk itself, so every
            // level is visited once.
            do
            {
                list.AddRange(type.GetCustomAttributes(attributeType,false));
                type = type.BaseType;
            } while (inherit && type != null && type != typeof(object));

            return list.ToArray();
        }

        #endregion

        #region Enums

        /// <summary>
        /// Gets all enum values for an enum type.
        /// </summary>
        /// <typeparam name="T">Type of Enum (e.g., <c>foo.GetEnumValues&lt;MyEnum>()</c>)</typeparam>
        /// <returns>All enum values for the enum type</returns>
        public static IEnumerable<T> GetEnumValues<T>()
        {
            List<T> list = new List<T>();
            // Fails at runtime with ArgumentException when T is not an enum; the compiler does not
            // check this.
            foreach (T enumValue in Enum.GetValues(typeof(T)))
            {
                list.Add(enumValue);
            }
            // The values are copied into a list, so the caller gets a fresh list on each call.
            return list;
        }

        #endregion

        #region Stack

        /// <summary>
        /// Gets the <see cref="MethodBase">Method</see> that called the method (e.g., the callee).
        /// </summary>
        /// <returns>The <see cref="MethodBase">Method</see> that called the method.</returns>
        /// <example>To use it, simply drop this code into a method
		/// <code>
		/// MethodBase callee = Reflection.Reflections.GetCallingMethod();
		/// Console.WriteLine("I was called by: {0}.{1}",callee.ReflectedType.FullName,callee.Name);
		/// </code></example>
        public static MethodBase GetCallingMethod()
        {
            // Skip 2 frames: frame 0 is this method and frame 1 is its caller, so frame 2 is the
            // caller's caller. Inlining by the JIT can shift which method this is.
            StackFrame sf = new StackFrame(2, false);
            
            return sf.GetMethod();            
        }

        #endregion
        // Delegate support methods
        private delegate object GetMemberValueDelegate(string strName, object oObj, MemberTypes types);
        /// <summary>
        /// The typed delegates let Control.Invoke marshal the get and set calls with the same
        /// signatures.
        /// </summary>
        private delegate bool SetMemberValueDelegate(string strName, object oObj, object oValue, bool bChangeType, MemberTypes types);
    }
}
