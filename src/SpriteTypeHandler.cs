/*
 * Stores a single loaded Sprite under the definition's name and logs how many sprites were stored.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using UnityEngine;

public class SpriteTypeHandler : IResourceTypeHandler
{
    private readonly SpriteArrayRepository _spriteRepository;

    public SpriteTypeHandler(SpriteArrayRepository spriteRepository)
    {
        _spriteRepository = spriteRepository;
    }    

    public IEnumerator Handle(ResourceDefinition def, object data)
    {
        var sprite = (Sprite) data;
		// The repository takes arrays, so the lone sprite is wrapped; the logged count is
		// therefore always 1.
		var sprites = new[]{ sprite };
        _spriteRepository.SetSprites(def.name, sprites);
        Debug.Log (def.name + " is a spritesheet with " + sprites.Length + " sprites");
        yield return null;
    }

 
}
