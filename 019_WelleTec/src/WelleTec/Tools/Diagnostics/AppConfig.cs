using System;
using System.Xml;
using System.IO;

namespace WelleTec.Tools.Diagnostics
{
	/// <summary>
	/// AppConfig represents a .NET configuration file and provides methods
	/// to build and write a configuration.
	/// </summary>
	
	public class AppConfig
	{
		//This is the root document
		private XmlDocument doc;
		public AppConfig()
		{
			this.Clear();
		}//end: AppConfig()

		public void Clear()
		{
			//Clear the document obj
			doc = new XmlDocument();
			// A null resolver stops Load from fetching external DTDs or entities.
			doc.XmlResolver = null;

			//We should recreate the structure at least
			doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
			doc.AppendChild(doc.CreateElement("configuration"));
		}//end: Clear()

		[System.Diagnostics.DebuggerNonUserCode]
		public bool Load(string strConfigFile)
		{
			bool bSuccess = false;
			try
			{
				//Load the file into the document object
				doc.Load(strConfigFile);
				bSuccess = true;
			}
			catch (System.IO.IOException)
			{//Open failed, file might not exist or permissions might not be set (service).  In any case,
				//the following clear call will remove junk data that was half-loaded
			}
			catch (XmlException)
			{//bad file / XML syntax
			}
			catch (UnauthorizedAccessException)
			{//no read permission on the file
			}

			if (!bSuccess)
			{
				// On a failed load the document is reset to an empty configuration root, so it
				// never holds half-loaded data.
				Clear();				
			}

			return bSuccess;
		}//end: Load()

		public bool Save(string strConfigFile)
		{
			bool bSuccess = false;
			try
			{
				// Writing to a .write file first keeps the existing config until the new file has
				// been fully saved.
				string strTempFile = strConfigFile + ".write";
				doc.Save(strTempFile);

				if (File.Exists(strConfigFile))
				{
					File.Delete(strConfigFile);
				}
				// The delete and then the move are two steps, so a failure between them leaves
				// only the .write file.
				File.Move(strTempFile, strConfigFile);

				bSuccess = true;
			}
			catch (System.IO.IOException)
			{
			}
			catch (XmlException)
			{
			}
			return bSuccess;
		}//end: Save()

		public XmlNode GetNode(string strPath, bool bAutoCreate)
		{			
			if (strPath == null || strPath.Length == 0 || strPath[0] != '/')
					throw new ArgumentException("Path must be non-null, non-empty and start with '/'", strPath);
			if (strPath.Length > 1 && strPath[strPath.Length-1] == '/')
					throw new ArgumentException("Path cannot contain a trailing '/'", strPath);
			if (strPath.IndexOf("//") != -1)
					throw new ArgumentException("Path cannot contain consecutive '/' characters.", strPath);

			XmlNode nodeRet = doc.DocumentElement.SelectSingleNode(strPath);

			if (nodeRet == null && bAutoCreate)
			{
				//such a node does not already exist, get the parent node
				int cutPoint = strPath.LastIndexOf('/');
				string strName = strPath.Substring(cutPoint+1);

				// For a top-level path such as "/a" the parent becomes "/", which selects the
				// document root and ends the recursion.
				if (cutPoint == 0)
					cutPoint = 1;
				strPath = strPath.Substring(0, cutPoint);

				// Missing ancestors are created from the top down by recursion, so
				// "/configuration/x/y" can create both x and y.
				XmlNode node = GetNode(strPath, bAutoCreate);

				nodeRet = doc.CreateElement(strName);
				node.AppendChild(nodeRet);
			}

			return nodeRet;
		}//end: GetNode()

		/// <summary>
		/// This appends the new key value pair inside of the nodeParent. 
		/// IE: 
		/// 
		/// <foo key="key" value="value" />
		/// 
		/// Parameters:
		/// 
		/// nodeParent: The node that this will be inside of.
		/// strElementName: The XML element name to use
		/// strKey: the key
		/// strValue: the value
		/// </summary>
		public XmlNode AppendNewKeyValuePair(XmlNode nodeParent, string strElementName, string strKey, string strValue)
		{
			return this.AppendNewPair(nodeParent, strElementName, "key", strKey, "value", strValue);
		}//end: AppendNewKeyValuePair()
		public XmlNode AppendNewNameValuePair(XmlNode nodeParent, string strElementName, string strName, string strValue)
		{
			return this.AppendNewPair(nodeParent, strElementName, "name", strName, "value", strValue);
		}//end: AppendNewNameValuePair()
		public XmlNode AppendNewPair(XmlNode nodeParent, string strElementName, string strAttrName1, string strAttrValue1, string strAttrName2, string strAttrValue2)
		{
			//Create an element		
			XmlNode node = doc.CreateElement(strElementName);
			//Set the new key attribute
			XmlAttribute attrKey = doc.CreateAttribute(strAttrName1);
			attrKey.Value = strAttrValue1;
			//Set the new value attribute
			XmlAttribute attrValue = doc.CreateAttribute(strAttrName2);
			attrValue.Value = strAttrValue2;
			//append the attributes
			node.Attributes.Append(attrKey);
			node.Attributes.Append(attrValue);
			//And append to parent
			nodeParent.AppendChild(node);
			return node;
		}//end: AppendNewPair()

		/// <summary>
		/// This sets the new key value pair inside of the nodeParent. 
		/// IE: 
		/// 
		/// <foo key="key" value="value" />
		/// 
		/// Parameters:
		/// 
		/// nodeParent: The node that this will be inside of.
		/// strElementName: The XML element name to use
		/// strKey: the key
		/// strValue: the value
		/// </summary>
		public XmlNode SetKeyValuePair(XmlNode nodeParent, string strElementName, string strKey, string strValue)
		{
			return this.SetNewPair(nodeParent, strElementName, "key", strKey, "value", strValue);
		}//end: SetKeyValuePair()

		public XmlNode SetNewPair(XmlNode nodeParent, string strElementName, string strAttrName1, string strAttrValue1, string strAttrName2, string strAttrValue2)
		{
			//Look for an existing element
			XmlNode node = nodeParent.SelectSingleNode(string.Format("{0}[@{1}='{2}']", strElementName, strAttrName1, strAttrValue1));
			if (node != null)
			{
				// An existing element without the second attribute makes Attributes[...] null, and
				// this line throws.
				node.Attributes[strAttrName2].Value = strAttrValue2;
				return node;
			}
			
			return this.AppendNewPair(nodeParent, strElementName, strAttrName1, strAttrValue1, strAttrName2, strAttrValue2);
		}//end: SetNewPair()

		public string GetAppSettingsKeyValue(string strKey, string strDefault)
		{
			// GetNode with auto-create off returns null when there is no appSettings element, and
			// the default is then returned.
			XmlNode nodeAppSettings = GetNode("/configuration/appSettings", false);
			XmlNode nodeKeyInAppSettings = nodeAppSettings == null ? null : nodeAppSettings.SelectSingleNode(string.Format("add[@key='{0}']", strKey));

			if (nodeKeyInAppSettings == null)
			{
				return strDefault;
			}

			return nodeKeyInAppSettings.Attributes["value"].Value;

		}

		public string GetAppSettingsKeyValue(string strKey)
		{
			XmlNode nodeAppSettings = GetNode("/configuration/appSettings", false);
			XmlNode nodeKeyInAppSettings = nodeAppSettings == null ? null : nodeAppSettings.SelectSingleNode(string.Format("add[@key='{0}']", strKey));
			if (nodeKeyInAppSettings == null)
			{
				return string.Empty;
			}
			return nodeKeyInAppSettings.Attributes["value"].Value;
		}//end: GetAppSettingsKeyValue()

        public XmlDocument Doc
        {
            get
            {
                return doc;
            }
        }
    }//end: AppConfig{}
}//end namespace
