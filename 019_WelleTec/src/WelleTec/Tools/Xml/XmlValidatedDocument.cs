/*
 * Loads XML into the document while validating it against one XSD for the given namespace,
 * appending each problem to the caller's list as an "XML validation:" message. Validation events,
 * load errors and setup failures all mark the document invalid, which Valid reports after
 * construction.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Xml.Schema;

namespace WelleTec.Tools.Xml
{
	public class XmlValidatedDocument : XmlDocument
	{
		private bool bValidationErrors;
		private ArrayList listErrors;

		public XmlValidatedDocument(string strXmlFile, string strXsdFile, string strNameSpace, ArrayList listErrors)
			:this(new XmlTextReader(strXmlFile), new XmlTextReader(strXsdFile), strNameSpace, listErrors)
		{}

        // Acesssor methods use to determine if validation suceeded
        public bool Valid
        {
            get { return !bValidationErrors; }
        }

		public XmlValidatedDocument(XmlReader readerSource, XmlReader readerSchema, string strNameSpace, ArrayList listErrors)
		{
			this.bValidationErrors = false;
			// Set before Load, because ValidationCallBack runs during Load and adds to this list.
			this.listErrors= listErrors;
			try
			{
				XmlTextReader textSource = readerSource as XmlTextReader;
				if (textSource != null)
				{
					// Turns off external resolution for text readers only.
					textSource.XmlResolver = null;
				}

				XmlSchemaSet schemas = new XmlSchemaSet();
				schemas.Add(strNameSpace, readerSchema);
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.ValidationType = ValidationType.Schema;
				settings.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
				
				// Add the schema to the reader settings.
				settings.Schemas.Add(schemas);
				
				// Create the reader.
				XmlReader reader = XmlReader.Create(readerSource, settings);
		        
				try
				{
					// Schema errors arrive through ValidationCallBack, while malformed XML throws
					// XmlException here.
					this.Load(reader);
				}
				catch(XmlException ex)
				{
					listErrors.Add(string.Format("XML validation: {0}",ex.Message));
					bValidationErrors = true;
				}
				finally
				{
					// Also closes both caller-supplied readers.
					reader.Close();
					readerSource.Close();
					readerSchema.Close();
				}
			}
			catch(Exception e)
			{
				// Catches failures before Load, such as schemas.Add rejecting the schema.
				listErrors.Add(string.Format("XML validation: {0}",e.Message));
				bValidationErrors = true;
			}	
		}

		/// Record any warnings or errors.
		private void ValidationCallBack(object sender, ValidationEventArgs args)
		{
			bValidationErrors = true;
			listErrors.Add(string.Format("XML validation: {0}",args.Message));
		}
	}
}
