/*
 * Handles push registration. A console command can change the sender id or the server hosts, or
 * start registration. When a registration id arrives, it is posted to the registration server
 * together with app and device details. Upload runs as a coroutine that polls the request every
 * two seconds and logs success or the error. BuildQueryString is a separate helper that turns a
 * dictionary into a URL query string.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class RemoteNotification : CDaemon<RemoteNotification>
{
	private string APPLICATION_SENDER_ID = "YOUR_GCM_SENDER_ID";
	private const string SERVER_NOTIFICATION_REGISTRATION_CLASS_NAME = "com.QualeZa.UnityPlugin.ServerPushNotification.ISGCMRegistration";
    private static string gcmServer = "http://backend-game.example/android/register.php";
    private static string gcmTestServer = "http://192.168.200.55/android/register.php";
	/// <summary>
	/// Starts as the production host; the test command switches it between the two static hosts.
	/// </summary>
	private string NOTI_SERVER_HOST = gcmServer;
	private string m_appid = "kf";
	private string m_Regid = string.Empty;
	private string apns_server_host = "push-game.example";

	public string ApplicationSenderID{
		get{ return APPLICATION_SENDER_ID; }
		set{ APPLICATION_SENDER_ID = value; }
	}

    public string NotiServerHost
    {
        get { return gcmServer; }
        set{ gcmServer = value; }
    }

	private void Awake()
	{
		// Returns true only for the push command. For "?" it prints its help line and returns
		// false, and any other command also returns false.
		CommandLine.commandHandler += (cmd) =>
		{
			if (cmd[0] == "?")
			{
				CommandLine.Help("push", "Tools for remote notifications.");
			}
			else
			{
				if (cmd[0].ToLower() == "push")
				{
					string usage = "Usage: push {reg | sender [senderId] | host [URL]}";
					if (cmd.Length >= 2)
					{
						if (cmd[1].ToLower() == "reg")
						{
							this.Register();
						}
						else if (cmd[1].ToLower() == "sender")
						{
							// On iPhone the sender id is only reported as unsupported. Elsewhere,
							// a third argument sets it, and the current value is logged.
							if (Application.platform == RuntimePlatform.IPhonePlayer)
							{
								Debug.Log(string.Format("Sender Id only for Android(GCM)"));
							}
							else if (cmd.Length > 2)
							{
								Debug.Log(string.Format("senderId = \"{0}\"", APPLICATION_SENDER_ID = cmd[2]));
							}
							else
							{
								Debug.Log(string.Format("senderId = \"{0}\"", APPLICATION_SENDER_ID));
							}
						}
						else if (cmd[1].ToLower() == "host")
						{
							// With an argument, sets the iPhone host on iPhone and the push host
							// on other platforms. Without one, prints whichever host applies to
							// this platform.
							if (cmd.Length > 2 && Application.platform == RuntimePlatform.IPhonePlayer)
							{
								Debug.Log(string.Format("host = \"{0}\"", apns_server_host = cmd[2]));
							}
							else if (cmd.Length > 2)
							{
								Debug.Log(string.Format("host = \"{0}\"", NOTI_SERVER_HOST = cmd[2]));
							}
                            else
                            {
                                Debug.Log(string.Format("host = \"{0}\"", Application.platform == RuntimePlatform.IPhonePlayer ? apns_server_host : NOTI_SERVER_HOST));
                            }
                        }
                        else if (cmd[1].ToLower() == "test" && Application.platform != RuntimePlatform.IPhonePlayer)
                        {
                            // Flips between the two hosts: from the production host it moves to
                            // the test host, and from any other value back to production.
                            Debug.Log(string.Format("host = \"{0}\"", NOTI_SERVER_HOST = NOTI_SERVER_HOST == RemoteNotification.gcmServer ? RemoteNotification.gcmTestServer : RemoteNotification.gcmServer));
                            Debug.Log(string.Format("test host {0}", NOTI_SERVER_HOST == RemoteNotification.gcmServer ? "off" : "on"));
                        }
						else
						{
							Debug.Log(usage);
						}
					}
					else
					{
						Debug.Log(usage);
					}
					return true;
				}
			}
			return false;
		};
	}

    public void Register()
    {
    }

	IEnumerator Upload()
	{
		WWWForm form = new WWWForm();
	    form.AddField("task", "register");
		form.AddField("appid", m_appid);
		string appname = string.Empty;
		using(AndroidJavaClass unity_player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// Reads the package name from the current Android activity, so this upload relies on
			// the Android Java bridge.
			AndroidJavaObject current_activity = unity_player.GetStatic<AndroidJavaObject>("currentActivity");
			appname = current_activity.Call<string>("getPackageName");
		}
		form.AddField ("appname", appname);
		form.AddField ("appversion", ServerInterface.Version());
		form.AddField ("regid", m_Regid);
        form.AddField ("deviceuid", Game.GameApp.Instance.GetMachineID());
		form.AddField ("devicename", SystemInfo.deviceName);
		form.AddField ("deviceversion", SystemInfo.operatingSystem);
		form.AddField("language", ServerInterface.GetLanguage());
        form.AddField("pushalert", "1"); // 是否允許接收訊息 1:是 0:否
        WWW web = new WWW(NOTI_SERVER_HOST , form);
		
        // Polls every two seconds rather than every frame, so completion can be noticed up to two
        // seconds late.
        while(!web.isDone)
			yield return new WaitForSeconds(2f);

		string error = string.IsNullOrEmpty(web.error)?("RemoteNotification Send Register Success : "  + web.text) :("RemoteNotification Send Register Error :" + web.error );
		Debug.Log(error);
	}

    void OnReceiveRegistrationID(string sRegistrationID)
    {
        Debug.Log("Receive Registration ID: " + sRegistrationID);
		m_Regid = sRegistrationID;
		// Each received id replaces the stored one and starts a new upload that sends it.
		StartCoroutine("Upload");
    }
	
	public static string BuildQueryString(Dictionary<string, object> data)
    {
        if (data.Count == 0) return string.Empty;
        StringBuilder sb = new StringBuilder();
        int i = 0;
        foreach (var pair in data)
        {
		string str = (pair.Value is string)?(pair.Value as string):(pair.Value.ToString());
            // The counter leaves the ampersand off the last pair, so {a:1, b:"x"} gives a=1&b=x.
            // An empty dictionary returns an empty string earlier.
            sb.AppendFormat(++i == data.Count ? "{0}={1}" : "{0}={1}&", pair.Key, WWW.EscapeURL(str));
        }
        return sb.ToString();
    }
}
