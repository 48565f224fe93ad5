/*
 * Provides TypeConverter subclasses that turn values into display text and, for some, parse text
 * back into values. Each converter handles string itself in its own override and passes every
 * other type to the TypeConverter base, which either handles it or rejects it. The Version and
 * object converters parse strings back into values. The collection and enum-value converters only
 * produce text. EnumFlagsConverter exposes each enum name as a bool sub-property.
 * TypeStandardValues scans assemblies once, caches the concrete types deriving from a base type,
 * and offers them as the only allowed choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace WelleTec.Tools.TypeConverters
{
    /// <summary>
    /// Round-trips System.Version through its text form: "1.2.3" becomes a Version with Major 1,
    /// Minor 2 and Build 3, and converts back to "1.2.3".
    /// </summary>
    public class VersionTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            if ( sourceType == typeof( System.String ) )
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            // Indicate that we handle conversion of Version objects to String.

            if ( destinationType == typeof( System.String ) )
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// A malformed string such as "1.x" makes the Version constructor throw, and that exception
        /// leaves this method. Null and non-string values go to the base, which throws
        /// NotSupportedException.
        /// </summary>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if ( value != null && value is String )
            {
                return new Version( (string)value );
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            if ( ( destinationType == typeof( System.String ) ) && (value != null) )
            {
                return value.ToString();
            }
            // Always call the base to see if it can perform the conversion.
            
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Summarises any ICollection&lt;T&gt; as an item count for display and never converts back
    /// from text. Three items give "3 items", one gives "1 item" and an empty collection gives "0
    /// items".
    /// </summary>
    public class CollectionTypeConverter<T> : TypeConverter
    {
        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            if ( destinationType == typeof( string ) )
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            if ( destinationType == typeof( string ) )
            {
                // The as-cast yields null both for a null value and for an object that does not
                // implement ICollection<T> for this exact T, so the branches below tell the two
                // cases apart.
                ICollection<T> collection = value as ICollection<T>;
                string collectionString;

                if ( collection != null )
                {
                    collectionString = string.Format( "{0} item{1}",
                                                      collection.Count,
                                                      (collection.Count == 1) ? string.Empty : "s" );
                }
                else if ( value == null )
                {
                    collectionString = "(null)";
                }
                else
                {
                    // Reached for a non-null value of another collection type, such as an
                    // ICollection<int> when T is string; the text names T so the mismatch is
                    // visible.
                    collectionString = string.Format( "Collection does not support ICollection<{0}>",
                                                      typeof( T ).Name );
                }

                return collectionString;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Lets a flags enum be edited as one true/false entry per enum name, while text conversion
    /// stays with the EnumConverter base.
    /// </summary>
    public class EnumFlagsConverter : EnumConverter
    {
        public EnumFlagsConverter( Type type ) : base( type )
        {
        }

        /// <summary>
        /// Builds sub-properties only when a context is supplied; a null context goes to the base.
        /// Names come from Enum.GetNames of the current value's type, and each becomes one bool
        /// descriptor.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object val, Attribute[] attributes)
        {
            if (context != null)
            {
                Type t = val.GetType();
                string[] names = Enum.GetNames(t);
                if (names != null)
                {
                    PropertyDescriptorCollection values = new PropertyDescriptorCollection(null);
                    foreach (string name in names)
                    {
                        values.Add(new EnumFieldDescriptor(t, name, typeof(bool), context));
                    }

                    return values;
                }
            }

            return base.GetProperties(context, val, attributes);
        }

        /// <summary>
        /// Kept in step with GetProperties: sub-properties are reported as supported exactly when a
        /// context exists.
        /// </summary>
        public override bool GetPropertiesSupported(ITypeDescriptorContext context) 
        {
            if (context != null) 
            {
                return true;
            }

            return base.GetPropertiesSupported(context);
        }


        protected class EnumFieldDescriptor : SimplePropertyDescriptor 
        {
            private ITypeDescriptorContext context;

            public EnumFieldDescriptor(Type typeComponent, string name, Type typeProperty, ITypeDescriptorContext context) : 
                base(typeComponent, name, typeProperty) 
            {
                this.context = context;
            }

            /// <summary>
            /// Reports a name as set when all of its bits are set in the value. With Read = 1,
            /// Write = 2 and a value of 3, both names read true; with a value of 1 only Read does.
            /// A name whose value is 0 always reads true, since x &amp; 0 equals 0. The int casts
            /// need an enum whose underlying type is int; any other underlying type fails the unbox
            /// with InvalidCastException.
            /// </summary>
            public override object GetValue(object component) 
            {
                int iComponentFields = (int)component;
                int iThisField = (int)Enum.Parse(this.ComponentType, this.Name);

                return ((iComponentFields & iThisField) == iThisField);
            }

            public override void SetValue(object component, object value) 
            {
                int iComponentFields = (int)component;
                bool fThisField = (bool)value;
                int iThisField = (int)Enum.Parse(this.ComponentType, this.Name);
            }
        }
    }

    /// <summary>
    /// Formats any enum value as TypeName.Value for display, so DayOfWeek.Monday gives
    /// "DayOfWeek.Monday". It offers no conversion from text.
    /// </summary>
    public class EnumValueConverter : TypeConverter
    {
        public EnumValueConverter()
        {
        }

        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            if ( destinationType == typeof( System.String ) )
            {
                return true;
            }

            return base.CanConvertTo( context, destinationType );
        }

        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            if ( destinationType == typeof( System.String ) )
            {
                Enum valueAsEnum = value as Enum;
                string enumString;

                if ( valueAsEnum != null )
                {
                    enumString = string.Format( "{0}.{1}", valueAsEnum.GetType().Name, valueAsEnum.ToString() );
                }
                else if ( value == null )
                {
                    enumString = "(null)";
                }
                else
                {
                    enumString = string.Format( "Value is of type {0} which is not an Enum", value.GetType().Name );
                }

                return enumString;
            }

            return base.ConvertTo( context, culture, value, destinationType );
        }
    }

    /// <summary>
    /// Turns free text into a typed object and back. ConvertTo appends the runtime type name in
    /// parentheses, so 12 gives "12 (Int32)". The explicit converter reads that form back, which
    /// lets values of types found by name in the executing assembly or the core library round-trip
    /// through text.
    /// </summary>
    public class ObjectTypeConverter : TypeConverter
    {
        public ObjectTypeConverter()
        {
        }

        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            if ( sourceType == typeof( System.String ) )
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Runs two passes over the same conversion list, and the first non-null result wins. The
        /// first pass tries each converter whose hint prefixes the text, passing the text with the
        /// hint removed; the second pass tries every converter on the whole text. "#42" fails the
        /// explicit converter (no closing parenthesis) and the "t" hint, then "#" yields the int
        /// 42. "today" matches the "t" hint, but "oday" is no date, so the second pass returns the
        /// string "today".
        /// </summary>
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            string src = value.ToString();

            // 't' for date, '#' for int, ''' for string, else by guessing
            IEnumerable<ConversionInfo> conversions = GetConversions();
            foreach ( ConversionInfo conversion in conversions )
            {
                if ( src.StartsWith( conversion.Hint ) )
                {
                    object obj  = conversion.Method( src.Substring( conversion.Hint.Length ) );
                    if ( null != obj )
                    {
                        return obj;
                    }
                }
            }

            // With the default list this pass always returns, because ConvertToString returns its
            // input for any text; the base call below is only reached with an overridden list.
            foreach ( ConversionInfo conversion in conversions )
            {
                object obj = conversion.Method( src );
                if ( null != obj )
                {
                    return obj;
                }
            }

            return base.ConvertFrom( context, culture, value );
        }

        public override bool CanConvertTo( ITypeDescriptorContext context, Type destinationType )
        {
            if ( destinationType == typeof( System.String ) )
            {
                return true;
            }

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            if ( ( destinationType == typeof( System.String ) ) && (value != null) )
            {
                return string.Format( "{0} ({1})", value, value.GetType().Name );
            }
            // Always call the base to see if it can perform the conversion.
            
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// A hint is a text prefix that selects its converter in the first pass of ConvertFrom. The
        /// explicit converter's empty hint matches every string.
        /// </summary>
        protected static ConversionInfo DefaultDateTimeConverter = 
            new ConversionInfo( "t", new ConversionInfo.ConvertMethod( ConvertToDateTime ) );
        protected static ConversionInfo DefaultIntConverter = 
            new ConversionInfo( "#", new ConversionInfo.ConvertMethod( ConvertToNumber ) );
        protected static ConversionInfo DefaultStringConverter = 
            new ConversionInfo( "'", new ConversionInfo.ConvertMethod( ConvertToString ) );
        protected static ConversionInfo DefaultExplicitConverter = 
            new ConversionInfo( "", new ConversionInfo.ConvertMethod( ConvertToSpecified ) );
        /// <summary>
        /// Array order is precedence within each pass: the explicit "value (Type)" form comes
        /// first, then date, then int, and last plain string, which accepts anything.
        /// </summary>
        private static ConversionInfo[] DefaultConversions = { 
                                                      DefaultExplicitConverter,
                                                      DefaultDateTimeConverter,
                                                      DefaultIntConverter,
                                                      DefaultStringConverter };

        private static object ConvertToString( string src ) { return src; }

        /// <summary>
        /// Uses int.TryParse under the current culture and returns a boxed int, or null so the
        /// caller moves on to the next converter.
        /// </summary>
        private static object ConvertToNumber( string src )
        {
            int n;
            if ( int.TryParse( src, out n ) )
            {
                return n;
            }

            return null;
        }

        /// <summary>
        /// DateTime.TryParse follows current culture settings; null signals no match.
        /// </summary>
        private static object ConvertToDateTime( string src )
        {
            DateTime dt;
            if ( DateTime.TryParse( src, out dt ) )
            {
                return dt;
            }

            return null;
        }

        /// <summary>
        /// Reads the "value (TypeName)" form written by ConvertTo. For "12 (Int32)" the last '(' is
        /// at index 3, so the type text is Substring(4, 10 - 3 - 2) = "Int32". It is not found in
        /// the executing assembly, "System.Int32" is found in the core library, and
        /// Convert.ChangeType("12", Int32) gives 12. Text that names a type but cannot be changed
        /// to it, such as "abc (Int32)", makes Convert.ChangeType throw out of ConvertFrom instead
        /// of returning null.
        /// </summary>
        private static object ConvertToSpecified( string src )
        {
            if ( src.EndsWith( ")" ) )
            {
                // Start search from the end
                int start = src.LastIndexOf( '(' );
                if ( start >= 0 )
                {
                    string type = src.Substring( start + 1, src.Length - start - 2 );

                    // Check this assembly first
                    Type convTo = Assembly.GetExecutingAssembly().GetType( type );
                    if ( convTo == null )
                    {
                        // The fallback adds a "System." prefix and searches only the assembly that
                        // defines object, so short names like "Int32" or "DateTime" resolve while
                        // namespaced types from other assemblies do not.
                        convTo = Assembly.GetAssembly( typeof( object ) ).GetType( "System." + type );
                    }

                    if ( convTo != null )
                    {
                        return Convert.ChangeType( src.Substring( 0, start ).TrimEnd( new char[] { ' ' } ), convTo );
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Subclasses override this to change the converters or their order. ConvertFrom enumerates
        /// the result twice, so it must be re-enumerable.
        /// </summary>
        protected virtual IEnumerable<ConversionInfo> GetConversions()
        {
            return DefaultConversions;
        }

        /// <summary>
        /// Pairs a text prefix with the parse function it selects; the function returns null when
        /// the text does not fit.
        /// </summary>
        protected class ConversionInfo
        {
            #region Conversions

            public delegate object ConvertMethod( string src );
            public string Hint;
            public ConvertMethod Method;

            public ConversionInfo( string hint, ConvertMethod method )
            {
                Hint = hint;
                Method = method;
            }

            #endregion
        }
    }

    /// <summary>
    /// Offers the concrete types that derive from GetBaseType, found in GetAssemblies, as the
    /// exclusive list of choices, and converts a full type name back into a Type. Subclasses
    /// override GetBaseType to narrow the list.
    /// </summary>
    public class TypeStandardValues : TypeConverter
    {
        #region TypeStandardValues

        /// <summary>
        /// Filled on the first GetDerivedTypes call and never rebuilt, so GetBaseType and
        /// GetAssemblies should give the same answers for the life of the instance.
        /// </summary>
        private System.Collections.ArrayList m_alDerivedTypes = null;

        public virtual Type GetBaseType()
        {
            return typeof( object );
        }

        /// <summary>
        /// Collects the entry assembly, this assembly and the base type's assembly, skipping nulls
        /// and duplicates; GetEntryAssembly can return null, for example when no managed entry
        /// point started the process. The resulting order is also the search order of IsValid and
        /// ConvertFrom.
        /// </summary>
        public virtual Assembly[] GetAssemblies()
        {
            // Get assemblies this assembly and all supertypes references
            System.Collections.ArrayList alAss = new System.Collections.ArrayList();

            Assembly[] ars = new Assembly[] {
                    Assembly.GetEntryAssembly(),
                    Assembly.GetExecutingAssembly(), 
                    Assembly.GetAssembly( GetBaseType() ) };
            foreach ( Assembly ar in ars )
            {
                if ( alAss.IndexOf( ar ) < 0 && ar != null )
                {
                    alAss.Add( ar );
                }
            }

            return (Assembly[])alAss.ToArray( typeof( Assembly ) );
        }

        /// <summary>
        /// When some types fail to load, the exception's Types array still holds the loaded types
        /// and null in place of each failed one. That is why GetDerivedTypes checks every entry for
        /// null.
        /// </summary>
        private Type[] GetTypes( Assembly ass )
        {
            try
            {
                return ass.GetTypes();
            }
            catch(ReflectionTypeLoadException ex)
            {
                return ex.Types;
            }
        }

        /// <summary>
        /// Builds the cache: the base type itself if it is not abstract, then each non-abstract
        /// type in each assembly that implements the base interface or subclasses the base class.
        /// Interfaces count as abstract, so an interface base is never listed itself.
        /// </summary>
        private System.Collections.ArrayList GetDerivedTypes()
        {
            System.Diagnostics.Debug.Assert( GetAssemblies() != null, "You should set or override GetAssemblies to work at partial trusted levels" );
            if ( m_alDerivedTypes == null )
            {
                Type baseType = GetBaseType();

                m_alDerivedTypes = new System.Collections.ArrayList();
                if ( !baseType.IsAbstract )
                {
                    m_alDerivedTypes.Add( baseType );
                }

                bool isInterface = baseType.IsInterface;
                foreach ( Assembly ass in GetAssemblies() )
                {
                    if ( isInterface )
                    {
                        foreach ( Type type in GetTypes( ass ) )
                        {
                            // GetInterface matches by full name and also finds interfaces a type
                            // inherits through base classes or other interfaces.
                            if ( type != null && type.GetInterface( baseType.FullName ) != null && !type.IsAbstract )
                            {
                                m_alDerivedTypes.Add( type );
                            }
                        }
                    }
                    else
                    {
                        foreach ( Type type in GetTypes( ass ) )
                        {
                            if ( type != null && type.IsSubclassOf( baseType ) && !type.IsAbstract )
                            {
                                m_alDerivedTypes.Add( type );
                            }
                        }
                    }
                }
            }

            return m_alDerivedTypes;
        }
        #endregion

        #region TypeConverter overrides
        public override StandardValuesCollection GetStandardValues( ITypeDescriptorContext context )
        {
            // Served from the cache, so only the first call pays for the assembly scan.
            return new StandardValuesCollection( GetDerivedTypes() );
        }

        /// <summary>
        /// Returns true
        /// </summary>
        public override bool GetStandardValuesExclusive( ITypeDescriptorContext context )
        {
            // Exclusive means an editor should allow only the listed types, not free text.
            return true;
        }

        public override bool GetStandardValuesSupported( ITypeDescriptorContext context )
        {
            return true;
        }

        /// <summary>
        /// Accepts a Type or a type name; a name is looked up in GetAssemblies order and the first
        /// hit is used. IsSubclassOf is false for the base type itself and for types that only
        /// implement an interface base, so those values fail here.
        /// </summary>
        public override bool IsValid( ITypeDescriptorContext context, object value )
        {
            // Does the value name a sub-class of our base type?
            Type type = value as Type;
            // For a string value the as-cast above left type null, and it stays null if no
            // assembly knows the name.
            if ( value is string )
            {
                foreach ( Assembly ass in GetAssemblies() )
                {
                    type = ass.GetType( (string)value, false );
                    if ( type != null )
                    {
                        break;
                    }
                }
            }

            return type != null && type.IsSubclassOf( GetBaseType() );
        }

        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType )
        {
            // Can convert only from strings
            if ( sourceType == typeof( System.String ) )
            {
                return true;
            }

            return base.CanConvertFrom( context, sourceType );
        }

        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            // Assembly.GetType needs the namespace-qualified name, such as "System.String", with
            // no assembly qualifier; the first assembly in GetAssemblies order that defines it
            // wins. Unknown names and non-string values go to the base, which throws
            // NotSupportedException.
            string strTypeName = value as string;
            if ( strTypeName != null )
            {
                foreach ( Assembly ass in GetAssemblies() )
                {
                    Type tReturn = ass.GetType( strTypeName, false );
                    if ( tReturn != null )
                    {
                        return tReturn;
                    }
                }
            }

            return base.ConvertFrom( context, culture, value );
        }
        #endregion
    }
}
