// Stand-in for the Unity engine's assets: Texture2D (TextureFormat, TextureWrapMode), Sprite,
// Material and Resources. Nothing is drawn here, so a texture keeps its size and settings only.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4 }

    public enum TextureWrapMode { Repeat, Clamp }

    public sealed class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }
        public TextureWrapMode wrapMode { get; set; }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        /// <summary>
        /// PNG or JPEG file bytes: the texture takes the image's width and height; false (and the
        /// texture unchanged) for other data.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            else if (data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8)
                // JPEG segments: FF, marker, 2-byte length; a start-of-frame holds height then width.
                for (int i = 2; i + 8 < data.Length && data[i] == 0xFF; i += 2 + (data[i + 2] << 8 | data[i + 3]))
                {
                    byte marker = data[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = data[i + 5] << 8 | data[i + 6];
                        w = data[i + 7] << 8 | data[i + 8];
                        break;
                    }
                }
            if (w <= 0 || h <= 0) return false;
            width = w;
            height = h;
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture };
        }
    }

    public sealed class Material : Object
    {
        private readonly Dictionary<string, Texture2D> mTextures = new Dictionary<string, Texture2D>();

        public void SetTexture(string name, Texture2D value) { mTextures[name] = value; }

        public Texture2D GetTexture(string name) { Texture2D t; mTextures.TryGetValue(name, out t); return t; }
    }

    public static class Resources
    {
        /// <summary>Assets are plain objects here, so the garbage collector frees the unused ones.</summary>
        public static void UnloadUnusedAssets() { GC.Collect(); }
    }
}
