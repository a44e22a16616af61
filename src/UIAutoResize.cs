using UnityEngine;

/// <summary>
/// Screen-to-UI scale values, read from the scene's UIRoot (its activeHeight UI units fill the
/// screen height). The layouts are made for a 1280 x 720 (16:9) screen.
/// </summary>
public static class UIAutoResize
{
    private const float DesignWidth = 1280f;
    private const float DesignHeight = 720f;

    /// <summary>
    /// UI units per screen pixel.
    /// </summary>
    public static float UIScale
    {
        get
        {
            UIRoot root = Object.FindObjectOfType(typeof(UIRoot)) as UIRoot;
            float activeHeight = root != null ? root.activeHeight : DesignHeight;
            return activeHeight / Mathf.Max(1, Screen.height);
        }
    }

    /// <summary>
    /// Pixel sizes turned into UI units; the same factor as UIScale.
    /// </summary>
    public static float OffsetScale
    {
        get { return UIScale; }
    }

    /// <summary>
    /// The screen size in UI units.
    /// </summary>
    public static Vector2 ScreenScale
    {
        get
        {
            float scale = UIScale;
            return new Vector2(Screen.width * scale, Screen.height * scale);
        }
    }

    /// <summary>
    /// The screen centre in UI units, from the bottom-left corner.
    /// </summary>
    public static Vector3 ScreenCenter
    {
        get
        {
            Vector2 size = ScreenScale;
            return new Vector3(size.x * 0.5f, size.y * 0.5f, 0f);
        }
    }

    /// <summary>
    /// The HUD shrinks on screens narrower than 16:9 so that it still fits across; it keeps 1 on
    /// wider screens.
    /// </summary>
    public static float hudScale
    {
        get
        {
            float aspect = (float)Screen.width / Mathf.Max(1, Screen.height);
            return Mathf.Min(1f, aspect / (DesignWidth / DesignHeight));
        }
    }
}
