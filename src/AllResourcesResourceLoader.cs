/*
 * Loads every asset under a resource definition's location in one synchronous call and passes the
 * list to the definition's type handler.
 */
using GalsaNia.Core.Resources;
using UnityEngine;

public class AllResourcesResourceLoader : MonoBehaviour, IResourceLoader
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
        _loading = true;
        _progress = 0f;
       var list = Resources.LoadAll(def.location);

       var enumerator = def.typeHandler.Handle(def, list);

       // The handler's enumerator is drained inside this call, so Loading is true only while
       // LoadResource runs and Progress goes straight from 0 to 100.
       while (enumerator.MoveNext())
       {            
       }

        _progress = 100f;
        _loading = false;
    }
}
