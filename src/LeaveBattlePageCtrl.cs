/*
 * Shows a random illustration while leaving a battle, then hands control back through a callback.
 * init stores the callback, finds the child widgets, queues the texture with the main controller's
 * asset model and moves this object under the UI camera; onLoadComplete fits and fades in the
 * texture, shows the loading indicator and starts a three-second timer, after which the leave
 * coroutine invokes the callback. A texture that loads as null invokes it at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LeaveBattlePageCtrl : MonoBehaviour 
{
	/// <summary>
	/// Seconds the illustration stays up after it loads.
	/// </summary>
	const float time = 3f;
	private UITexture content;
	private UITexture background;
	private GameObject loading_local;
	private string path;

	private ABAssetModel assetModel;
	private Action _QuitFightingFinish;
	private GameTimer timer;

	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	private IEnumerator leave()
	{
		// Polls once per frame until the timer set in timeStart elapses.
		while(!timer.Elapsed)
		{
			yield return null;
		}
		_QuitFightingFinish.Invoke();
	}

	private void timeStart()
	{
		loading_local.SetActive(true);
		timer = new GameTimer(time);
		StartCoroutine(leave());
	}

	private void onLoadComplete(int index)
	{
		Texture tex = assetModel.GetAsset(path) as Texture;
		if(tex) {
			float tex_width = tex.width;
			float tex_height = tex.height;
			float screen_width = UIAutoResize.ScreenScale.x;
			float screen_height = UIAutoResize.ScreenScale.y;
			// Fits the texture inside the screen while keeping its aspect: 2048x1024 on 1280x720
			// is wider, so it becomes 1280x640; 1024x1024 is narrower, so it becomes 720x720.
			float tex_aspect = tex_width / tex_height;
			float screen_aspect = screen_width / screen_height;
			Vector3 scale = new Vector3(screen_width, screen_height, 1f);
			if(tex_aspect > screen_aspect) {
				scale.y = screen_width / tex_width * tex_height;
			} else {
				scale.x = screen_height / tex_height * tex_width;
			}
			content.transform.localScale = scale;
			content.mainTexture = tex;
			content.enabled = true;
			// Fades the texture from 0.3 to full alpha over half a second.
			TweenAlpha tweenview = TweenAlpha.Begin(content.gameObject, 0.5f, 1f);
			tweenview.from = 0.3f;
			timeStart();
		}
		else {
			_QuitFightingFinish.Invoke();
		}
	}

	/// <summary>
	/// A load error only logs; the callback is not invoked from here.
	/// </summary>
	private void onLoadError(int index, string error)
	{
		Debug.LogWarning(path + " is not exist.", null);
	}

	/// <summary>
	/// Must run before the asset finishes loading, since it sets the callback, path and widgets
	/// that onLoadComplete uses.
	/// </summary>
	public void init(Action QuitFightingFinish)
	{
		_QuitFightingFinish = QuitFightingFinish;

		Transform center = transform.FindChild("Center");
		content = center.FindChild("Content").GetComponent<UITexture>();
		background = center.FindChild("Background").GetComponent<UITexture>();
		background.gameObject.AddComponent<BoxCollider>();
		background.enabled = true;


        loading_local = transform.FindChild("BottomRight").FindChild("loading_local").gameObject;
		string root = "Texture/Illustration/";
		path = root + CommonData.Instance.GetRandomLeaveBattleTex();
		List<string> list = new List<string>();
		list.Add(path);
		ABAssetModel.Listener AssetListener = new ABAssetModel.Listener();
		AssetListener.onLoadComplete = onLoadComplete;
		AssetListener.onLoadError = onLoadError;
		assetModel = GameObject.FindGameObjectWithTag("main_control").GetComponent<TELRIRELMainController>().AssetModelObj;
		assetModel.InceptTask(list, AssetListener, false);

		// Local position and scale are saved and restored so that reparenting under the UI camera
		// keeps this page's layout values.
		Vector3 pos = transform.localPosition;
		Vector3 scale = transform.localScale;
		transform.parent = GameObject.FindGameObjectWithTag("UICamera").transform;
		transform.localPosition = pos;
		transform.localScale = scale;
	}

}
