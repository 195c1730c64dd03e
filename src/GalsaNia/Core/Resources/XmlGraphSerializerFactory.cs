/*
 * Parses the text with LoadXml, which throws on malformed XML.
 */
using System;
using System.Xml;

namespace GalsaNia.Core.Resources
{
    public class XmlGraphSerializerFactory : IGraphSerializerFactory
    {
        public IGraphSerializer CreateSerializer(string rootName, string data)
        {
            var document = new XmlDocument();
            document.LoadXml(data);
            var root = document.DocumentElement;
            // The root name must match rootName exactly, case included, or a FormatException is
            // thrown.
            if (root.Name != rootName)
            {
                throw new FormatException("Expected root element <" + rootName + "> but found <" + root.Name + ">");
            }
            return new XmlGraphSerializer(root);
        }
    }
}
