// Stands in for Unity's Texture/Texture2D: a real RGBA pixel buffer (row 0 at the bottom, as Unity), PNG/JPG through SkiaSharp.
using System;
using SkiaSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5,
        RGBA32 = 4
    }

    public abstract class Texture : Object
    {
        public abstract int width { get; }
        public abstract int height { get; }
    }

    public sealed class Texture2D : Texture
    {
        int w, h;
        byte[] rgba;

        /// <summary>
        /// The textureFormat and mipChain arguments are ignored in this stub, which always holds
        /// four bytes per pixel and no mip levels. Unity keeps the given format and builds a mip
        /// chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width;
            h = height;
            rgba = new byte[w * h * 4];
        }

        public override int width { get { return w; } }
        public override int height { get { return h; } }

        internal override void DestroyNow()
        {
            base.DestroyNow();
            rgba = new byte[0];
            w = h = 0;
        }

        // Replaces size and pixels with the decoded PNG/JPG; false (texture unchanged) when the bytes are no image.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            using (SKData encoded = SKData.CreateCopy(data))
            using (SKCodec codec = SKCodec.Create(encoded))
            {
                if (codec == null) return false;
                using (SKBitmap decoded = SKBitmap.Decode(codec))
                {
                    if (decoded == null) return false;
                    using (SKBitmap bmp = new SKBitmap(new SKImageInfo(decoded.Width, decoded.Height, SKColorType.Rgba8888, SKAlphaType.Unpremul)))
                    {
                        if (!decoded.CopyTo(bmp, SKColorType.Rgba8888)) return false;
                        w = bmp.Width;
                        h = bmp.Height;
                        byte[] top = bmp.Bytes;
                        rgba = new byte[w * h * 4];
                        int row = w * 4;
                        for (int y = 0; y < h; y++) Buffer.BlockCopy(top, (h - 1 - y) * bmp.RowBytes, rgba, y * row, row);
                    }
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return Encode(SKEncodedImageFormat.Png, 100);
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            return Encode(SKEncodedImageFormat.Jpeg, quality);
        }

        byte[] Encode(SKEncodedImageFormat format, int quality)
        {
            var info = new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Unpremul);
            using (SKBitmap bmp = new SKBitmap(info))
            {
                byte[] top = new byte[w * h * 4];
                int row = w * 4;
                for (int y = 0; y < h; y++) Buffer.BlockCopy(rgba, y * row, top, (h - 1 - y) * row, row);
                System.Runtime.InteropServices.Marshal.Copy(top, 0, bmp.GetPixels(), top.Length);
                using (SKData encoded = bmp.Encode(format, quality))
                {
                    return encoded.ToArray();
                }
            }
        }

        public Color GetPixel(int x, int y)
        {
            x = Math.Max(0, Math.Min(w - 1, x));
            y = Math.Max(0, Math.Min(h - 1, y));
            int i = (y * w + x) * 4;
            return new Color(rgba[i] / 255f, rgba[i + 1] / 255f, rgba[i + 2] / 255f, rgba[i + 3] / 255f);
        }

        public void SetPixel(int x, int y, Color c)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            int i = (y * w + x) * 4;
            rgba[i] = ToByte(c.r);
            rgba[i + 1] = ToByte(c.g);
            rgba[i + 2] = ToByte(c.b);
            rgba[i + 3] = ToByte(c.a);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length < w * h) throw new ArgumentException("Array size must be at least width*height");
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++) SetPixel(x, y, colors[y * w + x]);
            }
        }

        // Pixels are used as they are set; nothing is uploaded.
        public void Apply() { }

        static byte ToByte(float f)
        {
            return (byte)Math.Round(Math.Max(0f, Math.Min(1f, f)) * 255f);
        }
    }
}
