/*
 * Registers a loaded prefab under the key 'definition name.prefab name'; data that is not a
 * GameObject makes the cast throw.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using UnityEngine;

public class PrefabTypeHandler : IResourceTypeHandler
{
    private readonly PrefabRepository _prefabRepository;

    public PrefabTypeHandler(PrefabRepository prefabRepository)
    {
        _prefabRepository = prefabRepository;
    }

    public IEnumerator Handle(ResourceDefinition def, object data)
    {
        var prefab = (GameObject) data;
        // For example, definition 'shop' with prefab 'Counter' gives key 'shop.Counter'.
        _prefabRepository.Add(def.name + "." + prefab.name, prefab);
        yield return null;
    }
}
