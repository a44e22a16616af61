// Stands in for NGUI's UISprite: a widget showing one named sprite of an atlas (nothing is drawn).
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas != value)
			{
				mAtlas = value;
				MarkAsChanged();
			}
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName != value)
			{
				mSpriteName = value;
				MarkAsChanged();
			}
		}
	}

	// The atlas entry of the current sprite name, or null.
	UISpriteData GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	// Simple and filled sprites take the size of their atlas entry.
	public override void MakePixelPerfect()
	{
		UISpriteData sp = GetAtlasSprite();
		Type t = type;
		if (sp != null && (t == Type.Simple || t == Type.Filled) && sp.width > 0 && sp.height > 0)
		{
			width = sp.width;
			height = sp.height;
		}
		base.MakePixelPerfect();
	}
}
