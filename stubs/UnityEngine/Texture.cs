// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture: sizes plus an in-memory pixel array.
using System;
using System.Collections.Generic;
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class RenderTexture : Texture
    {
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            _pixels = new Color[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[Math.Max(0, width * height)];
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return _pixels.Length == 0 ? Color.clear : _pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color;
        }

        public Color[] GetPixels() { return (Color[])_pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, _pixels, colors.Length);
        }

        public void Apply() { }

        // Reads the size from a PNG header; the pixels are not decoded (they stay clear).
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19],
                   (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
            return true;
        }

        // Shelf packing: rows left to right, bottom to top; returns UV rects (0..1) and resizes this texture.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048)
        {
            var places = new List<RectInt>();
            int x = 0, y = 0, rowHeight = 0, usedW = 1, usedH = 1;
            foreach (var t in textures)
            {
                if (x > 0 && x + t.width > maximumAtlasSize)
                {
                    x = 0;
                    y += rowHeight + padding;
                    rowHeight = 0;
                }
                places.Add(new RectInt(x, y, t.width, t.height));
                usedW = Math.Max(usedW, x + t.width);
                usedH = Math.Max(usedH, y + t.height);
                rowHeight = Math.Max(rowHeight, t.height);
                x += t.width + padding;
            }
            int w = NextPowerOfTwo(usedW), h = NextPowerOfTwo(usedH);
            Resize(w, h);
            var rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                var p = places[i];
                for (int py = 0; py < p.h; py++)
                    for (int px = 0; px < p.w; px++)
                        SetPixel(p.x + px, p.y + py, textures[i].GetPixel(px, py));
                rects[i] = new Rect((float)p.x / w, (float)p.y / h, (float)p.w / w, (float)p.h / h);
            }
            return rects;
        }

        private static int NextPowerOfTwo(int v)
        {
            int p = 1;
            while (p < v) p <<= 1;
            return p;
        }

        private struct RectInt
        {
            public int x, y, w, h;
            public RectInt(int x, int y, int w, int h) { this.x = x; this.y = y; this.w = w; this.h = h; }
        }
    }
}
