// Stand-in for the MSXML 3/6 COM interop (Interop.MSXML2): the DOMDocument coclass over System.Xml.XmlDocument.
using System.Xml;

namespace MSXML2
{
    public class DOMDocument : DOMNode, IXMLDOMDocument2
    {
        public DOMDocument() : base(new XmlDocument())
        {
        }

        internal DOMDocument(XmlDocument doc) : base(doc)
        {
        }

        /// <summary>Replaces the content with the parsed text; on bad XML leaves the document empty and returns false.</summary>
        public bool loadXML(string bstrXML)
        {
            XmlDocument doc = (XmlDocument)Node;
            try
            {
                doc.LoadXml(bstrXML ?? "");
                return true;
            }
            catch (XmlException)
            {
                doc.RemoveAll();
                return false;
            }
        }

        /// <summary>A new element; a prefixed name ("z:row") gets the namespace the prefix stands for in this document.</summary>
        public IXMLDOMElement createElement(string tagName)
        {
            XmlDocument doc = (XmlDocument)Node;
            int colon = tagName.IndexOf(':');
            if (colon < 0)
                return new DOMElement(doc.CreateElement(tagName));
            string prefix = tagName.Substring(0, colon);
            return new DOMElement(doc.CreateElement(prefix, tagName.Substring(colon + 1), NamespaceOf(doc, prefix)));
        }
    }

    public class DOMDocumentClass : DOMDocument
    {
    }
}
