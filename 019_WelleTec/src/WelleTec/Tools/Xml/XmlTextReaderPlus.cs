using System;
using System.Xml;
using System.Xml.Schema;

namespace WelleTec.Tools.Xml
{
	public class XmlTextReaderPlus : XmlTextReader
	{
		public XmlTextReaderPlus(string url) : base(url){
			// Whitespace nodes are skipped, so Read moves straight from one element to the next.
			this.WhitespaceHandling = WhitespaceHandling.None;
			Namespaces = false;
			// A null resolver stops DTDs and external entities from being fetched while reading.
			XmlResolver = null;
		}
		
		// helper for parsing element attributes
		public XmlAttributes ReadAttributes(string[] requiredAttributes,string[] optionalAttributes){
			XmlAttributes attribs =  new XmlAttributes(requiredAttributes,optionalAttributes);
			attribs.Parse(this);
			return attribs;
		}
		
		// helper for positioning on start tag
		public bool MoveToElement(string elementName){
			bool found = false;
			// MoveToContent skips the declaration and comments, and from there Read goes forward
			// only, so an element that is already behind the reader is never found.
			MoveToContent();
			while(!EOF){
				// Unlike the attribute checks, this name match is case-sensitive.
				if(NodeType == XmlNodeType.Element && Name == elementName){
					found = true;
					break;
				}
				Read();
			}
			return found;
		}
		
		// does its best to move to next element that is a sibiling of the current
		// position.  If the current node is an element the read will occur without validation
		// as might otherwise be necessary to get correct results
		public void MoveToNextSibling(){
			// An empty element has no end tag, so the single Read below is enough to leave it.
			if(!IsEmptyElement){
				string element = Name;
				int depth = Depth;
				while(Read()){
					// Depth must match so that a nested element with the same name does not end
					// the scan early.
					if(NodeType == XmlNodeType.EndElement && Depth == depth && String.Compare(Name,element,true)==0){
						break;
					}
				}
			}
			// Steps past the end tag, or past the empty element, onto whatever node follows.
			Read();
		}
	}

}
