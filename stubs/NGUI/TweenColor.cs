// Stands in for NGUI's TweenColor: changes the colour of the object's widget from 'from' to 'to'.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	UIWidget widget
	{
		get
		{
			if (mWidget == null)
			{
				mWidget = GetComponent<UIWidget>();
				if (mWidget == null)
					mWidget = GetComponentInChildren<UIWidget>();
			}
			return mWidget;
		}
	}

	/// <summary>
	/// Only a UIWidget is tinted here; NGUI's TweenColor also drives sprite renderers, materials
	/// and lights.
	/// </summary>
	public Color value
	{
		get { return widget != null ? widget.color : Color.white; }
		set
		{
			if (widget != null)
				widget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
