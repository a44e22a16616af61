/*
 * Shows a modal acknowledgement box with translated texts and calls its owner's callback once
 * dismissed. The OK button and Escape reach onClick, which runs click and swaps it for a no-op, so
 * repeat presses do nothing during the leave animation; leave plays the clip and schedules
 * _onClick, which hides the box, runs the callback and rearms click.
 */
using UnityEngine;

public partial class StoreGiftPageContentsDialogBox : MonoBehaviour
{
	#region ivar
	
	private GameObject contents;
	public AnimationClip[] contentsAni;
	
    [SerializeField]
    private WidgetsCollector widgets;
	
	private System.Action _clickCallback;
	
	#endregion

	#region callback

	/// <summary>
	/// Runs 0.25 seconds after the leave animation starts; restoring click lets the box work again
	/// when reshown.
	/// </summary>
	private void _onClick()
	{
		gameObject.SetActive(false);
		if (_clickCallback != null)
		{
			_clickCallback();
		}
		
		click = leave;
	}
	
	#endregion

	#region method
		
	System.Action click;
	
	private void onClick()
	{
		click();
		click = off;
	}
	
	private void off()
	{
		
	}
	
	private void leave()
	{
		PlayAnimation("leave", "_onClick");
	}

	private void Awake()
	{
		(widgets.collects[(int)WidgetList.dialogBoxTitle] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001252);
		(widgets.collects[(int)WidgetList.dialogBoxMessage] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001260);
		
		(widgets.collects[(int)WidgetList.dialogBoxButtonTitle] as GameObject).GetComponent<UILabel>().text = CommonData.Instance.TranslatedString(5001259);
		
		contents = widgets.collects[(int)WidgetList.Contents] as GameObject;
		GameObject goOK = widgets.collects[(int)WidgetList.btnOK] as GameObject;
		MainUIGeneral.AddUIButtonMessage(goOK, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddCourseButton(goOK, "StoreGiftPageContentsDialogBox", "ok");
		MainUIGeneral.AddUIButtonSoundPlayer(goOK, MainUIGeneral.SoundAgree);
		
		KeyBindButton keyBind = goOK.AddComponent<KeyBindButton>();  
        keyBind.Initialize(this.gameObject, KeyCode.Escape);
		
		gameObject.transform.localPosition = new Vector3(0, 0, -20);
		SetupAnimations();
		
		click = leave;
	}

	public void init(System.Action clickCallback)
	{
		_clickCallback = clickCallback;
	}
	
	#region Animation
	
	void SetupAnimations()
	{
		// Clips are added only when contents has no Animation component yet.
		if (contents.animation == null)
		{
			contents.AddComponent<Animation>();
			contents.animation.AddClip(contentsAni[0], "enter");
			contents.animation.AddClip(contentsAni[1], "leave");
		}
	}
	
	/// <summary>
	/// callback names a method of this component; Invoke calls it after a fixed 0.25 seconds rather
	/// than when the clip ends.
	/// </summary>
	public void PlayAnimation( string clipName, string callback)
	{
		contents.animation.Play(clipName);
		
		if ( null != callback)
		{
			Invoke(callback, 0.25f);
		}
	}
	
	#endregion
	
	#endregion

	#region mono

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	#endregion
}
