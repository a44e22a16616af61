// Stands in for NGUI's UITexture: a widget showing a whole texture (nothing is drawn).
using UnityEngine;

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			if (mTexture != value)
			{
				mTexture = value;
				MarkAsChanged();
			}
		}
	}

	// Simple and filled textures take the size of their texture.
	public override void MakePixelPerfect()
	{
		Texture tex = mTexture;
		Type t = type;
		if (tex != null && (t == Type.Simple || t == Type.Filled))
		{
			int w = tex.width;
			int h = tex.height;
			if ((w & 1) == 1) ++w;
			if ((h & 1) == 1) ++h;
			width = w;
			height = h;
		}
		base.MakePixelPerfect();
	}
}
