// Stand-in for the Windows Runtime's XML DOM (Windows.Data.Xml.Dom), over System.Xml.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        XmlNamedNodeMap Attributes { get; }
        object NodeValue { get; set; }
        string InnerText { get; set; }
        IXmlNode NextSibling { get; }
        IXmlNode SelectSingleNode(string xpath);
    }

    public sealed class XmlDocument
    {
        private readonly System.Xml.XmlDocument document = new System.Xml.XmlDocument();

        /// <summary>
        /// Malformed XML throws System.Xml.XmlException in this stub, while the Windows Runtime
        /// class reports the failure as an exception carrying an HRESULT.
        /// </summary>
        public void LoadXml(string xml)
        {
            this.document.LoadXml(xml);
        }

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(this.document.GetElementsByTagName(tagName).Cast<System.Xml.XmlNode>());
        }

        public string GetXml()
        {
            return this.document.OuterXml;
        }
    }

    public sealed class XmlNodeList : IEnumerable<IXmlNode>
    {
        private readonly List<IXmlNode> nodes;

        internal XmlNodeList(IEnumerable<System.Xml.XmlNode> nodes)
        {
            this.nodes = nodes.Select(XmlNode.Wrap).ToList();
        }

        public IEnumerator<IXmlNode> GetEnumerator()
        {
            return this.nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public sealed class XmlNamedNodeMap
    {
        private readonly System.Xml.XmlAttributeCollection attributes;

        internal XmlNamedNodeMap(System.Xml.XmlAttributeCollection attributes)
        {
            this.attributes = attributes;
        }

        public IXmlNode GetNamedItem(string name)
        {
            return XmlNode.Wrap(this.attributes == null ? null : this.attributes[name]);
        }
    }

    internal sealed class XmlNode : IXmlNode
    {
        private readonly System.Xml.XmlNode node;

        private XmlNode(System.Xml.XmlNode node)
        {
            this.node = node;
        }

        internal static IXmlNode Wrap(System.Xml.XmlNode node)
        {
            return node == null ? null : new XmlNode(node);
        }

        public XmlNamedNodeMap Attributes
        {
            get { return new XmlNamedNodeMap(this.node.Attributes); }
        }

        public object NodeValue
        {
            get { return this.node.Value; }
            set { this.node.Value = value == null ? null : value.ToString(); }
        }

        public string InnerText
        {
            get { return this.node.InnerText; }
            set { this.node.InnerText = value; }
        }

        public IXmlNode NextSibling
        {
            get { return Wrap(this.node.NextSibling); }
        }

        public IXmlNode SelectSingleNode(string xpath)
        {
            return Wrap(this.node.SelectSingleNode(xpath));
        }
    }
}
