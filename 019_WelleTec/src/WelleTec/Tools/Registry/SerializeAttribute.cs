using System;
using System.Data;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Xml.XPath;
using System.Reflection;
using System.Collections;

using WelleTec.Tools.UI;

namespace WelleTec.Tools.Registry
{
	/// <summary>
	/// Class SerializeAttribute can be used to annotate class variables that
	/// specify if and where to persist the variable on load and save. Attributes
	/// can be assigned multiple times to a variable.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple=true)]
	public class SerializeAttribute : Attribute
	{
		#region Public Classes
		/// <summary>
		/// Class ClassInfo contains type and field name of fields that
		/// may be serialized.
		/// </summary>
		public class ClassInfo
		{
			public Type			typeClass;
			public string		strFieldName;
			public Type			typeField;

			public ClassInfo(Type typeClass, string strFieldName, Type typeField)
			{
				this.typeClass = typeClass;
				this.strFieldName = strFieldName;
				this.typeField = typeField;
			}
		}

		/// <summary>
		/// Enum Mode specifies the serialization mode.
		/// </summary>
		public enum Mode
		{
			Load,
			Save,
			Compare
		}

		#endregion	// Public Classes


		#region Public Enums
		public enum ComboBoxModes
		{
			/// combobox data represented by ComboBox.SelectedIndex
			SelectedIndex,

			/// combobox data represented by selected item as ToString
			SelectedItem,

			/// combobox data represented by list of ComboBoxItem objects
			ComboBoxItem2
		}
		#endregion Public Enums

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strName">Name of the field</param>
		public SerializeAttribute(string strName)
		{
			this.strName = strName;
			this.strRegPath = null;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strName">Name of the field</param>
		/// <param name="strRegPath">Registry path containing field</param>
		public SerializeAttribute(string strName, string strRegPath)
		{
			this.strName = strName;
			this.strRegPath = strRegPath;
		}

		#region Public Properties

		/// <summary>
		/// Property Group returns and can change field value 'Group'.
		/// </summary>
		public string Group
		{
			get { return( strGroup); }
			set { strGroup = value; }
		}

		/// <summary>
		/// Property Field returns and can change field value 'Field'.
		/// </summary>
		public string Field
		{
			get { return( strField); }
			set { strField = value; }
		}

		/// <summary>
		/// Property RadioValue returns and can change field value 'RadioValue'.
		/// </summary>
		public object RadioValue
		{
			get { return( objRadioValue); }
			set { objRadioValue = value; }
		}

		/// <summary>
		/// Property ComboBoxMode returns and can change field value 'ComboBoxMode'.
		/// </summary>
		public ComboBoxModes ComboBoxMode
		{
			get { return( comboboxMode); }
			set { comboboxMode = value; }
		}
		#endregion	// Public Properties

		#region Public Methods
		
		/// <summary>
		/// Method Serialize serializes variables in a class given its sub-class.
		/// </summary>
		/// <param name="mode">Serialization mode (Load, Save or Compare)</param>
		/// <param name="obj">Instance of sub-class containing the serializable variables.</param>
		/// <returns>true if values have been modified</returns>
		public static bool Serialize(Mode mode, object obj)
		{
			return( Serialize( mode, obj, null, null));
		}

		/// <summary>
		/// Method Serialize serializes variables in a class given its sub-class.
		/// </summary>
		/// <remarks>
		/// This version takes a string parameter 'strDefaultRegPath' which is used only
		/// if the SerializeAttribute is called without the optional 'strRegPath' parameter.
		/// </remarks>
		/// <param name="mode">Serialization mode (Load, Save or Compare)</param>
		/// <param name="obj">Instance of sub-class containing the serializable variables.</param>
		/// <param name="strDefaultRegPath">Default registry path used if 'strRegPath' has not been specified.</param>
		/// <returns>true if values have been modified</returns>
		public static bool Serialize(Mode mode, object obj, string strDefaultRegPath)
		{
			return( Serialize( mode, obj, strDefaultRegPath, null));
		}

		/// <summary>
		/// Method Serialize serializes variables in a class given its sub-class.
		/// </summary>
		/// <remarks>
		/// This version takes a string parameter 'strDefaultRegPath' which is used only
		/// if the SerializeAttribute is called without the optional 'strRegPath' parameter.
		/// Also, a string parameter 'strGroup' is used to differentiate fields that should
		/// be serialized vs. fields that should be avoided.
		/// </remarks>
		/// <param name="mode">Serialization mode (Load, Save or Compare)</param>
		/// <param name="obj">Instance of sub-class containing the serializable variables.</param>
		/// <param name="strDefaultRegPath">Default registry path used if 'strRegPath' has not been specified.</param>
		/// <param name="strGroup">Only serialize fields defined for a specific group.  Ignore fields not defined for this group.</param>
		/// <returns>true if values have been modified</returns>
		public static bool Serialize(Mode mode, object obj, string strDefaultRegPath, string strGroup)
		{
			return( Serialize( mode, obj, obj.GetType(), strDefaultRegPath, strGroup));
		}

		/// <summary>
		/// Method IsGroupUsed returns true if any variables are using given group 'strGroup' in 
		/// the object 'obj'.
		/// </summary>
		/// <param name="strGroup">Group name</param>
		/// <param name="obj">Object to check</param>
		/// <returns>true if at least one variable uses this group</returns>
		public static bool IsGroupUsed( string strGroup, object obj)
		{
			FieldInfo[]			fields;
			bool				bUsed;

			bUsed = false;
			// Unlike Serialize, this search includes inherited public and protected fields, since
			// DeclaredOnly is absent.
			fields = obj.GetType().GetFields( BindingFlags.Public|BindingFlags.Instance|BindingFlags.NonPublic);
			foreach( FieldInfo field in fields)
			{
				SerializeAttribute[]		att;

				att = (SerializeAttribute[]) field.GetCustomAttributes( typeof(SerializeAttribute), true);
				foreach( SerializeAttribute s in att)
				{
					// string.Compare treats two nulls as equal, so a null group matches fields
					// with no group set.
					if ( string.Compare( s.Group, strGroup) == 0)
					{
						bUsed = true;
						break;
					}
				}
				if (bUsed)
				{
					break;
				}
			}
			return( bUsed);
		}
		#endregion	// Public Methods

		#region Protected Methods

		/// <summary>
		/// Method <c>InvokeSerializeVar</c> invokes the appropriate handler for serialization based
		/// on the parameter types passed in.
		/// </summary>
		protected static bool InvokeSerializeVar( Mode mode, string strRegPath, string strName, SerializeAttribute attribute, ref object obj, Type typeRootObj)
		{
			bool			retVal;

			if ( obj == null)
			{
				// A null field value has no runtime type to choose an overload by, so it is
				// rejected here.
				throw new ArgumentNullException( "obj", "Registry serialization cannot currently support null source values.");
			}

			object [] parms = { mode, strRegPath, strName, attribute, obj};
			try
			{
				// SerializeVar is picked by late binding on the runtime type of parms[4], so
				// adding an overload for a new control type is enough to support it; with no
				// matching overload, MissingMethodException is raised and turned into the
				// "unsupported" message below.
				retVal = (bool)typeof( SerializeAttribute).InvokeMember( "SerializeVar", BindingFlags.NonPublic|BindingFlags.Public|BindingFlags.InvokeMethod|BindingFlags.Static, null, null, parms);
				if ( mode == Mode.Load)
				{
					// The reflection call writes the ref argument back into parms[4], so a loaded
					// value only reaches the caller by copying it from the array.
					obj = parms[4];
				}
			}

			catch( TargetInvocationException e)
			{
				// Rethrowing the inner exception surfaces the handler's own error instead of the
				// reflection wrapper.
				throw e.InnerException;
			}

			catch( MissingMethodException)
			{
				throw new ApplicationException( string.Format( "The [Serialize] attribute was specified for '{0}.{1}' but it is of type '{2}' which is currently unsupported.", typeRootObj.Name, strName, obj.GetType().Name));
			}

			return( retVal);
		}
		
		/// <summary>
		/// Method <c>SerializeVar</c> serializes a generic <see cref="System.ValueType"/>
		/// between a field and the registry.
		/// </summary>
		protected static bool SerializeVar( Mode mode, string strRegPath, string strName, SerializeAttribute attribute, ref object obj)
		{
			bool				bRetVal = false;

			if ( ( mode == Mode.Load) || ( mode == Mode.Compare))
			{
				object			loadObj;

				// The field's current runtime type is passed as the target type, so the stored
				// value is read back as the same type the field already holds.
				loadObj = RegistryUtil.GetValue( strRegPath, strName, null, obj.GetType());
				if ( mode == Mode.Load)
				{
					if ( loadObj != null)
					{
						obj = loadObj;
					}
					// For Load the result means "a value was found", not "the value changed"; the
					// control overloads rely on this to tell a missing value from an equal one.
					bRetVal = loadObj != null;
				}
				else
				{
					// A missing registry value counts as a difference in Compare mode.
					bRetVal = ( ( loadObj == null) || ( ! obj.Equals( loadObj)));
				}
			}
			else
			{
				RegistryUtil.SetValue( strRegPath, strName, obj);
			}

			return( bRetVal);
		}

		/// <summary>
		/// Method <c>SerializeVar</c> serializes a field assigned to a
		/// description using the specified registry key.
		/// The registry value then determines whether the check box
		/// is checked or not.
		/// </summary>
		protected static bool SerializeVar( Mode mode, string strRegPath, string strName, SerializeAttribute attribute, CheckBox ctrl)
		{
			bool				bRetVal = false;

			// leverage the serialization of 'Checked' (as a bool)
			// using an object wrapper
			object zz = ctrl.Checked;
			// Compare is run as Load against a boxed copy, so the control is never changed; the
			// difference is worked out from the copy instead.
			bool bFound = SerializeVar(((mode == Mode.Compare) ? Mode.Load : mode), strRegPath, strName, attribute, ref zz);
			bRetVal = ( ctrl.Checked != (bool)zz);
			if ( bRetVal && ( mode == Mode.Load))
			{
				ctrl.Checked = (bool)zz;
			}
			// A missing registry value counts as a modification, so Compare reports true and Load
			// reports true even when the control kept its value.
			return( bRetVal || ! bFound);
		}

		/// <summary>
		/// Method <c>SerializeVar</c> serializes a field assigned to a
		/// combo box using the specified registry key.  The contents and
		/// order of the combo box items are all fixed and expected to
		/// match the registry.  The interpretation of the combo box depends
		/// on whether the attribute is using 'SelectedIndex', 'SelectedItem',
		/// or 'ComboBoxItem2'.
		/// </summary>
		protected static bool SerializeVar( Mode mode, string strRegPath, string strName, SerializeAttribute attribute, ComboBox ctrl)
		{
			bool				bRetVal = false;
			bool				bFound = false;

			if ( attribute.comboboxMode == ComboBoxModes.SelectedIndex)
			{
				// leverage the serialization of 'SelectedIndex' (as an int)
				// using an object wrapper
				object zz = ctrl.SelectedIndex;
				bFound = SerializeVar(((mode == Mode.Compare) ? Mode.Load : mode), strRegPath, strName, attribute, ref zz);
				bRetVal = ( ctrl.SelectedIndex != (int)zz);
				if ( bRetVal && ( mode == Mode.Load))
				{
					ctrl.SelectedIndex = (int)zz;
				}
			}
			if ( attribute.comboboxMode == ComboBoxModes.SelectedItem)
			{
				// leverage the serialization of 'SelectedItem' using an object wrapper
				object oz = ctrl.SelectedItem;
				if ( oz == null)
				{
					// with no item selected Save writes nothing
					if ( mode == Mode.Save)
					{
						return( true);
					}
					oz = string.Empty;
				}
				bFound = SerializeVar((( mode == Mode.Compare) ? Mode.Load : mode), strRegPath, strName, attribute, ref oz);
				// SelectedItem may be null, so equality is tested through the non-null side; two
				// nulls compare equal.
				bRetVal = (( ctrl.SelectedItem != null) ? ! ctrl.SelectedItem.Equals( oz) : (ctrl.SelectedItem != oz));
				if ( bRetVal && ( mode == Mode.Load))
				{
					ctrl.SelectedItem = oz;
				}
			}
			else
			if ( attribute.comboboxMode == ComboBoxModes.ComboBoxItem2)
			{
				// leverage the serialization of
				// '((ComboBoxItem)ctrl.SelectedItem).Value'
				// using an object wrapper; with no item selected, Save writes nothing, and Load and
				// Compare read the stored value as the type of the first item's value
				ComboBoxItem item = (ComboBoxItem)ctrl.SelectedItem;
				if ( ( item == null) && ( ( mode == Mode.Save) || ( ctrl.Items.Count == 0)))
				{
					return( true);
				}
				object oz = ((ComboBoxItem)( item ?? ctrl.Items[0])).Value;
				bFound = SerializeVar((( mode == Mode.Compare) ? Mode.Load : mode), strRegPath, strName, attribute, ref oz);
				bRetVal = bFound && ( ( item == null) || ! item.Value.Equals( oz));
				if ( bRetVal && ( mode == Mode.Load))
				{
					// The matching item is looked up by Value, since the loaded object is a
					// different instance from the list items; if none matches, the selection stays
					// as it was.
					foreach( object o in ctrl.Items)
					{
						if (((ComboBoxItem)o).Value.Equals( oz))
						{
							ctrl.SelectedItem = o;
							break;
						}
					}
				}
			}

			return( bRetVal || ! bFound);
		}

		/// <summary>
		/// Method <c>SerializeVar</c> serializes a field assigned to a
		/// text box using the specified registry key.
		/// </summary>
		protected static bool SerializeVar( Mode mode, string strRegPath, string strName, SerializeAttribute attribute, TextBox ctrl)
		{
			bool				bRetVal = false;

			// leverage the serialization of 'Text' (as a string)
			// using an object wrapper
			object zz = ctrl.Text;
			bool bFound = SerializeVar(((mode == Mode.Compare) ? Mode.Load : mode), strRegPath, strName, attribute, ref zz);
			bRetVal = ( ctrl.Text.CompareTo( (string)zz) != 0);
			if ( bRetVal && ( mode == Mode.Load))
			{
				ctrl.Text = (string)zz;
			}
			return( bRetVal || ! bFound);
		}

		/// <summary>
		/// Method <c>SerializeVar</c> serializes a field assigned to a
		/// domain up-down control using the specified registry key.
		/// </summary>
		protected static bool SerializeVar( Mode mode, string strRegPath, string strName, SerializeAttribute attribute, DomainUpDown ctrl)
		{
			bool				bRetVal = false;

			// leverage the serialization of 'SelectedIndex' (as an int)
			// using an object wrapper
			object zz = ctrl.SelectedIndex;
			bool bFound = SerializeVar(((mode == Mode.Compare) ? Mode.Load : mode), strRegPath, strName, attribute, ref zz);
			bRetVal = ( ctrl.SelectedIndex != (int)zz);
			if ( bRetVal && ( mode == Mode.Load))
			{
				ctrl.SelectedIndex = (int)zz;
			}
			return( bRetVal || ! bFound);
		}

		/// <summary>
		/// Method <c>SerializeVar</c> serializes a field assigned to a
		/// numeric up-down control using the specified registry key.
		/// </summary>
		protected static bool SerializeVar( Mode mode, string strRegPath, string strName, SerializeAttribute attribute, System.Windows.Forms.NumericUpDown ctrl)
		{
			bool				bRetVal = false;

			// don't compare a focused control (user may be typing in it)
			if ( mode != Mode.Compare || !ctrl.Focused)
			{
				// leverage the serialization of 'Value' (as a decimal)
				// using an object wrapper
				object zz = ctrl.Value;
				bool bFound = SerializeVar(mode == Mode.Compare ? Mode.Load : mode, strRegPath, strName, attribute, ref zz);
				bRetVal = ( ctrl.Value != (decimal)zz);
				if ( bRetVal && ( mode == Mode.Load))
				{
					ctrl.Value = (decimal) zz;
				}
				return( bRetVal || ! bFound);
			}
			return false;
		}

		/// <summary>
		/// Method <c>SerializeVar</c> serializes a field assigned to a
		/// radio button using the specified registry key.  The registry
		/// contains a value that is then compared with the attribute's
		/// radio value to check whether or not the radio button is checked.
		/// </summary>
		protected static bool SerializeVar( Mode mode, string strRegPath, string strName, SerializeAttribute attribute, RadioButton ctrl)
		{
			bool				bRetVal = false;

			if ( ( mode == Mode.Load) || ( mode == Mode.Compare))
			{
				// the 'radio' type is the only one that does not know its var type at compile time
				object zz = System.Activator.CreateInstance(attribute.RadioValue.GetType());
				bool bFound = SerializeVar(Mode.Load, strRegPath, strName, attribute, ref zz);
				if ( bFound)
				{
					// leverage the serialization of the runtime var type
					// using an object wrapper
					bRetVal = ( ctrl.Checked != attribute.RadioValue.Equals( zz));
					if ( bRetVal && ( mode == Mode.Load))
					{
						ctrl.Checked = attribute.RadioValue.Equals( zz);
					}
				}
				else
				{
					bRetVal = true;
				}
			}
			else
			{
				// Only the checked button of a group writes the shared value, so each button in
				// the group should carry a distinct RadioValue under the same name.
				if ( ctrl.Checked)
				{
					// leverage the serialization of the runtime var type
					// using an object wrapper
					object zz = attribute.RadioValue;
					SerializeVar( mode, strRegPath, strName, attribute, ref zz);
				}
			}

			return( bRetVal);
		}

		/// <summary>
		/// Method <c>SerializeVar</c> serializes a field assigned to an
		/// IDictionary type (e.g. Hashtable)and store it in the registry.
		/// </summary>
		protected static bool SerializeVar( Mode mode, string strRegPath, string strName, SerializeAttribute attribute, IDictionary dict)
		{
			bool				bRetVal = false;

			// create a registry subkey for the dictionary and look in there
			strRegPath = Path.Combine( strRegPath, strName);

			// if saving, delete everything
			if ( mode == Mode.Save)
			{
				// Removing the subkey first drops entries left over from a larger dictionary saved
				// earlier.
				RegistryUtil.Delete( strRegPath);
			}

			// type of the dictionary, used for error reporting
			Type			type = dict.GetType();

			switch (mode)
			{
				case Mode.Save:
				{
					int			iKey;

					// set each key and value
					iKey = 0;
					foreach( object objKey in dict.Keys)
					{
						// declare as objects since we don't know the type
						object		key = objKey;
						// Type names are stored with each entry so Load can recreate keys and
						// values of the right types.
						object		strKeyType = key.GetType().AssemblyQualifiedName;
						object		value = dict[key];
						object		strValueType = value.GetType().AssemblyQualifiedName;

						// Entry i is stored as "iValue", "iKey", "iValueType" and "iKeyType"; e.g.
						// the first entry uses "0Value", "0Key", "0ValueType", "0KeyType".
						InvokeSerializeVar( Mode.Save, strRegPath, string.Format( "{0}Value", iKey), attribute, ref value, type);
						InvokeSerializeVar( Mode.Save, strRegPath, string.Format( "{0}Key", iKey), attribute, ref key, type);
						InvokeSerializeVar( Mode.Save, strRegPath, string.Format( "{0}ValueType", iKey), attribute, ref strValueType, type);
						InvokeSerializeVar( Mode.Save, strRegPath, string.Format( "{0}KeyType", iKey), attribute, ref strKeyType, type);
						iKey++;
					}

					// write count as absolute last item (allupdate trigger)
					RegistryUtil.SetValue( strRegPath, "Count", iKey);
					break;
				}

				case Mode.Load: case Mode.Compare:
				{
					bool		bModifyNoLoad = false;
					bool		bLoaded = false;

					// get count of keys first
					int			iCount = RegistryUtil.GetValue( strRegPath, "Count", 0);

					// compare count, or clear dictionary before loading
					if ( mode == Mode.Compare)
					{
						// A different count is already a mismatch, so the loop below is skipped.
						bModifyNoLoad = ( iCount != dict.Count);
					}
					else
					{
						// Load replaces the dictionary contents rather than merging into them.
						dict.Clear();
					}

					// The loop stops at the first mismatch in Compare mode.
					for( int i=0; i<iCount && ! bModifyNoLoad; i++)
					{
						object strKeyType = string.Empty;
						object strValueType = string.Empty;
						InvokeSerializeVar( Mode.Load, strRegPath, string.Format( "{0}KeyType", i), attribute, ref strKeyType, type);

						// NOTE: don't test for null/empty string here since object types could be "string"
						if ( strKeyType != null)
						{
							InvokeSerializeVar( Mode.Load, strRegPath, string.Format( "{0}ValueType", i), attribute, ref strValueType, type);
							Type		typeKey;
							Type		typeValue;
							object		key;
							object		value;

							// Type.GetType returns null for a name it cannot resolve, and
							// CreateInstance then fails on it.
							typeKey = Type.GetType( strKeyType.ToString());
							typeValue = Type.GetType( strValueType.ToString());

							// calling 'Activator' on 'String' sets the variable to null
							// definitely don't want that, so change to string.empty instead
							key = ( typeKey == typeof(string)) ? string.Empty : System.Activator.CreateInstance(typeKey);
							value = ( typeValue == typeof(string)) ? string.Empty : System.Activator.CreateInstance(typeValue);

							InvokeSerializeVar( Mode.Load, strRegPath, string.Format( "{0}Key", i), attribute, ref key, type);
							InvokeSerializeVar( Mode.Load, strRegPath, string.Format( "{0}Value", i), attribute, ref value, type);
							if ( key != null)
							{
								if ( mode == Mode.Load)
								{
									// Add throws if two stored entries resolve to equal keys.
									dict.Add( key, value);
									bLoaded = true;
								}
								else
								{
									// A key missing from the dictionary yields null here, which
									// counts as a mismatch when a value was stored.
									object objValue = dict[key];

									if ( value != null)
									{
										bModifyNoLoad = ( objValue == null) || ( ! value.Equals( objValue));
									}
									else
									{
										bModifyNoLoad = ( objValue != null);
									}
								}
							}
						}
					}
					
					// load set or total mismatch
					bRetVal = ( bModifyNoLoad || bLoaded);

					break;
				}

				default:
					break;
			}

			return( bRetVal);
		}
		#endregion	// Protected Methods


		#region Private Static Methods
		static SerializeAttribute()
		{
			// The list is built once per process in the static constructor.
			listClassFields = new ArrayList();

			// define all the fields we support
			listClassFields.Add( new ClassInfo( typeof(CheckBox), "Checked", typeof(bool)));
			listClassFields.Add( new ClassInfo( typeof(ComboBox), "SelectedIndex", typeof(int)));
			listClassFields.Add( new ClassInfo( typeof(TextBox), "Text", typeof(string)));
			listClassFields.Add( new ClassInfo( typeof(DomainUpDown), "SelectedIndex", typeof(int)));
			listClassFields.Add( new ClassInfo( typeof(NumericUpDown), "Value", typeof(decimal)));
			listClassFields.Add( new ClassInfo( typeof(RadioButton), "Checked", typeof(bool)));
		}

		/// <summary>
		/// Method Serialize serializes the variables declared by type 'type' of the
		/// object 'obj', then continues with the base types.
		/// </summary>
		/// <param name="mode">Serialization mode (Load, Save or Compare)</param>
		/// <param name="obj">Instance of sub-class containing the serializable variables.</param>
		/// <param name="type">Type whose declared fields are serialized.</param>
		/// <param name="strDefaultRegPath">Default registry path used if 'strRegPath' has not been specified.</param>
		/// <param name="strGroup">Only serialize fields defined for a specific group.  Ignore fields not defined for this group.</param>
		/// <returns>true if values have been modified</returns>
		private static bool Serialize(Mode mode, object obj, Type type, string strDefaultRegPath, string strGroup)
		{
			FieldInfo[]			fields;
			bool				bModified;

			bModified = false;
			
			// DeclaredOnly limits this pass to fields of this exact type; base types are covered
			// by the recursion below, so no field is visited twice.
			fields = type.GetFields( BindingFlags.DeclaredOnly|BindingFlags.Public|BindingFlags.Instance|BindingFlags.NonPublic);
			foreach( FieldInfo field in fields)
			{
				SerializeAttribute[]		att;

				// Every attribute on a field is processed, so one field can be written to several
				// registry names or groups.
				att = (SerializeAttribute[]) field.GetCustomAttributes( typeof(SerializeAttribute), true);
				foreach( SerializeAttribute s in att)
				{
					// With no group given every attribute applies; with a group, only attributes
					// whose Group matches exactly.
					if ((strGroup == null) || (strGroup.CompareTo(s.Group) == 0))
					{
						string				strRegPath;

						// The attribute's own path wins over the default path.
						strRegPath = ( s.strRegPath != null) ? s.strRegPath : strDefaultRegPath;
						if (strRegPath == null)
						{
							throw new ApplicationException( string.Format( "The [Serialize] attribute for '{0}.{1}' did not specify a registry key, nor was a default registry key specified.", type.Name, field.Name));
						}

						object		objModified = field.GetValue( obj);
						bModified |= InvokeSerializeVar( mode, strRegPath, s.strName, s, ref objModified, type);

						if( mode == Mode.Load)
						{
							// Control fields are reference types and change in place; writing back
							// matters for value-type fields, whose new boxed value exists only in
							// objModified.
							field.SetValue( obj, objModified);
						}
					}
				}
			}

			// Recursion continues up to System.Object, which declares no fields.
			if ( type.BaseType != null)
			{
				bModified |= Serialize( mode, obj, type.BaseType, strDefaultRegPath, strGroup);
			}

			return( bModified);
		}
		
		private static ArrayList ClassFields
		{
			get { return( SerializeAttribute.listClassFields); }
			set { SerializeAttribute.listClassFields = value; }
		}
		#endregion	// Private Static Methods

		private static ArrayList		listClassFields;

		private string					strRegPath;
		private	string					strName;

		private	string					strField;

		private string					strGroup;

		private object					objRadioValue = null;

		private ComboBoxModes			comboboxMode = ComboBoxModes.SelectedIndex;
	}
}
