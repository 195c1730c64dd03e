/*
 * Base for resource handlers whose loaded data is an AssetBundle: Handle casts the data and hands
 * the bundle to the subclass's coroutine.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using UnityEngine;

public abstract class AssetBundleTypeHandler : IResourceTypeHandler
{
    public IEnumerator Handle(ResourceDefinition def, object data)
    {
        var ab = (AssetBundle) data;
        return ProcessAssetBundle(def, ab);
    }

    protected abstract IEnumerator ProcessAssetBundle(ResourceDefinition def, AssetBundle ab);
}
