// Stands in for the texture-resize asset's TextureResizePro: scales a Texture2D's pixels in place with SkiaSharp.
using SkiaSharp;
using UnityEngine;

namespace VacuumShaders.TextureExtensions
{
    public static class TextureResizePro
    {
        /// <summary>
        /// The mipmap argument is ignored here, unlike in the asset, where it decides whether
        /// mipmaps are built.
        /// </summary>
        public static void ResizePro(this Texture2D texture, int width, int height, bool mipmap)
        {
            if (width <= 0 || height <= 0 || (width == texture.width && height == texture.height))
                return;
            using (SKBitmap source = SKBitmap.Decode(texture.EncodeToPNG()))
            using (SKBitmap scaled = source.Resize(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul), new SKSamplingOptions(SKCubicResampler.Mitchell)))
            using (SKData png = scaled.Encode(SKEncodedImageFormat.Png, 100))
            {
                texture.LoadImage(png.ToArray());
            }
        }
    }
}
