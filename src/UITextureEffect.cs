using UnityEngine;

/// <summary>
/// Makes new textures from icons: cut to a circle, or turned grey. The source is left as it is;
/// a null source gives null.
/// </summary>
public static class UITextureEffect
{
    /// <summary>
    /// A copy whose pixels outside the largest centred circle are clear.
    /// </summary>
    public static Texture2D GenerateCircleTexture(Texture2D source)
    {
        if (source == null)
        {
            return null;
        }
        int width = source.width;
        int height = source.height;
        Color[] pixels = source.GetPixels();
        float cx = (width - 1) * 0.5f;
        float cy = (height - 1) * 0.5f;
        float radius = Mathf.Min(width, height) * 0.5f;
        for (int y = 0; y < height; ++y)
        {
            for (int x = 0; x < width; ++x)
            {
                float dx = x - cx;
                float dy = y - cy;
                if (dx * dx + dy * dy > radius * radius)
                {
                    pixels[y * width + x] = new Color(0f, 0f, 0f, 0f);
                }
            }
        }
        Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, false);
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }

    /// <summary>
    /// A copy in grey (luminance 0.299 R + 0.587 G + 0.114 B), keeping the alpha.
    /// </summary>
    public static Texture2D GenerateGrayTexture(Texture2D source)
    {
        if (source == null)
        {
            return null;
        }
        Color[] pixels = source.GetPixels();
        for (int i = 0; i < pixels.Length; ++i)
        {
            Color c = pixels[i];
            float gray = c.r * 0.299f + c.g * 0.587f + c.b * 0.114f;
            pixels[i] = new Color(gray, gray, gray, c.a);
        }
        Texture2D result = new Texture2D(source.width, source.height, TextureFormat.ARGB32, false);
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }
}
