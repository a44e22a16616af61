/*
 * Builds a login popup from a prefab under a given parent. It shows a localized title and a named
 * image on the login button, shrinks that image to fit within 128 high and 300 wide, and wires the
 * button clicks. Show loads the popup and initializes it; either button then closes it with a
 * reversed tween.
 */
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;

public class LoginBox : MonoBehaviour {
	public UILabel Title;
	public UIButton CloseBtn;
	public UIButton LoginBtn;
	public UITexture LoginBtnTexture;
	public TweenScale ts;

	public static LoginBox Show(GameObject parent, string BtnTextureName, EventDelegate.Callback loginBtnCB) {
		LoginBox box = NGUITools.AddChild(parent,Resources.Load("UILocal/Prefabs/LoginBox") as GameObject).GetComponent<LoginBox>();
		box.Init(BtnTextureName, loginBtnCB);
		return box;
	}

	// Use this for initialization
	public void Init (string BtnTextureName, EventDelegate.Callback loginBtnCB) {
		Title.text = CommonData.Instance.TranslatedLocalString(318);
		this.LoginBtnTexture.mainTexture = Resources.Load("Texture/UI/" + BtnTextureName) as Texture2D;
		this.LoginBtnTexture.MakePixelPerfect ();
		// Both checks keep the aspect ratio; e.g. a 200x256 image becomes 100x128, and the width
		// check below is then skipped since 100 is not over 300.
		if (this.LoginBtnTexture.height > 128) {
			float ratio = 128 / (float)this.LoginBtnTexture.height;
			this.LoginBtnTexture.height = (int)(LoginBtnTexture.height * ratio);
			this.LoginBtnTexture.width = (int)(LoginBtnTexture.width * ratio);
		}
		if(this.LoginBtnTexture.width > 300) {
			float ratio = 300 / (float)this.LoginBtnTexture.width;
			this.LoginBtnTexture.height = (int)(LoginBtnTexture.height * ratio);
			this.LoginBtnTexture.width = (int)(LoginBtnTexture.width * ratio);
		}
		// The collider is resized to the scaled image so the clickable area matches what is drawn.
		this.LoginBtnTexture.gameObject.GetComponent<BoxCollider> ().size = new Vector3(LoginBtnTexture.width, LoginBtnTexture.height, 1.0f);
		EventDelegate.Add (CloseBtn.onClick, CloseMsgBox);
		EventDelegate.Add (LoginBtn.onClick, loginBtnCB);
		// This is added after the caller's callback, so the callback runs before the box starts
		// closing.
		EventDelegate.Add (LoginBtn.onClick, CloseMsgBox);
	}

	void CloseMsgBox() {
		// Set replaces any earlier finish handler, so the object is destroyed only once the
		// reverse tween ends.
		EventDelegate.Set (ts.onFinished, SelfDestory);
		ts.PlayReverse ();
	}

	void SelfDestory() {
		Destroy (this.gameObject);
	}
}
