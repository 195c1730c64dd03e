/*
 * Stores a loaded Texture2D array under the definition name unchanged; non-null data of any other
 * type makes the cast throw InvalidCastException.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core.UI;

public class TexturesTypeHandler : IResourceTypeHandler
{
	private readonly TextureRepository _spriteRepository;

	public TexturesTypeHandler(TextureRepository spriteRepository)
	{
		_spriteRepository = spriteRepository;
	}

	public IEnumerator Handle(ResourceDefinition def, object data)
	{
		var sprite = (Texture2D[]) data;
		_spriteRepository.Add(def.name, sprite);
		yield return null;
	}


}
