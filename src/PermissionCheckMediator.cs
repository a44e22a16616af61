/*
 * Initialize creates the Java permission plugin, registers returnCode on this GameObject's name
 * and points the internal check and request handlers at checkresult and getpermissionreturn.
 * Plugin replies arrive as "code|data": code 1 feeds checkresult and code 2 feeds
 * getpermissionreturn. checknum, requestnum, needrequest and checkonly carry progress between
 * these asynchronous replies, so one permissioncheck run must finish before the next starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Walks permissionlist in two passes: it checks every entry through the plugin, then requests
/// entries one at a time in list order, each once, and calls callback after the last request.
/// </summary>
public class PermissionCheckMediator : CDaemon<PermissionCheckMediator> {
	private int checknum = 0;
	private int requestnum = 0;
	private bool needrequest = false;
	private bool checkonly = false;
	/// <summary>
	/// Both passes index this list by counter, so its order sets the request order.
	/// </summary>
	List<string> permissionlist = new List<string>(){ "android.permission.WRITE_EXTERNAL_STORAGE"
		,"android.permission.GET_ACCOUNTS"};

	AndroidJavaObject m_Plugin;
	private bool _debug = true;
	public void Log(string _Log)
	{
		if(_debug)
		{
			Debug.Log(_Log);
		}
	}
	public void Initialize()
	{
		string m_obj = "com.QualeZa.ExtendUtils.PermissionCheck";
		string m_name = this.gameObject.name;
		if(m_Plugin == null)
		{
			try
			{
				m_Plugin = new AndroidJavaObject (m_obj);
				if(m_Plugin != null)
				{
					Debug.Log("=> Initialize Success");
					m_Plugin.Call("SetRequestCallBack", new object[]{m_name, "returnCode"});
				}else
				{
					Debug.Log("=> Fail to Initialize");
				}
			}
			catch(Exception exception) {
				Debug.Log(exception.ToString());
			}
		}
		_Checkcallback = checkresult;
		_Requestcallback = getpermissionreturn;
	}
	/// <summary>
	/// For "1|false", idxstr is "1" and data is "false", so checkresult(false) runs. Code 1 accepts
	/// only exact lowercase "true" or "false". Code 2 goes through Convert.ToBoolean, which throws
	/// on text that is not a boolean.
	/// </summary>
	public void returnCode(string msg){
		int idx = msg.IndexOf ("|");
		if (idx == -1) {
			Log("Parse Error => "+ msg);
			return;
		}
		string idxstr = msg.Substring (0, idx);
		string data = msg.Substring (idx + 1);
		if (idxstr == "0") {
			Log ("SDK Set CallBack Success");
		}
		if (idxstr == "1") {
			if (data == "true") {
				if (_Checkcallback != null) {
					_Checkcallback (true);
				}
			} else if (data == "false") {
				if (_Checkcallback != null) {
					_Checkcallback (false);
				}
			}
		}
		if (idxstr == "2") {
			bool isok = Convert.ToBoolean (data);
			if (isok) {
				if (_Requestcallback != null) {
					_Requestcallback (true);
				}
			} else {
				if (_Requestcallback != null) {
					_Requestcallback (false);
				}
			}
		}
	}
	public void CallPermission(string permission)
	{
		m_Plugin.Call ("OnCall", new object[]{permission});
	}
	public void CheckPermission(string permission)
	{
		m_Plugin.Call("OnCheck", new object[]{permission});
	}
	/// <summary>
	/// Resets the counters and sends one check per entry; results come back one at a time through
	/// returnCode. With an empty list and no callback set, nothing is sent and nothing is called.
	/// </summary>
	public void permissioncheck(bool onlycheck = false)
	{
		if (permissionlist.Count == 0 && callback != null) {
			callback ();
			return;
		}
		checkonly = onlycheck;
		checknum = 0;
		needrequest = false;
		foreach (string s in permissionlist) {
			PermissionCheckMediator.Instance.CheckPermission (s);
		}
	}
	System.Action<bool> _Checkcallback;
	public System.Action<bool> Checkcallback;
	/// <summary>
	/// Take two entries where the first is refused: after the last result needrequest is true, so
	/// requests restart at index 0 and cover every entry, granted ones included. With onlycheck
	/// set, Checkcallback instead receives needrequest, which is true on that branch.
	/// </summary>
	public void checkresult(bool _bool){
		if (!_bool) {
			needrequest = true;
		}
		checknum++;
		if (checknum >= permissionlist.Count) {
			if (needrequest) {
				if (checkonly == false) {
					requestnum = 0;
					getpermission ();
				} else {
					if (Checkcallback != null) {
						Checkcallback (needrequest);
					}
				}
			} else {
				if (callback != null) {
					callback ();
				}
			}
		}
	}
	public System.Action callback;
	System.Action<bool> _Requestcallback;
	public void getpermission()
	{
		PermissionCheckMediator.Instance.CallPermission (permissionlist [requestnum]);
	}
	public void getpermissionreturn(bool _bool)
	{
		// Each permission is asked once: a refused one is not asked again, and requestnum
		// advances on a grant or a refusal, so callback runs after the last request.
		requestnum++;
		if (requestnum < permissionlist.Count) {
			getpermission ();
			return;
		}
		if (requestnum >= permissionlist.Count) {
			if (callback != null) {
				callback ();
			}
		}
	}
}
