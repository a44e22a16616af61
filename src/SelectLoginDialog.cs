/*
 * Modal dialog offering two login choices, the fb button and the guest button, each tied to its
 * own callback. Show instantiates the prefab at the parent's origin and stores the texts and
 * callbacks before Start runs. Start resolves the texts, wires both buttons to OnBtnClicked and
 * plays the "enter" clip. A click plays "leave", and only then is the chosen callback run and the
 * dialog destroyed.
 */
using System;
using UnityEngine;

public class SelectLoginDialog : MonoBehaviour
{
	public delegate void BtnClicked();

	[SerializeField]
	private AnimationClip[] contentsAni;

	[SerializeField]
	private GameObject content;

	[SerializeField]
	private GameObject btnFB;

	[SerializeField]
	private GameObject btnGuest;

	[SerializeField]
	private UILabel fbLabel;

	[SerializeField]
	private UILabel guestLabel;

	[SerializeField]
	private UILabel titleLabel;

	public SelectLoginDialog.BtnClicked Canceled;

	private SelectLoginDialog.BtnClicked fbClicked;

	private SelectLoginDialog.BtnClicked guestClicked;

	private object fbText;

	private object guestText;

	private object titleText;

	public static SelectLoginDialog Show(GameObject parent, object titleText, object fbText, SelectLoginDialog.BtnClicked fbCallback, object guestText, SelectLoginDialog.BtnClicked guestCallback)
	{
		SelectLoginDialog component = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/SelectLoginPanel") as GameObject).GetComponent<SelectLoginDialog>();
		component.transform.localPosition = Vector3.zero;
		component.titleText = titleText;
		component.fbText = fbText;
		component.fbClicked = fbCallback;
		component.guestText = guestText;
		component.guestClicked = guestCallback;
		return component;
	}

	private void Start()
	{
		// A text argument that is a string is shown as it is. Anything else is unboxed as int and
		// looked up through TranslatedString, so null or any other type throws here.
		this.titleLabel.text = ((this.titleText is string) ? ((string)this.titleText) : CommonData.Instance.TranslatedString((int)this.titleText));
		this.fbLabel.text = ((this.fbText is string) ? ((string)this.fbText) : CommonData.Instance.TranslatedString((int)this.fbText));
		this.guestLabel.text = ((this.guestText is string) ? ((string)this.guestText) : CommonData.Instance.TranslatedString((int)this.guestText));
		MainUIGeneral.AddUIButtonMessage(this.btnFB, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(this.btnFB, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddUIButtonMessage(this.btnGuest, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(this.btnGuest, MainUIGeneral.SoundAgree);
		base.gameObject.AddComponent<KeyBindEmpty>();
		this.SetupAnimations();
		this.PlayAnimation("enter", null);
	}

	private void SetupAnimations()
	{
		// Animations are added only once and only with at least two clips: index 0 becomes "enter"
		// and index 1 becomes "leave".
		if (this.content != null && this.content.animation == null && this.contentsAni != null && this.contentsAni.Length > 1)
		{
			this.content.AddComponent<Animation>();
			this.content.animation.AddClip(this.contentsAni[0], "enter");
			this.content.animation.AddClip(this.contentsAni[1], "leave");
		}
	}

	private void PlayAnimation(string clipName, Action callback)
	{
		if (this.content != null && this.content.animation != null)
		{
			// With no Animation on content, the callback runs at once, so the dialog still closes
			// without clips.
			if (callback != null)
			{
				base.StartCoroutine(this.content.animation.PlayWithOptions(clipName, callback));
			}
			else
			{
				this.content.animation.Play(clipName);
			}
		}
		else if (callback != null)
		{
			callback();
		}
	}

	private void OnBtnClicked(GameObject src)
	{
		if (src == this.btnFB)
		{
			this.PlayAnimation("leave", new Action(this.LeaveFB));
		}
		else if (src == this.btnGuest)
		{
			this.PlayAnimation("leave", new Action(this.LeaveGuest));
		}
		else
		{
			// A source other than the two buttons closes the dialog without calling any callback.
			this.PlayAnimation("leave", new Action(this.Leave));
		}
	}

	private void LeaveFB()
	{
		if (this.fbClicked != null)
		{
			// The callback runs before Destroy, and Destroy takes effect at the end of the frame,
			// so the callback can still use the dialog.
			this.fbClicked();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void LeaveGuest()
	{
		if (this.guestClicked != null)
		{
			this.guestClicked();
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void Leave()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Clicking the dialog's own object closes it at once, with no leave animation and no callback.
	/// </summary>
	private void OnClick()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnDestory()
	{
		this.contentsAni = null;
		this.content = null;
		this.btnFB = null;
		this.btnGuest = null;
		this.fbLabel = null;
		this.guestLabel = null;
		this.titleLabel = null;
	}
}
