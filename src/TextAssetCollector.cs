using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds text assets packed together in one bundle object (tables loaded in one go).
/// </summary>
public class TextAssetCollector : MonoBehaviour
{
    public List<TextAsset> textCollects = new List<TextAsset>();
}
