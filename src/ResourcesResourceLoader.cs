/*
 * Loads one resource definition from Resources synchronously and runs its type handler to
 * completion, moving its state from NotLoaded through Loading to Loaded.
 */
using GalsaNia.Core.Resources;
using UnityEngine;

public class ResourcesResourceLoader : MonoBehaviour, IResourceLoader
{
    private float _progress;
    private bool _loading;

    public bool Loading
    {
        get { return _loading; }
    }

    public float Progress
    {
        get { return _progress; }
    }

    public void LoadResource(ResourceDefinition def)
    {
       // Definitions that are already loading or loaded are skipped, so repeated calls load each
       // definition once.
       if (def.state != ResourceState.NotLoaded)
       {
            return;
       }

       def.state = ResourceState.Loading;
       _loading = true;
       _progress = 0f;

       var path = def.location;

       if (def.isAssetBundle)
       {
           // Asset bundle definitions are looked up under a path built by wrapping the location in
           // a fixed prefix and suffix.
           path = "Bundles_and" + path + "_and";
       }

       var list = Resources.Load(path);

       var enumerator = def.typeHandler.Handle(def, list);

       while (enumerator.MoveNext())
       {            
       }

        _progress = 100f;
        _loading = false;
        def.state = ResourceState.Loaded;
    }
}
