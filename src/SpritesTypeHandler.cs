/*
 * Filters an array of loaded objects down to its sprites and stores them under the definition
 * name.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class SpritesTypeHandler : IResourceTypeHandler
{
	private readonly SpriteArrayRepository _spriteRepository;
	
	public SpritesTypeHandler(SpriteArrayRepository spriteRepository)
	{
		_spriteRepository = spriteRepository;
	}    
	
	public IEnumerator Handle(ResourceDefinition def, object data)
	{
		var sprites = new List<Sprite>();
		// Object resolves to UnityEngine.Object here; other asset types are skipped, and an array
		// with no sprites stores an empty array.
		foreach(var obj in (Object[])data)
		{
			if(obj is Sprite)
			{
				sprites.Add(obj as Sprite);
			}
		}
		_spriteRepository.SetSprites(def.name, sprites.ToArray());
		yield return null;
	}
	
	
}
