namespace GalsaNia.Core.Resources
{
    public interface IGraphSerializerFactory
    {
        /// <summary>
        /// The root node of the document in data, which must be named rootName.
        /// </summary>
        IGraphSerializer CreateSerializer(string rootName, string data);
    }
}
