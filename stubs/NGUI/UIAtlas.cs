// Stands in for NGUI's UIAtlas: a named list of sprite rectangles on one texture.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value ?? new List<UISpriteData>(); }
	}

	/// <summary>
	/// Only this list is searched; NGUI's UIAtlas first defers to its replacement atlas, if one is
	/// set.
	/// </summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		foreach (UISpriteData s in mSprites)
			if (s != null && s.name == name)
				return s;
		return null;
	}

	public List<string> GetListOfSprites()
	{
		List<string> list = new List<string>();
		foreach (UISpriteData s in mSprites)
			if (s != null && !string.IsNullOrEmpty(s.name))
				list.Add(s.name);
		return list;
	}
}
