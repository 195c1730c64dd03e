/*
 * Stores sprites by key and announces each one added with a ResourceMessage on the message bus
 * that names this repository and the key.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using UnityEngine;

public class SpriteRepository : Definitions<string, Sprite>
{
	private IMessageBus _messageBus;
	public SpriteRepository(IMessageBus messageBus)
	{
		_messageBus = messageBus;
	}

	internal void Add(string p, Sprite sprite)
	{
		AddDefinition(p, sprite);
        _messageBus.Publish(new ResourceMessage(this, p));
	}
}
