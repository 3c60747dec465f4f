// Stand-in for the MSXML 3/6 COM interop (Interop.MSXML2): node, element, node list and attribute map wrappers over System.Xml.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace MSXML2
{
    /// <summary>Wraps one System.Xml node; elements are wrapped by DOMElement, documents by DOMDocument.</summary>
    public class DOMNode : IXMLDOMNode
    {
        /// <summary>Namespaces of ADO's persisted XML, known to XPath even where the document does not declare them.</summary>
        static readonly string[,] AdoNamespaces =
        {
            { "s", "uuid:BDC6E3F0-6DA3-11d1-A2A3-00AA00C14882" },
            { "dt", "uuid:C2F41010-65B3-11d1-A29F-00AA00C14882" },
            { "rs", "urn:schemas-microsoft-com:rowset" },
            { "z", "#RowsetSchema" },
        };

        internal XmlNode Node;

        internal DOMNode(XmlNode node)
        {
            Node = node;
        }

        internal XmlDocument Document
        {
            get { return Node as XmlDocument ?? Node.OwnerDocument; }
        }

        public virtual string xml
        {
            get { return Node.OuterXml; }
        }

        public IXMLDOMNodeList childNodes
        {
            get { return new DOMNodeList(Node.ChildNodes); }
        }

        public IXMLDOMNamedNodeMap attributes
        {
            get { return Node.Attributes == null ? null : new DOMNamedNodeMap(Node.Attributes); }
        }

        public bool hasChildNodes()
        {
            return Node.HasChildNodes;
        }

        /// <summary>Appends the node; a node of another document is moved here, as MSXML does.</summary>
        public IXMLDOMNode appendChild(IXMLDOMNode newChild)
        {
            DOMNode child = newChild as DOMNode;
            if (child == null)
                throw new ArgumentException("appendChild: not a node of this DOM", "newChild");
            XmlNode n = child.Node;
            if (n.OwnerDocument != Document)
            {
                if (n.ParentNode != null)
                    n.ParentNode.RemoveChild(n);
                n = Document.ImportNode(n, true);
            }
            Node.AppendChild(n);
            return Wrap(n);
        }

        public IXMLDOMNodeList selectNodes(string queryString)
        {
            return new DOMNodeList(Node.SelectNodes(queryString, Namespaces(Document)));
        }

        public IXMLDOMNode selectSingleNode(string queryString)
        {
            return Wrap(Node.SelectSingleNode(queryString, Namespaces(Document)));
        }

        internal static IXMLDOMNode Wrap(XmlNode node)
        {
            if (node == null)
                return null;
            if (node is XmlElement)
                return new DOMElement((XmlElement)node);
            if (node is XmlDocument)
                return new DOMDocument((XmlDocument)node);
            return new DOMNode(node);
        }

        /// <summary>ADO's prefixes, overridden by those the root element declares.</summary>
        internal static XmlNamespaceManager Namespaces(XmlDocument doc)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            for (int i = 0; i < AdoNamespaces.GetLength(0); i++)
                ns.AddNamespace(AdoNamespaces[i, 0], AdoNamespaces[i, 1]);
            if (doc.DocumentElement != null)
            {
                foreach (XmlAttribute a in doc.DocumentElement.Attributes)
                {
                    if (a.Prefix == "xmlns")
                        ns.AddNamespace(a.LocalName, a.Value);
                }
            }
            return ns;
        }

        /// <summary>The namespace a prefix stands for in this document: the root's declaration, else ADO's.</summary>
        internal static string NamespaceOf(XmlDocument doc, string prefix)
        {
            string uri = Namespaces(doc).LookupNamespace(prefix);
            return uri ?? "";
        }
    }

    public class DOMElement : DOMNode, IXMLDOMElement
    {
        internal DOMElement(XmlElement element) : base(element)
        {
        }

        XmlElement Element
        {
            get { return (XmlElement)Node; }
        }

        public object getAttribute(string name)
        {
            XmlAttribute a = Element.GetAttributeNode(name);
            return a == null ? null : a.Value;
        }

        public void setAttribute(string name, object value)
        {
            Element.SetAttribute(name, ToText(value));
        }

        /// <summary>A value as MSXML writes it into an attribute: dates as yyyy-MM-dd[ HH:mm:ss], numbers invariant.</summary>
        static string ToText(object value)
        {
            if (value == null || value is DBNull)
                return "";
            if (value is DateTime)
            {
                DateTime d = (DateTime)value;
                return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd") : d.ToString("yyyy-MM-dd HH:mm:ss");
            }
            IConvertible c = value as IConvertible;
            return c != null ? c.ToString(CultureInfo.InvariantCulture) : value.ToString();
        }
    }

    public class DOMNodeList : IXMLDOMNodeList
    {
        readonly List<IXMLDOMNode> nodes = new List<IXMLDOMNode>();

        internal DOMNodeList(XmlNodeList list)
        {
            foreach (XmlNode n in list)
                nodes.Add(DOMNode.Wrap(n));
        }

        public int length
        {
            get { return nodes.Count; }
        }

        public IXMLDOMNode this[int index]
        {
            get { return item(index); }
        }

        /// <summary>The node at index, or null out of range (as MSXML).</summary>
        public IXMLDOMNode item(int index)
        {
            return index >= 0 && index < nodes.Count ? nodes[index] : null;
        }

        public IEnumerator GetEnumerator()
        {
            return nodes.GetEnumerator();
        }
    }

    public class DOMNamedNodeMap : IXMLDOMNamedNodeMap
    {
        readonly XmlAttributeCollection attrs;

        internal DOMNamedNodeMap(XmlAttributeCollection attrs)
        {
            this.attrs = attrs;
        }

        public int length
        {
            get { return attrs.Count; }
        }
    }
}
