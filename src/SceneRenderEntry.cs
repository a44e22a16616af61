/*
 * Parses one scene row into fog, ambient light and day or night settings, turning two hex color
 * cells into Color values.
 */
using System;
using GLib;
using UnityEngine;

public class SceneRenderEntry : GUtEntry
{
    public string _sSceneName;
    public int _iDayOrNight;

    public int _iFog;
    public Color _cFogColor;
    public int _iFogMode;
    public int _iCondition;
    public int _iLocation;
    public float _fFogDensity;
    public float _fFogStart;
    public float _fFogEnd;
    public Color _cAmbientLight;

    /// <summary>
    /// Columns follow the read order, not the field order: condition and location are the last two
    /// columns, after ambient light.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int iIndex = -1;
        _sSceneName = sRow[++iIndex];
        _iDayOrNight = _ToInt32(sRow, ++iIndex, 0);
        _iFog = _ToInt32(sRow, ++iIndex, 0);
        _cFogColor = ConverToColor(sRow[++iIndex]);
        _iFogMode = _ToInt32(sRow, ++iIndex, 2);
        _fFogDensity = _ToFloat(sRow, ++iIndex, 0.0f);
        _fFogStart = _ToFloat(sRow, ++iIndex, 0.0f);
        _fFogEnd = _ToFloat(sRow, ++iIndex, 0.0f);
        _cAmbientLight = ConverToColor(sRow[++iIndex]);
        _iCondition = _ToInt32(sRow, ++iIndex, 2);
        _iLocation = _ToInt32(sRow, ++iIndex, 2);
    }

    /// <summary>
    /// Reads the cell as hex RRGGBBAA, so FF800000 gives r 1, g 128/255, b 0 and a 0. UInt32.Parse
    /// throws on an empty or non-hex cell.
    /// </summary>
    private Color ConverToColor(string color)
    {
        UInt32 colorStr = UInt32.Parse(color, System.Globalization.NumberStyles.HexNumber);

        float r = (float)(colorStr >> 24) / 255;
        float g = (float)((colorStr & 0x00FF0000) >> 16) / 255;
        float b = (float)((colorStr & 0x0000FF00) >> 8) / 255;
        float a = (float)(colorStr & 0x000000FF) / 255;

        return new Color(r, g, b, a);
    }
}
