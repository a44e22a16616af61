/*
 * Downloads the image at url with WWW, shows it on the attached UITexture at pixel-perfect size,
 * and destroys the texture on OnDestroy.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UITexture))]
public class VipDownLoadTexture : MonoBehaviour
{
	public string url = "http://cdn.example/pic/920x355.png";
	
	Texture2D mTex;
	bool mStarted;
	
	
	void Awake () { 
		// Unity also calls Start itself, so mStarted makes the download run only once.
		StartCoroutine(Start());
	}
	
	IEnumerator Start ()
	{
		if (mStarted) yield break;
		mStarted = true;
		WWW www = new WWW(url);
		yield return www;
		mTex = www.texture;
		
		if (mTex != null)
		{
			UITexture ut = GetComponent<UITexture>();
			ut.mainTexture = mTex;
			ut.MakePixelPerfect();
		}
		www.Dispose();
	}
	
	void OnDestroy ()
	{
		if (mTex != null)
			Destroy( mTex );
	}
}
