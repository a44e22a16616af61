/*
 * Root UI object. On Start it publishes itself as the static instance, creates the UIPageManager
 * on rootPanel and routes the game's connection dialogs to its own loading box and error dialog.
 * OnDestroy removes the routing and destroys the box.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMain : MonoBehaviour {
	public UIPanel rootPanel;
	private UIPageManager upm = null;
	public UIPageManager PageManager { get { return this.upm; } }
	
	// UIMain instance
	private static UIMain instance;
	public static UIMain Instance{	get{ return UIMain.instance; }}	

	#region 連線錯誤
	private List<string> loadingBoxCallers;
	private UILoadingBox uiLoadingBox = null;
	#endregion
	
	
	
	// Use this for initialization
	void Start () {
		// setup instance
		instance = this;

		// setup UI
		GameObject ui_pager = new GameObject("UIPageManager");
		upm = ui_pager.AddComponent<UIPageManager>();
		upm.Initialize(null, rootPanel);

		// 將DaemonConnector的打洞等資訊顯示交給MainUI處理
		if (Game.GameApp.Instance.MsgHandler != null)
		{
			Game.GameApp.Instance.MsgHandler.ShowConnectingDialog = ShowUILoadingBox;
			Game.GameApp.Instance.MsgHandler.HideConnectingDialog = RemoveUILoadingBox;
			Game.GameApp.Instance.MsgHandler.ShowErrorDialog =  ShowNetworkErrorDialog;
		}
	}
	
	// Release when being destroy
	void OnDestroy() {
		
		if (Game.GameApp.Instance.MsgHandler != null)
		{
			Game.GameApp.Instance.MsgHandler.ShowConnectingDialog = null;
			Game.GameApp.Instance.MsgHandler.HideConnectingDialog = null;
			Game.GameApp.Instance.MsgHandler.ShowErrorDialog = null;
		}
		
		#region 網路不穩訊息顯示
		if(this.loadingBoxCallers != null)
		{
			this.loadingBoxCallers.Clear();
			this.loadingBoxCallers = null;
		}
		if(this.uiLoadingBox != null)
		{
			GameObject.Destroy(this.uiLoadingBox.gameObject);
			this.uiLoadingBox = null;
		}
		#endregion
		
		
		//清除所有奇怪的怪東西
		MRelease.ClearAllObjectPoint(this);
	}
	
	
	#region 網路不穩訊息顯示
	/// <summary>
	/// The box is reference-counted by caller name. Every call adds an entry, duplicates included,
	/// and a box is created only when none exists.
	/// </summary>
	public void ShowUILoadingBox(string scriptCalled)
	{	
		if(this.loadingBoxCallers == null)
		{
			this.loadingBoxCallers = new List<string>();
		}
		
		if(this.uiLoadingBox == null)
		{
			this.uiLoadingBox = UILoadingBox.Show(
				this.rootPanel.gameObject,
				new Vector3(0.0f, 0.0f, -500.0f),
				0.5f);
		}
		this.loadingBoxCallers.Add(scriptCalled);
	}
	
	/// <summary>
	/// Removes the UI loading box.
	/// </summary>
	/// <param name='scriptCalled'>
	/// 呼叫的Script名稱
	/// </param>
	public void RemoveUILoadingBox(string scriptCalled)
	{
		// Removes one matching entry, and the box is asked to leave only when no entries remain.
		// After Show(A), Show(A), Show(B), a Remove(A) leaves A and B, so the box stays up.
		if(this.loadingBoxCallers != null)
		{
			this.loadingBoxCallers.Remove(scriptCalled);
			
			if(this.loadingBoxCallers.Count == 0 && this.uiLoadingBox != null)
			{
				this.uiLoadingBox.LeaveFunction(null);
			}
		}
	}
	
	/// <summary>
	/// Marks a battle network error as showing, places the dialog at z −500 on rootPanel and clears
	/// the flag one second later through ReSetStatus.
	/// </summary>
	public UIMessageBox ShowNetworkErrorDialog(UIMessageBoxInfo info, params System.Action[] callbacks)
	{
		Game.GameApp.Instance.SelfData.ShowBattleNetworkError = true;
		UIMessageBox item = UIMessageBox.Show(info, this.rootPanel, callbacks);
		item.transform.localPosition = new Vector3(0.0f, 0.0f, -500.0f);
		StartCoroutine(ReSetStatus(1));
		
		return item;
	}
	
	IEnumerator ReSetStatus(float wt)
	{
		yield return new WaitForSeconds(wt);
		Game.GameApp.Instance.SelfData.ShowBattleNetworkError = false;
	}
	
	#endregion
}
