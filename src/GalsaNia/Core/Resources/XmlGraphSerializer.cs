/*
 * Creates a new wrapper for each child element on every lookup. Child lookups skip text and
 * comment nodes. The path lookup follows one segment at a time through GetChildNode(name, 0).
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// IGraphSerializer over an XML element; child nodes are the child elements.
    /// </summary>
    public class XmlGraphSerializer : IGraphSerializer
    {
        private readonly XmlElement _element;

        public XmlGraphSerializer(XmlElement element)
        {
            _element = element;
        }

        public string Name
        {
            get { return _element.Name; }
        }

        public string Text
        {
            // InnerText joins the text of all descendants before trimming.
            get { return _element.InnerText.Trim(); }
        }

        public string GetAttribute(string name, string defaultValue)
        {
            // An attribute that is present but empty gives an empty string, not defaultValue.
            return _element.HasAttribute(name) ? _element.GetAttribute(name) : defaultValue;
        }

        public bool HasAttribute(string name)
        {
            return _element.HasAttribute(name);
        }

        public IGraphSerializer GetChildNode(string path)
        {
            IGraphSerializer node = this;
            // The path "cdn/baseurl" takes the first <cdn> child, then that child's first
            // <baseurl>. Any missing step returns null.
            foreach (var name in path.Split('/'))
            {
                node = node.GetChildNode(name, 0);
                if (node == null)
                {
                    return null;
                }
            }
            return node;
        }

        public IGraphSerializer GetChildNode(string name, int index)
        {
            return GetChildNodes(name).ElementAtOrDefault(index);
        }

        public IEnumerable<IGraphSerializer> GetChildNodes()
        {
            return GetChildNodes("*");
        }

        public IEnumerable<IGraphSerializer> GetChildNodes(string name)
        {
            // ToList runs the filter once per call and returns the wrappers as a list.
            return _element.ChildNodes.OfType<XmlElement>()
                .Where(each => name == "*" || each.Name == name)
                .Select(each => (IGraphSerializer)new XmlGraphSerializer(each))
                .ToList();
        }

        public IGraphSerializer FindChildNode(string name, string attribute, string value)
        {
            // A missing attribute reads as null, so it matches only when value is null.
            return GetChildNodes(name).FirstOrDefault(each => each.GetAttribute(attribute, null) == value);
        }
    }
}
