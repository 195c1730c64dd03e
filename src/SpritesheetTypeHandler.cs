/*
 * Stores all sprites of an asset bundle as one array, keyed by the file name of the definition's
 * location plus '_1'. A null bundle is logged and ends the coroutine without registering anything.
 */
using System.Collections;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Utils;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.UI;
using System.IO;

public class SpritesheetTypeHandler : AssetBundleTypeHandler
{
    private readonly SpriteArrayRepository _spriteRepository;

    public SpritesheetTypeHandler(SpriteArrayRepository spriteRepository)
    {
        _spriteRepository = spriteRepository;
    }

    protected override System.Collections.IEnumerator ProcessAssetBundle(ResourceDefinition def, AssetBundle ab)
    {
        // load all
        if (ab == null)
        {
            Logger.Log("[g:FF]ab == null");
            yield break;
        }
        UnityEngine.Object[] assets = ab.LoadAll();
        var sprites = assets.OfType<Sprite>().ToArray();
        // Location 'sheets/trees' gives key 'trees_1'; GetFileName keeps any extension, so
        // 'trees.unity3d' gives 'trees.unity3d_1'.
        var loading = LoadSpritesheet(sprites, Path.GetFileName(def.location)+"_1");
        // Inner yields are forwarded so the caller's runner steps through them.
        while (loading.MoveNext())
        {
            yield return loading.Current;
        }
    }

    private IEnumerator LoadSpritesheet(Sprite[] sprites, string spriteName)
    {
        _spriteRepository.SetSprites(spriteName, sprites);
        yield return null;
    }
}
