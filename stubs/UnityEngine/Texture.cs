// Stand-in for UnityEngine's Texture and Texture2D: a real RGBA pixel store (rows from the bottom).
using System;

namespace UnityEngine
{
    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
    public enum TextureWrapMode { Clamp }
    public enum FilterMode { Bilinear }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        bool readable = true;
        static Texture2D white;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and only one pixel level is stored, whereas Unity builds a mip chain
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture size must not be negative");
            base.width = width; base.height = height; format = textureFormat;
            pixels = new Color32[width * height];
        }

        public TextureFormat format { get; }

        // A shared 4x4 white texture.
        public static Texture2D whiteTexture
        {
            get
            {
                if (!white)
                {
                    white = new Texture2D(4, 4) { name = "UnityWhite", hideFlags = HideFlags.HideAndDontSave };
                    for (int i = 0; i < white.pixels.Length; i++) white.pixels[i] = new Color32(255, 255, 255, 255);
                }
                return white;
            }
        }

        void CheckReadable()
        {
            if (!readable) throw new UnityException($"Texture '{name}' is not readable, the texture memory can not be accessed from scripts.");
        }
        void CheckLength(int n)
        {
            if (n != pixels.Length) throw new ArgumentException($"Array size {n} does not match texture size {width}x{height}");
        }

        public void SetPixels32(Color32[] colors)
        {
            CheckReadable(); CheckLength(colors.Length);
            Array.Copy(colors, pixels, colors.Length);
        }
        public void SetPixels(Color[] colors)
        {
            CheckReadable(); CheckLength(colors.Length);
            for (int i = 0; i < colors.Length; i++) pixels[i] = colors[i];
        }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckReadable();
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > width || y + blockHeight > height)
                throw new ArgumentException("Texture rectangle is out of bounds");
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = pixels[(y + j) * width + x + i];
            return result;
        }

        // Raw bytes in the texture's format (RGBA32 / ARGB32: 4 bytes a pixel, RGB24: 3).
        public void LoadRawTextureData(byte[] data)
        {
            CheckReadable();
            int bpp = format == TextureFormat.RGB24 ? 3 : 4;
            if (data == null || data.Length != pixels.Length * bpp)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0, o = 0; i < pixels.Length; i++, o += bpp)
                pixels[i] = format == TextureFormat.RGB24 ? new Color32(data[o], data[o + 1], data[o + 2], 255)
                    : format == TextureFormat.ARGB32 ? new Color32(data[o + 1], data[o + 2], data[o + 3], data[o])
                    : new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
        }

        /// <summary>
        /// Only makeNoLongerReadable has any effect in this stub; in Unity, Apply uploads the pixel
        /// changes to the GPU and updateMipmaps regenerates the mip levels.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
            CheckReadable();
            if (makeNoLongerReadable) readable = false;
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
