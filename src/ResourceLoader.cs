/*
 * Loads sprite sheets for animal types and keeps the resulting sprite arrays by name.
 * LoadAnimalType starts a coroutine that fetches an asset bundle through Unity's cache and takes a
 * texture and text metadata from it. The texture is then sliced into sprites from the parsed sheet
 * entries. A private path reads the same pair from Resources. Loading and Progress report the
 * download, with progress on a 0 to 100 scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GalsaNia.Core.Graphics.Spritesheets;
using UnityEngine;

public class ResourceLoader : MonoBehaviour
{
    Dictionary<string, Sprite[]> sprites = new Dictionary<string, Sprite[]>();
    private float _progress;
    private bool _loading;

    public bool Loading { get { return _loading; } }

    public float Progress { get { return _progress; } }

    /// <summary>
    /// Throws KeyNotFoundException if the type has not finished loading or if its bundle lacked a
    /// texture or metadata.
    /// </summary>
    public Sprite[] GetSprites(string animalType)
    {
        return sprites[animalType];
    }

    public void LoadAnimalType(string name)
    {
        _loading = true;

        string appendix = string.Empty;
        
        // Web player builds request bundle files with a "_web" suffix.
        if (Application.isWebPlayer)
        {
            appendix = "_web";
        }

        var path = "http://203.0.113.52/bundles/"+name+appendix+".data";
        // The fixed version 10 goes with the URL as the cache key, so a bundle cached under both
        // is reused instead of downloaded.
        StartCoroutine(DownloadAssetBundle(name, path, 10));
    }

    IEnumerator DownloadAssetBundle(string asset, string url, int version)
    {
        // LoadFromCacheOrDownload needs the cache to be ready, so the coroutine waits one frame at
        // a time.
        while (!Caching.ready)
        {
            yield return null;
        }
        
        using (WWW www = WWW.LoadFromCacheOrDownload(url, version))
        {
            while (!www.isDone)
            {
                _progress = www.progress * 100f;
                yield return null;
            }
            if (www.error != null)
            {
                _loading = false;
                // A failed download clears Loading and ends the coroutine with an exception, and
                // nothing is stored for the type.
                throw new Exception("WWW download:" + www.error);
            }

            AssetBundle assetBundle = www.assetBundle;

            Texture2D tex = null;
            TextAsset text = null;

            // If the bundle holds several textures or text assets, the last of each kind in
            // LoadAll order is used.
            var assets = assetBundle.LoadAll();
            foreach (var o in assets)
            {
                Debug.Log(o.name+" "+o.GetType());

                if (o is Texture2D)
                {
                    tex = o as Texture2D;                    
                }else if(o is TextAsset)
                {
                    text = o as TextAsset;                    
                }
            }            
            
            
            // If either part is missing, an error is logged and the type gets no sprites, but
            // Loading still ends false.
            if (tex != null && text != null)
            {
                sprites[asset] = LoadSpritesheet(tex, text);
            }
            else
            {
                if (tex == null)
                {
                    Debug.LogError("No Texture found");
                }

                if (text == null)
                {
                    Debug.LogError("No Metadata found");
                }
            }

            //important, since we pack all textures at once into one atlas
            //releasing the archive would release all packed textures, so after extracting them we need to
            //unload the complete atlas
            assetBundle.Unload(false);
           
        }

        _loading = false;

    }

    private void LoadSpritesFromResources(string typeName)
    {
        // Expects the texture at Spritesheets/<name>/<name> and the metadata under the same path
        // with ".txa" appended.
        var tex = Resources.Load<Texture2D>("Spritesheets/" + typeName + "/" + typeName);
        var text = Resources.Load<TextAsset>("Spritesheets/" + typeName + "/" + typeName + ".txa");
        sprites[typeName] = LoadSpritesheet(tex, text);

        if (Debug.isDebugBuild)
        {
            Debug.Log(typeName + " has " + sprites[typeName].Length + " sprites");
        }
    }

    Sprite[] LoadSpritesheet(Texture2D tex, TextAsset metaData)
    {        
        Sprite[] localSprites = null;

        localSprites = parseMetaData(tex, metaData.bytes);                

        return localSprites;
    }

    

    private Sprite[] parseMetaData(Texture2D texture, byte[] bytes)
    {
        
        var spritesheet = new SpriteSheet();
        spritesheet.Load(bytes);

        var width = spritesheet.Width;
        var height = spritesheet.Height;

        var entries = spritesheet.Entries;
        var count = entries.Length;

        // The ratios rescale sheet coordinates when the texture's size differs from the
        // metadata's, so a 1024-wide texture for a 2048-wide sheet gives 0.5.
        var widthRatio = (texture.width == width) ? 1f : (float)texture.width / (float)width;
        var heightRatio = (texture.height == height) ? 1f : (float)texture.height / (float)height;

        var localSprites = new Sprite[count];

        for (var i = 0; i < count; i++)
        {
            var entry = entries[i];

            // The pivot is a fraction of the trimmed rect: X is the centre of the untrimmed width
            // measured from the trimmed left edge. trimmedLeft 10, sourceWidth 40 and trimmedRight
            // 30 give (80 * 0.5 - 10) / 40 = 0.75; Y is measured from the bottom.
            var trimOffsetX = (entry.trimmedLeft + entry.sourceWidth + entry.trimmedRight) * 0.5f - entry.trimmedLeft;
            trimOffsetX= trimOffsetX / (float)entry.sourceWidth;

            var trimOffsetY = (entry.trimmedTop + entry.sourceHeight + entry.trimmedBottom) * 0.5f - entry.trimmedBottom;
            trimOffsetY = trimOffsetY / (float)entry.sourceHeight;
           
           // Pixels per unit scale with widthRatio, so a half-size texture uses 50 and the sprites
           // keep their width in world units.
           var spr = Sprite.Create(texture, new Rect(entry.sourceLeft * widthRatio, entry.sourceTop * heightRatio, entry.sourceWidth * widthRatio, entry.sourceHeight * heightRatio), new Vector2(trimOffsetX, trimOffsetY), 100 * widthRatio);
            spr.name = entry.name;
            localSprites[i] = spr;
        }
      
        return localSprites;
    }
}
