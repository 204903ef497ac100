using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Pixel helper behind the sketch canvas: paints dots, strokes and stickers into a Texture2D and
/// saves it as a PNG. Positions are canvas units from the bottom-left corner; scale is the canvas
/// units per texture pixel (1 draws one to one).
/// </summary>
public class TextureDrawingAux
{
    private Texture2D tex;
    private int scale;

    public TextureDrawingAux(int width, int height, int scale)
    {
        this.scale = Math.Max(1, scale);
        tex = new Texture2D(Math.Max(1, width / this.scale), Math.Max(1, height / this.scale), TextureFormat.RGBA32, false);
    }

    public int Width { get { return tex.width * scale; } }
    public int Height { get { return tex.height * scale; } }
    public Texture2D Texture { get { return tex; } }

    /// <summary>
    /// Drawing goes on in the given texture from now on, keeping its pixels.
    /// </summary>
    public Texture2D texture
    {
        get { return tex; }
        set { tex = value; }
    }

    public void Clear(Color color)
    {
        Color[] all = new Color[tex.width * tex.height];
        for (int i = 0; i < all.Length; i++)
        {
            all[i] = color;
        }
        tex.SetPixels(all);
        tex.Apply();
    }

    /// <summary>
    /// Lays the sticker over the canvas with its bottom-left corner at x,y, blended by the
    /// sticker's alpha; parts outside the canvas are dropped.
    /// </summary>
    public void DrawTexture(int x, int y, Texture2D sticker)
    {
        int ox = x / scale;
        int oy = y / scale;
        for (int sy = 0; sy < sticker.height; sy++)
        {
            int ty = oy + sy;
            if (ty < 0 || ty >= tex.height)
            {
                continue;
            }
            for (int sx = 0; sx < sticker.width; sx++)
            {
                int tx = ox + sx;
                if (tx < 0 || tx >= tex.width)
                {
                    continue;
                }
                Color s = sticker.GetPixel(sx, sy);
                if (s.a <= 0f)
                {
                    continue;
                }
                Color d = tex.GetPixel(tx, ty);
                float a = s.a + d.a * (1f - s.a);
                tex.SetPixel(tx, ty, new Color(
                    (s.r * s.a + d.r * d.a * (1f - s.a)) / a,
                    (s.g * s.a + d.g * d.a * (1f - s.a)) / a,
                    (s.b * s.a + d.b * d.a * (1f - s.a)) / a,
                    a));
            }
        }
        tex.Apply();
    }

    /// <summary>
    /// A stroke size wide from one point to the other, round at both ends.
    /// </summary>
    public void DrawPencil(Vector2 from, Vector2 to, int size, Color color, bool erase)
    {
        float x0 = from.x / scale, y0 = from.y / scale;
        float x1 = to.x / scale, y1 = to.y / scale;
        float r = Radius(size);
        float dx = x1 - x0, dy = y1 - y0;
        float len2 = dx * dx + dy * dy;
        Color c = Paint(color, erase);

        int minx = Math.Max(0, (int)Math.Floor(Math.Min(x0, x1) - r));
        int maxx = Math.Min(tex.width - 1, (int)Math.Ceiling(Math.Max(x0, x1) + r));
        int miny = Math.Max(0, (int)Math.Floor(Math.Min(y0, y1) - r));
        int maxy = Math.Min(tex.height - 1, (int)Math.Ceiling(Math.Max(y0, y1) + r));
        for (int py = miny; py <= maxy; py++)
        {
            for (int px = minx; px <= maxx; px++)
            {
                // Distance from the pixel to the nearest point of the segment.
                float t = 0f;
                if (len2 > 0f)
                {
                    t = Math.Max(0f, Math.Min(1f, ((px - x0) * dx + (py - y0) * dy) / len2));
                }
                float ex = px - (x0 + t * dx);
                float ey = py - (y0 + t * dy);
                if (ex * ex + ey * ey <= r * r)
                {
                    tex.SetPixel(px, py, c);
                }
            }
        }
        tex.Apply();
    }

    public void DrawCircleFill(int x, int y, int size, Color color, bool erase)
    {
        DrawPencil(new Vector2(x, y), new Vector2(x, y), size, color, erase);
    }

    public void SaveToFile(string name)
    {
        Directory.CreateDirectory(rr_manager.instance._userPath);
        File.WriteAllBytes(Path.Combine(rr_manager.instance._userPath, name), tex.EncodeToPNG());
    }

    // size is the stroke width in canvas units; a dot is never smaller than one pixel.
    private float Radius(int size)
    {
        return Math.Max(0.5f, size / 2f / scale);
    }

    // The eraser leaves the pixels transparent so the photo shows through the saved sketch.
    private Color Paint(Color color, bool erase)
    {
        if (erase)
        {
            return new Color(color.r, color.g, color.b, 0f);
        }
        return color;
    }
}
