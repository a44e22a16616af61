using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using WebProtocol;

namespace WebService
{
	/// <summary>
	/// Sends a request to a route of the game server (BaseURL) or of the portal (portalUrl) and
	/// hands the reply to the callback on the main thread.
	/// On the wire: POST BaseURL + route, form-urlencoded, field "data" = the request as a JSON
	/// object and field "guid" = the request's GUID (when there is one); the session rides on
	/// cookies. The reply is a JSON body; any reply may carry a CHANGE_ATTRS header.
	/// </summary>
	public static class CWebService
	{
		/// <summary>
		/// Where a request goes. Portal, PortalOnly, PORTAL and WR_NoEncrypt send it to the portal;
		/// the others to the game server. Nothing is encrypted either way.
		/// </summary>
		public enum Option
		{
			None,
			Default,
			GameServer,
			LOCAL,
			Portal,
			PortalOnly,
			PORTAL,
			WR_NoEncrypt,
		}

		/// <summary>The game server's address; routes are relative to it.</summary>
		public static string BaseURL { get; set; }

		/// <summary>The portal's address; GameApp.PortalURL when not set.</summary>
		public static string portalUrl;

		/// <summary>
		/// The CHttp implementation requests go through: CHttpImp_WWW, which fills the reply's bytes and
		/// answers on the main thread, as the start page's area table reads them.
		/// </summary>
		public static Type HttpImpType = typeof(CHttpImp_WWW);

		/// <summary>Logs each request's route and data.</summary>
		public static bool DebugParam { get; set; }

		/// <summary>Raised on the main thread for every reply, before its callback.</summary>
		public static event Action<CHttpImp> onHttpResponse;

		static Queue<Action> s_Replies = new Queue<Action>();
		static CDaemon s_Pump;

		/// <summary>
		/// data: the request as JSON text, a dictionary or an object whose public members are the
		/// fields. userData: kept on the result (CWebServiceResult.userData); an Option among them
		/// picks the server.
		/// </summary>
		public static void Request(string action, string guid, object data, Action<CWebServiceResult> callback, params object[] userData)
		{
			Option option = Option.Default;
			if (userData != null)
			{
				foreach (object item in userData)
				{
					if (item is Option)
					{
						option = (Option)item;
						break;
					}
				}
			}
			string url = CombineUrl(IsPortal(option) ? PortalBaseURL : BaseURL, action);
			string json = ToJson(data);
			if (DebugParam)
				Debug.Log(string.Format("[CWebService] {0} {1}", url, json));

			Dictionary<string, object> post = new Dictionary<string, object>();
			post.Add("data", json);
			if (!string.IsNullOrEmpty(guid))
				post.Add("guid", guid);

			StartPump();
			CDaemon pump = s_Pump;
			CHttp.Request(HttpImpType, url, post, "POST", string.Empty, true, (CHttpImp http) =>
			{
				// The reply waits for the main thread's next frame.
				CWebServiceResult result = new CWebServiceResult(http, userData);
				Post(() =>
				{
					// A reply to a request of a daemon that is gone belongs to a world that is gone.
					if (pump != s_Pump)
						return;
					if (onHttpResponse != null)
					{
						try { onHttpResponse(http); }
						catch (Exception e) { Debug.LogException(e); }
					}
					if (callback != null)
						callback(result);
				});
			}, userData);
		}

		static bool IsPortal(Option option)
		{
			return option == Option.Portal || option == Option.PortalOnly || option == Option.PORTAL || option == Option.WR_NoEncrypt;
		}

		static string PortalBaseURL
		{
			get
			{
				if (!string.IsNullOrEmpty(portalUrl))
					return portalUrl;
				return Game.GameApp.Instance != null ? Game.GameApp.Instance.PortalURL : string.Empty;
			}
		}

		static string CombineUrl(string baseUrl, string action)
		{
			if (string.IsNullOrEmpty(baseUrl))
				return action;
			if (!baseUrl.EndsWith("/") && !action.StartsWith("/"))
				return baseUrl + "/" + action;
			return baseUrl + action;
		}

		static string ToJson(object data)
		{
			string json;
			if (data == null)
				json = null;
			else if (data is string)
				json = data as string;
			else if (data is JSONObject)
				json = (data as JSONObject).print();
			else if (data is IDictionary)
				json = Json.Serialize(data);
			else
				json = Json.Serialize(ObjectHelper.ObjectToDictionary(data));
			return string.IsNullOrEmpty(json) || json == "null" ? "{}" : json;
		}

		static void Post(Action reply)
		{
			lock (s_Replies)
			{
				s_Replies.Enqueue(reply);
			}
		}

		/// <summary>
		/// Replies are run by a CDaemon coroutine, once a frame, on the main thread.
		/// </summary>
		static void StartPump()
		{
			// The daemon that runs the pump; a new one takes over if it was destroyed.
			if (s_Pump != null || CDaemon.isQuitting)
				return;
			s_Pump = CDaemon.Instance;
			CDaemon.WhileCall(() => true, RunReplies);
		}

		static void RunReplies()
		{
			while (true)
			{
				Action reply;
				lock (s_Replies)
				{
					if (s_Replies.Count == 0)
						return;
					reply = s_Replies.Dequeue();
				}
				try
				{
					reply();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
