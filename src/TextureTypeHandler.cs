/*
 * Stores a single loaded Texture2D under the definition name, wrapped in a one-element array
 * because the repository's Add is given an array.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;
using System.Collections.Generic;
using GalsaNia.Core.UI;

public class TextureTypeHandler : IResourceTypeHandler
{
	private readonly TextureRepository _textureRepository;

	public TextureTypeHandler(TextureRepository textureRepository)
	{
		_textureRepository = textureRepository;
	}

	public IEnumerator Handle(ResourceDefinition def, object data)
	{
		var sprite = (Texture2D) data;
		_textureRepository.Add(def.name, new[]{ sprite });
		yield return null;
	}
}
