/*
 * Shows a list button's main text and, for activity type 7 and above, a subtitle whose alpha
 * pulses. The subtitle is built from the activity's percentage parameter. Setting Sprite swaps the
 * background to the item's texture name.
 */
using UnityEngine;

public class ListButtonProperty : MonoBehaviour
{
	[SerializeField]
	private UISprite backSprite;
	private CardSystemPage.ItemData itemData;
	public UILabel mainLabel;
	public UILabel subLabel;
	private string _mainStr = string.Empty;
	private string _subStr = string.Empty;
	private Game.Activity _activity;
	private int cardActivityStartIndex = 7;
	private int numIndex = 1;
	private float denominator = 100f;		//%
	private int[] activityStrID = new int[]{5000146, 5000147, 5000148, 5000149, 5000150};
	private int _index = -1;
	public string pushPage = string.Empty;

	public int Index
	{
		get{return _index;}
		set{_index = value;}
	}
	// Use this for initialization
	void Start ()
	{
		
	}

	public CardSystemPage.ItemData Sprite
	{
		set
		{
			itemData = value;
			backSprite.spriteName = itemData.textureName;
			backSprite.MakePixelPerfect();
		}
		get{return itemData;}
	}

	public void DisplayInfo(string mainStr, Game.Activity activity)
	{
		_mainStr = mainStr;
		mainLabel.text = _mainStr;
		_activity = activity;
		// A null activity or a type below 7 gives an empty subtitle and no tween.
		if(_activity == null || _activity.Info.m_Type < (Game.ActivityType)cardActivityStartIndex)
		{
			_subStr = string.Empty;
		}
		else
		{
			_subStr = GenerateActivityInfoStr(activity);
		}
		subLabel.text = _subStr;
		if(_subStr != string.Empty)
			AddSubLabelTween();
	}

	private string GenerateActivityInfoStr(Game.Activity activity)
	{
		// Types 7 to 11 map to activityStrID indices 0 to 4; e.g. type 9 with parameter[1] = 150
		// uses activityStrID[2] and formats 1.5.
		float percentageNum = activity.Info.m_Parameters[numIndex] / denominator;
		return string.Format(MainUIGeneral.FormatString(activityStrID[(int)activity.Info.m_Type - cardActivityStartIndex]), percentageNum);
	}

	private void AddSubLabelTween()
	{
		// Any existing TweenColor is removed so repeated calls don't stack tweens. The new one
		// ping-pongs between the label's colour and the same colour at zero alpha.
		TweenColor obj =subLabel.gameObject.GetComponent<TweenColor>();
		if(obj!=null)
		{
			Destroy(obj);
		}
		obj = subLabel.gameObject.AddComponent<TweenColor>();
		obj.style = UITweener.Style.PingPong;
		obj.method = UITweener.Method.EaseInOut;
		obj.from = subLabel.color;
		Color my = subLabel.color;
		my.a = 0f;
		obj.to = my;
		obj.ResetToBeginning();
		obj.Play(true);
	}
}
