// Stand-in for the MSXML 3/6 COM interop (Interop.MSXML2): the DOM interfaces the project uses, members its code calls only.
using System.Collections;

namespace MSXML2
{
    public interface IXMLDOMNode
    {
        /// <summary>The node's markup (outer XML); for a document, the whole document.</summary>
        string xml { get; }
        IXMLDOMNodeList childNodes { get; }
        IXMLDOMNamedNodeMap attributes { get; }
        bool hasChildNodes();
        IXMLDOMNode appendChild(IXMLDOMNode newChild);
        IXMLDOMNodeList selectNodes(string queryString);
        IXMLDOMNode selectSingleNode(string queryString);
    }

    public interface IXMLDOMElement : IXMLDOMNode
    {
        /// <summary>The attribute's text, or null when the element has no such attribute.</summary>
        object getAttribute(string name);
        void setAttribute(string name, object value);
    }

    public interface IXMLDOMDocument2 : IXMLDOMNode
    {
        bool loadXML(string bstrXML);
        IXMLDOMElement createElement(string tagName);
    }

    public interface IXMLDOMNodeList : IEnumerable
    {
        int length { get; }
        IXMLDOMNode this[int index] { get; }
        IXMLDOMNode item(int index);
    }

    public interface IXMLDOMNamedNodeMap
    {
        int length { get; }
    }
}
