using System;
using System.Globalization;
using System.Text;

namespace GalsaNia.Core.Graphics.Spritesheets
{
    /// <summary>
    /// The layout of the sprites packed into one texture, read from a sheet's metadata file (.txa).
    /// The file is UTF-8 text: a first line "width height" (of the packed texture), then one line per
    /// sprite: "name sourceLeft sourceTop sourceWidth sourceHeight trimmedLeft trimmedTop trimmedRight trimmedBottom"
    /// (its rectangle in the texture, and the transparent margins cut off each side when packing).
    /// </summary>
    public class SpriteSheet
    {
        public class Entry
        {
            public string name;
            public int sourceLeft;
            public int sourceTop;
            public int sourceWidth;
            public int sourceHeight;
            public int trimmedLeft;
            public int trimmedTop;
            public int trimmedRight;
            public int trimmedBottom;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public Entry[] Entries { get; private set; }

        public void Load(byte[] data)
        {
            var lines = Encoding.UTF8.GetString(data).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var size = Split(lines[0]);
            Width = Number(size[0]);
            Height = Number(size[1]);
            Entries = new Entry[lines.Length - 1];
            for (var i = 1; i < lines.Length; i++)
            {
                var f = Split(lines[i]);
                Entries[i - 1] = new Entry
                {
                    name = f[0],
                    sourceLeft = Number(f[1]),
                    sourceTop = Number(f[2]),
                    sourceWidth = Number(f[3]),
                    sourceHeight = Number(f[4]),
                    trimmedLeft = Number(f[5]),
                    trimmedTop = Number(f[6]),
                    trimmedRight = Number(f[7]),
                    trimmedBottom = Number(f[8])
                };
            }
        }

        private static string[] Split(string line)
        {
            return line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static int Number(string text)
        {
            return int.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
