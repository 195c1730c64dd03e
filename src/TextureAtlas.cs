/*
 * Collects distinct textures and packs them into one point-filtered RGBA32 atlas, then answers
 * lookups by texture or by the index each texture got during packing. Add must come before Pack,
 * and every query needs Pack to have run, because the lookup tables are built there. Textures
 * added after Pack stay out of the atlas until Pack runs again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TextureAtlas
{
    private Texture2D _atlas;

    private Dictionary<Texture2D, int> _entries;
    private List<Vector2> _sizes;
    private HashSet<Texture2D> _textures; 
    
    public TextureAtlas()
    {
        _textures = new HashSet<Texture2D>();
    }

    public void Add(Texture2D texture)
    {
        _textures.Add(texture);
    }

    public void Pack()
    {
        var textures = _textures.ToArray();
        
        // PackTextures resizes this 1x1 texture to fit all inputs with 2 pixels of padding and
        // returns each input's rect in 0 to 1 UV units.
        var tempTexture = new Texture2D(1,1,TextureFormat.RGBA32, false);

        Rect[] rects = tempTexture.PackTextures(textures, 2);
        // The pixels are copied into a new mipmapped texture; Apply uploads them and builds the
        // mip levels.
        _atlas = new Texture2D(tempTexture.width, tempTexture.height, TextureFormat.RGBA32, true);
        _atlas.SetPixels(tempTexture.GetPixels());
        _atlas.Apply();
        _atlas.filterMode = FilterMode.Point;

        _regions = new List<Rect>(rects);
        _sizes = new List<Vector2>(textures.Length);

        _entries = new Dictionary<Texture2D, int>();

        for (var i = 0; i < textures.Length; i++)
        {
            // Index i ties a texture to rects[i] and to its original pixel size.
            _entries[textures[i]] = i;
            _sizes.Add(new Vector2(textures[i].width, textures[i].height));
        }
    }

    private List<Rect> _regions;
    public bool Has(Texture2D texture)
    {
        return _entries.ContainsKey(texture);
    }

    public int Find(Texture2D texture)
    {
        return _entries[texture];
    }

    public Rect GetRegion(int id)
    {
        return _regions[id];
    }

    public Texture AtlasTexture
    {
        get { return _atlas; }
    }

    public int Width { get { return _atlas.width; } }
    public int Height { get { return _atlas.height; } }

    public Vector2 GetSize(int id)
    {
        return _sizes[id];
    }

    /// <summary>
    /// Height over width of the original texture, so a 64 by 32 texture gives 0.5.
    /// </summary>
    internal float GetRatio(int id)
    {
        var size = _sizes[id];
        var ratio = size.y / size.x;
        return ratio;
    }

}
