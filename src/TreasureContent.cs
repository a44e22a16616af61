/*
 * Sets a translated title, and its back button shrinks the object to zero over 0.1 s before
 * destroying it 0.15 s later.
 */
using UnityEngine;

public class TreasureContent : MonoBehaviour 
{
	public GameObject BackBtn;
	public UILabel titleLabel;

	// Use this for initialization
	void Start () 
	{
		this.SetupBtn(BackBtn, "BackButton");
		this.titleLabel.text = CommonData.Instance.TranslatedString(506109);
	}

	void SetupBtn(GameObject button, string courseNumber)
	{
		UIButton uiButton = button.GetComponent<UIButton>();
		// Clearing first leaves OnBtnClick as the only click handler.
		uiButton.onClick.Clear();
		EventDelegate.Add(uiButton.onClick, OnBtnClick);

		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	void OnBtnClick()
	{
		TweenScale.Begin(gameObject ,0.1f ,Vector3.zero);
		// The 0.15 s delay lets the 0.1 s shrink finish before destruction.
		this.Invoke("DestoyObj" ,0.15f);
	}
	void DestoyObj()
	{
		Destroy(this.gameObject);
	}

	// Update is called once per frame
	void Update () 
	{
	
	}
}
