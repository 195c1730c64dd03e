using System.Collections;

namespace GalsaNia.Core.Resources
{
    /// <summary>
    /// Takes the data a loader fetched for a resource of its type (steps may be yielded).
    /// </summary>
    public interface IResourceTypeHandler
    {
        IEnumerator Handle(ResourceDefinition def, object data);
    }
}
