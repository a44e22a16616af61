/*
 * Shows a confirm or cancel dialog about one contact. Show instantiates the panel prefab under a
 * parent and stores the two callbacks; assigning Info then places a friend item and the ID line.
 * Start looks up the button and title texts from labelsTextID, so callers can change them with
 * SetLabelTextID right after Show returns. Either button plays the "leave" clip and, 0.25 seconds
 * later, calls the matching callback and destroys the dialog.
 */
using System;
using System.Xml.Serialization;
using Game;
using UnityEngine;

public class FriendAddDialog : MonoBehaviour
{
	public enum LabelKind
	{
		OK = 0,
		Cancel = 1,
		Title = 2,
		Info = 3,
		Total = 4
	}

	public delegate void BtnClicked(FriendAddDialog src);

	public AnimationClip[] contentsAni;

	public GameObject content;

	public GameObject btnOK;

	public GameObject btnCancel;

	public UILabel btnOKLabel;

	public UILabel btnCancelLabel;

	public UILabel title;

	public UILabel ID;

	public UILabel label;

	public BtnClicked Ok;

	public BtnClicked Cancel;

	private ContactInfo info;

	private FriendSelectItem fsi;

	/// <summary>
	/// Text IDs indexed by LabelKind. Total equals the array length, so it is not a valid index.
	/// </summary>
	private int[] labelsTextID = new int[4] { 5000014, 5000023, 5000061, 5000926 };

	private Vector3 friendDataPosition = new Vector3(0f, 17f, 0f);

	public ContactInfo Info
	{
		get
		{
			return info;
		}
		set
		{
			info = value;
			// Each assignment adds a new FriendSelectPageItem child under content.
			fsi = NGUITools.AddChild(content, Resources.Load("UILocal/Prefabs/FriendSelectPageItem") as GameObject).GetComponent<FriendSelectItem>();
			fsi.transform.localPosition = friendDataPosition;
			fsi.type = FriendSelectPage.Type.FriendCheck;
			fsi.ContactInfo = info;
			ID.text = CommonData.Instance.TranslatedString(5000912) + info.ID;
		}
	}

	public static FriendAddDialog Show(GameObject parent, ContactInfo info, BtnClicked ok, BtnClicked cancel = null)
	{
		FriendAddDialog component = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FriendAddPanel") as GameObject).GetComponent<FriendAddDialog>();
		component.transform.localPosition = new Vector3(0f, -65f, -25f);
		component.Ok = ok;
		component.Cancel = cancel;
		// Info is set last, after the callbacks. Start has not run yet when Show returns.
		component.Info = info;
		return component;
	}

	public void SetLabelTextID(LabelKind kind, int id)
	{
		labelsTextID[(int)kind] = id;
	}

	public int GetLabelTextID(LabelKind kind)
	{
		return labelsTextID[(int)kind];
	}

	private void Start()
	{
		btnOKLabel.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.OK));
		btnCancelLabel.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.Cancel));
		title.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.Title));
		label.text = CommonData.Instance.TranslatedString(GetLabelTextID(LabelKind.Info));
		MainUIGeneral.AddUIButtonSoundPlayer(btnOK, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddCourseButton(btnOK, "friendadddialog", "ok");
		MainUIGeneral.AddUIButtonMessage(btnOK, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(btnCancel, MainUIGeneral.SoundCancel);
		MainUIGeneral.AddCourseButton(btnCancel, "friendadddialog", "cancel");
		MainUIGeneral.AddUIButtonMessage(btnCancel, base.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		KeyBindButton keyBindButton = btnCancel.AddComponent<KeyBindButton>();
		keyBindButton.Initialize(base.gameObject, KeyCode.Escape);
		SetupAnimations();
		PlayAnimation("enter", null);
	}

	private void SetupAnimations()
	{
		// Clips are added only when content has no Animation component yet. contentsAni must hold
		// the enter clip at index 0 and the leave clip at index 1.
		if (!(content.animation != null))
		{
			content.AddComponent<Animation>();
			content.animation.AddClip(contentsAni[0], "enter");
			content.animation.AddClip(contentsAni[1], "leave");
		}
	}

	private void PlayAnimation(string clipName, string callback)
	{
		content.animation.Play(clipName);
		if (callback != null)
		{
			// Callback is a method name run by Invoke after 0.25 seconds, so the leave clip plays
			// first. A null callback just plays the clip.
			Invoke(callback, 0.25f);
		}
	}

	private void OnBtnClicked(GameObject src)
	{
		// Any source other than btnOK takes the cancel path.
		if (src == btnOK)
		{
			PlayAnimation("leave", "LeaveOK");
		}
		else
		{
			PlayAnimation("leave", "LeaveCancel");
		}
	}

	private void LeaveOK()
	{
		// The callback runs before Destroy, so src is still usable inside it.
		if (Ok != null)
		{
			Ok(this);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void LeaveCancel()
	{
		if (Cancel != null)
		{
			Cancel(this);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnDestroy()
	{
		btnOK = null;
		btnCancel = null;
		btnOKLabel = null;
		btnCancelLabel = null;
		title = null;
		ID = null;
		label = null;
		labelsTextID = null;
		Ok = null;
		Cancel = null;
	}
}
