/*
 * Loads every sprite from an asset bundle and registers each one in the sprite repository as a
 * one-element array, under its own name passed through the overridable BuildSpriteName.
 * ProcessAssetBundle forwards the inner coroutine's yields so the caller's coroutine runner steps
 * through them.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.UI;

public class MultispriteSpritesheetTypeHandler : AssetBundleTypeHandler
{
	private readonly SpriteArrayRepository _spriteRepository;
	
	public MultispriteSpritesheetTypeHandler(SpriteArrayRepository spriteRepository)
	{
		_spriteRepository = spriteRepository;
	}
	
	protected override System.Collections.IEnumerator ProcessAssetBundle(ResourceDefinition def, AssetBundle ab)
	{
        var assets = ab.LoadAll();
        // Assets that are not sprites are dropped.
        var sprites = assets.OfType<Sprite>().ToArray();
        var loading = LoadAndAddSpritesheet(sprites, def);
        while (loading.MoveNext())
        {
            yield return loading.Current;
        }
		// Extra null yield after the inner one, so the caller waits one more step before the
		// coroutine ends.
		yield return null;
	}
	
	#region Spritesheet managagement
	private IEnumerator LoadAndAddSpritesheet(Sprite[] sprites, ResourceDefinition def)
	{
		foreach(var each in sprites)
		{
            // The definition plays no part in naming; only the sprite's own name is used.
            _spriteRepository.SetSprites(BuildSpriteName(each.name), new[]{each});
		}
		yield return null;
	}
	
	protected virtual string BuildSpriteName(string name)
	{
		// Default keeps the asset name unchanged; subclasses can add suffixes.
		return name;
	}
	#endregion
}
