using System;
using System.Xml;
using System.Collections.Specialized;

namespace WelleTec.Tools.Xml
{
	// Moderate Helper class to make it easy to reading attributes from an XmlTextReader.
	//
	// Usage: This should be used as a base class from within other classes that parse an xml element
	//		by calling XmlTextReader.ReadAttributes after moving to the desired element.  
	//		Derived classes should define member accessors that return far strongly typed attribute values.
	//		The Parse() method can be overidden for post processing of attributes.
	public class XmlAttributes
	{
		/// <summary>
		/// Stays null until Parse runs, so every accessor below throws a NullReferenceException if
		/// called before Parse.
		/// </summary>
		private NameValueCollection attribs = null;
		private string[] required = new string[0];
		private string[] optional = new string[0];
		
		// Constructor
		// Protected so that it can only be called by derived classes thereby forcing someone to build a derived class
		protected XmlAttributes(){
		}
		
		// Constructor
		// Supports parsing of attributes by passing to Parse() method.
		// required is an array of attributes names that are required to exist for the attribute parsed by reader.
		// optional is an array of attribute names that are optional for the attribute parsed by the reader
		public XmlAttributes(string[] requiredAttributes,string[] optionalAttributes){
			// A null list is treated as empty, so the loops below never see null.
			if(requiredAttributes!=null){
				required = requiredAttributes;
			}
			if(optionalAttributes!=null){	
				optional = optionalAttributes;
			}
			// Names are compared case-insensitively, so "Id" required and "ID" optional also count
			// as a clash.
			foreach(string s in required){
				if(IsOneOf(s,optional)){
					throw new XmlException(string.Format("Attribute '{0}' was specified as both required and optional.",s));
				}
			}
		}
		
		// Parses attributes on a node into a NameValueCollection for string value retrieval
		// Only meant to be called by ReadAttributes.  A virtual method to allow override in derived classes to 
		// perform additional parsing, but design in a way that is easy to reuse without that need.
		// Defined as public so that test applications can used it directly.
		//
		// required is a string array of required attributes that will cause an exception to be thrown if not found
		// optional is a string array of optional attributes that will cause an exception to be thrown if not on the list
		public virtual void Parse(XmlTextReader reader)
		{
			string sPrefix = string.Format(("<{0}>"),reader.Name);
			
			// Use the NameValueCollection to parse the name/value pairs and then access as readonly thereafter
			attribs = new NameValueCollection();

			// put the values for attribs into a name value collection
			// also check to be sure that there are no unexpected attributes specified
			while(reader.MoveToNextAttribute()){
				// The allowed-name check ignores case, but the collection lookups below use the
				// reader's exact spelling.
				if(!IsOneOf(reader.Name,required) && !IsOneOf(reader.Name,optional)){
					throw new XmlException(string.Format("{0} contains unrecognized attribute '{1}'.  Line {2}",sPrefix,reader.Name,reader.LineNumber));
				}
				if(reader.Value == null || reader.Value == string.Empty){
					throw new XmlException(string.Format("{0} contains attribute '{1}' with no value.  Line {2}",sPrefix,reader.Name,reader.LineNumber));
				}
				// A second attribute that differs only in case from one already seen gets through
				// here, because the allowed-name check ignores case and this lookup does not.
				if(attribs.GetValues(reader.Name) != null){
					throw new XmlException(string.Format("{0} contains duplicate attribute '{1}'.  Line {2}",sPrefix,reader.Name,reader.LineNumber));
				}
				attribs.Add(reader.Name,reader.Value);
			}
			
			// now check for required attributes
			foreach(string s in required){
				// This lookup uses the spelling given in the required list, so an attribute that
				// passed the check in a different case is still reported as missing.
				if(attribs.GetValues(s) == null){
					throw new XmlException(string.Format("{0} is missing required attribute '{1}'.  Line {2}",sPrefix,s,reader.LineNumber));
				}
			}
			
			// be nice and move back to the element node
			reader.MoveToElement();
		}

		#region attribute value accessors
		// Indexer Properties for attributes
		public string this[string name] {get{return GetValue(name,null);}}
		/// <summary>
		/// The default is returned only when the attribute is absent; an empty value has already
		/// been rejected by Parse.
		/// </summary>
		public string this[string name,string defaultValue] {get{return GetValue(name,defaultValue);}}
		public Object this[string name,Type enumType]{get{return GetEnum(name,enumType);}}
		public Object this[string name,Enum defaultValue]{get{return GetEnum(name,defaultValue);}}

		// Attribute Value Access Methods
		public string GetValue(string name,string defaultValue){
			string[] val = attribs.GetValues(name);
			return val==null?defaultValue:val[0];
		}
		public Object GetEnum(string name,Enum defaultValue){
			// The default goes through its name and Enum.Parse, so a flags default that prints as
			// "A, B" still converts back to the same value.
			return ConvertEnum(name,defaultValue.GetType(),GetValue(name,defaultValue.ToString()));
		}
		public Object GetEnum(string name,Type enumType){
			// No default here, so a missing attribute throws rather than returning null.
			return ConvertEnum(name,enumType,attribs[name]);
		}
		protected Object ConvertEnum(string name,Type enumType,string val){
			if(val==null){
				throw new XmlException(string.Format("Attribute '{0}' does not exist and cannot be converted to enum {1}.",name,enumType.Name));
			}
			try{
				// Parsing ignores case, and Enum.Parse also accepts numeric strings such as "3"
				// even when no constant has that value.
				return Enum.Parse(enumType,val,true);
			}catch(Exception){
				throw new XmlException(string.Format("Attribute '{0}' has value '{1}' which is not one of the contants defined for enum '{2}'.",name,val,enumType.Name));
			}
		}
		
		// Boolean conversions
		public bool GetBool(string name){
			return ConvertBool(name,attribs[name]);
		}
		public bool GetBool(string name,bool defaultValue){
			// The default is passed as "True" or "False", which bool.Parse reads back unchanged.
			return ConvertBool(name,GetValue(name,defaultValue.ToString()));
		}
		protected bool ConvertBool(string name,string val){
			if(val==null){
				throw new XmlException(string.Format("Attribute '{0}' does not exist and cannot be converted to a bool.",name));
			}
			try{
				// bool.Parse accepts only "true" or "false" in any case, with surrounding
				// whitespace; "1" or "yes" throws.
				return bool.Parse(val);
			}catch(Exception){
				throw new XmlException(string.Format("Attribute '{0}' has value '{1}' which cannot be converted to a bool.",name,val));
			}
		}
		public bool Exists(string name){
			return attribs[name]!=null;
		}
		#endregion attribute value accessors

		// returns true if attr is in the list of strings
		protected bool IsOneOf(string attrib,string[] list){
			bool res = false;
			foreach(string s in list){
				// Case-insensitive comparison; an empty list always gives false.
				if(string.Compare(attrib,s,true)==0){
					res = true;
					break;
				}
			}
			return res;
		}
	}
}
