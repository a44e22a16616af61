using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class FacebookMediator : CDaemon<FacebookMediator> 
{
	public enum LoginState
	{
		error,
		success,
		cancel
	}
	
	public delegate void SharePicCallBackDel(string errorMsg);
	public SharePicCallBackDel OnSharePicCallBack;
	public delegate void LoginCallBackDel(LoginState state, string msg);
	public LoginCallBackDel OnLoginCallBack;
	
	public delegate void LoadingFriendInfo();
	public LoadingFriendInfo OnLoadingFriendInfo;

	private string FBGraphPath = "https://graph.facebook.com/"; 
	private string HeadIconType = "/picture?type=normal";
	public Dictionary<string, FBFriendInfo> FBFriendInfoDic;

	/// <summary>
	/// Index into FriendFilterTypes; 0 adds no filter when an app request is built.
	/// </summary>
	private int FriendFilterSelection;
	/// <summary>
	/// Number of entries taken from FriendFilterGroupNames and FriendFilterGroupIDs when an app
	/// request is built; both lists need at least this many items.
	/// </summary>
	private int NumFriendFilterGroups;

	public class FBFriendInfo
	{
		public string ID = string.Empty;
		public string Name = string.Empty;
		public Texture2D HeadIcon;
		
		
	}

	public bool IsFBLogin
	{
		get{ return FB.IsLoggedIn;}
	}
	
	public string userID
	{
		get{ return FB.UserId;}
	}
	
	public Texture2D UserIcon;
	public string UserName;

	public delegate void GetUserInfoDel();
	public GetUserInfoDel OnGetUserInfo;

	/// <summary>
	/// If the SDK is already initialized the app is activated at once; otherwise activation runs in
	/// the Init completion callback.
	/// </summary>
	public void CallFBInit()
	{
		if (FB.IsInitialized)
			FB.ActivateApp();
		else
		{
			FB.Init((delegate() {FB.ActivateApp();}), null);
		}
			
		// Replaces the friend cache, so friends and avatars loaded before are dropped on every
		// call.
		FBFriendInfoDic = new Dictionary<string, FBFriendInfo>();
	}
	
	public void CallFBLogin(bool UseCheckBox = true)
	{

		
		// When not logged in and no Facebook ID is bound to the player, the player is asked to
		// confirm (or, without UseCheckBox, sent straight) to the login dialog.
		if (IsFBLogin == false)
		{

			if(Game.GameApp.Instance.SelfData.FBId == string.Empty || Game.GameApp.Instance.SelfData.FBId == string.Empty)
			{
				if (UseCheckBox)
				{
					UIMessageBox.Show(Main.Instance.topFrame.PagePanel, MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
					                  MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5069007)),
					                  MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),
					                  () => FB.Login("public_profile,email,user_friends,publish_actions", LoginCallback),
					                  MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5002114)),
					                  ()=> {});
				}
				else
				{
					FB.Login("public_profile,email,user_friends,publish_actions", LoginCallback);
				}
				// Returning here keeps the bound-ID branch below from issuing a second login.
				return;
			}
			
		}


		// When an ID is already bound, login starts without a prompt. When the SDK is already
		// logged in, the binding dialog is shown instead.
		if (Game.GameApp.Instance.SelfData.FBId != string.Empty && Game.GameApp.Instance.SelfData.FBId != string.Empty && !IsFBLogin)
		{
			FB.Login("public_profile,email,user_friends,publish_actions", LoginCallback);
		}
		else if (IsFBLogin)
		{	
			FBBindingCheckBox.Show();
		}
	}

	/// <summary>
	/// Checks are made in order: SDK error, cancelled login, no bound ID (binding dialog), matching
	/// ID (success), and otherwise a mismatched account. Only the first, second and fourth cases
	/// reach OnLoginCallBack. A mismatch shows a message box whose confirm button logs out.
	/// </summary>
	void LoginCallback (FBResult result) 
	{
		if (result.Error != null) 
		{
			if (OnLoginCallBack != null)
				OnLoginCallBack(LoginState.error, result.Error);
		} 
		else if (!FB.IsLoggedIn) 
		{
			if (OnLoginCallBack != null)
				OnLoginCallBack (LoginState.cancel, "Login cancelled by Player");
		} 
		else if (Game.GameApp.Instance.SelfData.FBId == string.Empty || Game.GameApp.Instance.SelfData.FBId == string.Empty)
		{
			FBBindingCheckBox.Show();
		}
		else if (Game.GameApp.Instance.SelfData.FBId == userID)
		{
			if (OnLoginCallBack != null)
				OnLoginCallBack (LoginState.success, "Success");
		}
		else
		{
			UIMessageBox.Show(Main.Instance.topFrame.PagePanel, MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5000031)),
			                  MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5069008)),
			                  MainUIGeneral.FormatString(CommonData.Instance.TranslatedString(5001259)),
			                  () => Logout());
		}
	}

	/// <summary>
	/// Listeners get the error text on failure and an empty string on success. A text, texture or
	/// empty response are all logged as success.
	/// </summary>
	private void SharePicCallBack(FBResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogError("Error Response:\n" + result.Error);
			if (OnSharePicCallBack != null)
				OnSharePicCallBack(result.Error);
			
		}
		else
		{
			if (!string.IsNullOrEmpty(result.Text))
			{
				Debug.Log("Success Response:\n" + result.Text);
				
			}
			else if (result.Texture != null)
			{
				Debug.Log("Success Response: texture\n");
			}
			else
			{
				Debug.Log("Empty Response\n");
			}

			if (OnSharePicCallBack != null)
				OnSharePicCallBack(string.Empty);
		}

	}

	public void Logout()
	{
		FB.Logout();
	}
	
	public void ReLogin(bool UseCheckBox)
	{
		FB.Logout();
		
		StartCoroutine(_ReLogin(UseCheckBox));
	}
	
	/// <summary>
	/// Polls once per frame until the SDK reports logged out, so the new login does not start while
	/// the old session still counts as active.
	/// </summary>
	IEnumerator _ReLogin(bool UseCheckBox)
	{
		while(IsFBLogin)
		{
			yield return null;
		}
		
		CallFBLogin(UseCheckBox);		
	}

	/// <summary>
	/// Encodes the texture as PNG and posts it to the user's photos as multipart form data. A
	/// message field is added only for a non-empty fbMessage.
	/// </summary>
	public void SharePic(Texture2D texture2D, string fbMessage = "") 
	{

		byte[] imgData = texture2D.EncodeToPNG();
		
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", imgData, "Screenshot.png");
		if (fbMessage != string.Empty)
		wwwForm.AddField("message", fbMessage);
		Debug.Log ("TakeScreenShot!!");
		
		FB.API("me/Photos", Facebook.HttpMethod.POST, SharePicCallBack, wwwForm);

	}

	public void GetFriendInfo()
	{
		FB.API("me/friends?id,name", Facebook.HttpMethod.GET, OnGetAppFriendInfo, (Dictionary<string, string>)null);
	}

	/// <summary>
	/// On error this returns without starting the avatar load, so OnLoadingFriendInfo is not
	/// raised. Entries from the response's data array are added by ID, and a duplicate ID keeps the
	/// first entry.
	/// </summary>
	void OnGetAppFriendInfo (FBResult result) 
	{
		if (result.Error != null)
		{
			Debug.Log("Problem with getting user data");
			return;
		}
		
		JSONObject jsonData = new JSONObject(result.Text);
		
		List<JSONObject> friendList = jsonData.GetField("data").list;
		for (int i=0; i<friendList.Count; i++)
		{
			FBFriendInfo info = new FBFriendInfo();
			info.ID = friendList[i].GetField("id").str;
			info.Name = UnicodeNameToString(friendList[i].GetField("name").str);
			
			if (!FBFriendInfoDic.ContainsKey(info.ID))
				FBFriendInfoDic.Add(info.ID, info);

		}

		StartCoroutine(startLoadFriendPic());
	}

	IEnumerator startLoadFriendPic()
	{
		// Copies the keys into a list because the loop yields between downloads, and the
		// dictionary could change while it waits.
		List<string> keys = new List<string>(FBFriendInfoDic.Keys);
		for (int i=0; i<keys.Count; i++)
		{		
			// Only friends without an avatar are downloaded, one at a time, so a repeated call
			// fetches just new entries.
			if (FBFriendInfoDic[keys[i]].HeadIcon == null)
			{
				WWW www = new WWW(FBGraphPath + FBFriendInfoDic[keys[i]].ID + HeadIconType);
				yield return www;
				FBFriendInfoDic[keys[i]].HeadIcon = www.texture;
			}
		}
		if (OnLoadingFriendInfo != null)
			OnLoadingFriendInfo();
	}
	
	
	string UnicodeNameToString(string unicode)
	{
		string[] unicodes = new string[]{ "\\u" };
		string[] orgname = unicode.Split(unicodes, System.StringSplitOptions.None);
		
		string fullname = string.Empty;
		for (int j = 0; j < orgname.Length; j++)
		{
			if (j > 0 && orgname[j].Length >= 4)
			{
				// 1. 轉雞制
				// 2. 對應ASCII
				// 3. 轉回字母
				fullname += ((char)System.Convert.ToInt32(orgname[j].Substring(0, 4),16)).ToString() + orgname[j].Substring(4);
			}
			else
			{
				fullname += orgname[j];
			}
		}
		return fullname;
	}

	public void GetUserInfo()
	{
		// Only UserIcon is checked: once it is loaded, later calls just notify listeners without
		// fetching the name again.
		if (UserIcon == null)
			StartCoroutine(startLoadUserInfo());
		else
		{
			if (OnGetUserInfo != null)
				OnGetUserInfo();
		}
	}
	
	IEnumerator startLoadUserInfo()
	{
		// The avatar is downloaded first, and only then is the name requested, so OnGetUserInfo
		// fires after both steps.
		WWW www = new WWW(FBGraphPath + FB.UserId + HeadIconType);
		yield return www;
		UserIcon = www.texture;
		
		FB.API("me/?name", Facebook.HttpMethod.GET, OnGetUserFBInfo, (Dictionary<string, string>)null);
	}
	
	/// <summary>
	/// A failed request leaves UserName as it was; listeners are told either way.
	/// </summary>
	void OnGetUserFBInfo (FBResult result) 
	{		
		if (result.Error == null)
		{
			JSONObject jsonData = new JSONObject(result.Text);
				
			UserName = UnicodeNameToString(jsonData.GetField("name").str);
		}
		
		if (OnGetUserInfo != null)
			OnGetUserInfo();
	}	

	public string FriendSelectorTitle = string.Empty;
	public string FriendSelectorMessage = "Derp";
	public List<string> GetInviteFriendID = new List<string>();
	
	public string FriendSelectorData = "{}";
	public string FriendSelectorExcludeIds = string.Empty;
	public string FriendSelectorMax = string.Empty;

	public delegate void FriendAppRequest(string errorMsg);
	public FriendAppRequest OnFriendAppRequest;
	
	private string[] FriendFilterTypes = new string[]
	{
		"None (default)",
		"app_users",
		"app_non_users"
	};
	
	private List<string> FriendFilterGroupNames = new List<string>();
	private List<string> FriendFilterGroupIDs = new List<string>();

	/// <summary>
	/// Builds a friend-selector app request from the public FriendSelector fields. An unparsable
	/// FriendSelectorMax is logged and leaves no recipient limit. FriendSelectorExcludeIds is split
	/// on commas. An empty filter list is sent as null.
	/// </summary>
	public void CallAppRequestAsFriendSelector ()
	{
		int? maxRecipients = null;
		if (FriendSelectorMax != string.Empty)
		{
			try
			{
				maxRecipients = int.Parse(FriendSelectorMax);
			}
			catch(System.Exception e)
			{
				Debug.LogError("Error Response:\n" + e.Message);
			}
		}
		
		string[] excludeIds = FriendSelectorExcludeIds == string.Empty ? null : FriendSelectorExcludeIds.Split(',');
		
		List<object> filters = new List<object>();
		if (this.FriendFilterSelection > 0)
		{
			filters.Add(this.FriendFilterTypes[this.FriendFilterSelection]);
		}
		if (NumFriendFilterGroups > 0)
		{
			for (int i = 0; i < NumFriendFilterGroups; i++)
			{
				filters.Add(new FBAppRequestsFilterGroup(this.FriendFilterGroupNames[i], this.FriendFilterGroupIDs[i].Split(',').ToList()));
			}
		}
		
		FB.AppRequest(
			this.FriendSelectorMessage,
			null,
			filters.Count > 0 ? filters : null,
			excludeIds,
			maxRecipients,
			this.FriendSelectorData,
			this.FriendSelectorTitle,
			this.OnCallAppRequestAsFriendSelector
			);
	}
	
	private void OnCallAppRequestAsFriendSelector (FBResult result)
	{
		// Cleared on every response, so after an error or cancel it holds no IDs.
		GetInviteFriendID = new List<string> ();
		
		Debug.Log ("Log: "+result.Text);
		
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogError("Error Response:\n" + result.Error);
			if (OnFriendAppRequest != null)
			{
				OnFriendAppRequest("error");
			}

		}
		else if (OnFriendAppRequest != null)
		{
			// The response is parsed only when a listener is set, so with no listener the invited
			// IDs are never collected.
			JSONObject obj = new JSONObject(result.Text);
			Debug.Log (result.Text);
			if (obj.HasField ("cancelled") && obj.GetField ("cancelled").b) {
				Debug.Log("Cancel");
				OnFriendAppRequest("cancelled");
				return;
			} else {

				// Each string in the response's "to" array is one invited friend's ID.
				for (int i = 0; i < obj.GetField ("to").list.Count; i++) {
					GetInviteFriendID.Add (obj.GetField ("to").list [i].str);
				}
				
				OnFriendAppRequest("success");
			}

		}
	

	}
}
