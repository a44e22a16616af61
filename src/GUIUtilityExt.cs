/*
 * Maps a GUI-space rect to screen space by converting its min and max corners with
 * GUIUtility.GUIToScreenPoint.
 */
using UnityEngine;

public class GUIUtilityExt
{
    public static Rect GUIToScreenRect(Rect guiRect)
    {
        return new Rect
        {
            min = GUIUtility.GUIToScreenPoint(guiRect.min),
            max = GUIUtility.GUIToScreenPoint(guiRect.max)
        };
    }
}
