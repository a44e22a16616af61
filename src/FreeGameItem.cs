/*
 * Ad entry whose button, once the shared click guard allows it, makes the owning
 * FreeGameAnnouncement record the click and open its store link. The image stays hidden until
 * SetUrl supplies a texture.
 */
using UnityEngine;

public class FreeGameItem : MonoBehaviour {

	public GameObject ActBtn;
	public UITexture FreeImg;
	public GameObject parent;
	public string picUrl = string.Empty;

	// Use this for initialization
	void Start () {
		SetupBtn(ActBtn, CommonData.Instance.TranslatedString(5001239)); //"前往"
		FreeImg.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void SetupBtn(GameObject button, string text)
	{
		MainUIGeneral.SetupBtn(button, new EventDelegate.Callback(this.OnBtnClick), text);
	}

	private void OnBtnClick()
	{
		GameObject src = UIButton.current.gameObject;
		OnBtnClicked(src);
	}

	private void OnBtnClicked(GameObject src)
	{
		if(!Game.GameApp.Instance.SelfData.IsClickBtn)
		{
			Game.GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			if (src == ActBtn){
				Debug.Log("ActBtn");
				if (parent != null){
					parent.GetComponent<FreeGameAnnouncement>().SetFreeGameRecord();
				}
			}
		}
	}

	/// <summary>
	/// Enables the image even when icon is null, which happens after a failed download.
	/// </summary>
	public void SetUrl(string url, Texture icon)
	{
		picUrl = url;
		FreeImg.mainTexture = icon;
		FreeImg.enabled = true;
	}

}
