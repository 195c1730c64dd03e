using System.Collections.Generic;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// A node of a data document (config, manifest): its name, text, attributes and child nodes.
    /// Child names may be "*" for any name.
    /// </summary>
    public interface IGraphSerializer
    {
        string Name { get; }

        /// <summary>
        /// The node's text content, trimmed.
        /// </summary>
        string Text { get; }

        string GetAttribute(string name, string defaultValue);

        bool HasAttribute(string name);

        /// <summary>
        /// The first node along a slash-separated path of child names (e.g. "cdn/baseurl"), or null.
        /// </summary>
        IGraphSerializer GetChildNode(string path);

        /// <summary>
        /// The index-th child with that name, or null.
        /// </summary>
        IGraphSerializer GetChildNode(string name, int index);

        IEnumerable<IGraphSerializer> GetChildNodes();

        IEnumerable<IGraphSerializer> GetChildNodes(string name);

        /// <summary>
        /// The first child with that name whose attribute has that value, or null.
        /// </summary>
        IGraphSerializer FindChildNode(string name, string attribute, string value);
    }
}
