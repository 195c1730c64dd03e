/*
 * Keyed store of prefabs that publishes a ResourceMessage carrying the key on the message bus each
 * time a prefab is added.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using UnityEngine;

public class PrefabRepository : Definitions<string, GameObject>
{
    private IMessageBus _messageBus;
    public PrefabRepository(IMessageBus messageBus)
    {
        _messageBus = messageBus;

    }

    internal void Add(string p, GameObject prefab)
    {
        AddDefinition(p, prefab);
        _messageBus.Publish<ResourceMessage>(new ResourceMessage(this, p));
    }
}
