using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using UnityEngine;

/// <summary>
/// Helpers shared by the HTTP layer: query strings, the session cookies (kept for the whole run
/// and sent back with every request to the same host) and the network state.
/// </summary>
public static class CWebCommon
{
	static CookieContainer s_Cookies = new CookieContainer();
	static readonly object s_Lock = new object();

	public static bool IsConnectedToInternet
	{
		get { return Application.internetReachability != NetworkReachability.NotReachable; }
	}

	/// <summary>
	/// "a=1&amp;b=x%20y": names and values escaped; a null value is sent empty.
	/// </summary>
	public static string BuildQueryString(Dictionary<string, object> data)
	{
		if (data == null)
			return string.Empty;
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, object> item in data)
		{
			string value = item.Value == null ? string.Empty : Convert.ToString(item.Value, CultureInfo.InvariantCulture);
			pairs.Add(Uri.EscapeDataString(item.Key) + "=" + Uri.EscapeDataString(value));
		}
		return string.Join("&", pairs.ToArray());
	}

	/// <summary>
	/// The unescaped value of one query parameter of the url; empty when it is not there.
	/// </summary>
	public static string GetUrlQueryValue(string url, string key)
	{
		if (string.IsNullOrEmpty(url))
			return string.Empty;
		int start = url.IndexOf('?');
		if (start < 0)
			return string.Empty;
		string query = url.Substring(start + 1);
		int hash = query.IndexOf('#');
		if (hash >= 0)
			query = query.Substring(0, hash);
		foreach (string pair in query.Split('&'))
		{
			int eq = pair.IndexOf('=');
			string name = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
			if (name == key)
				return eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
		}
		return string.Empty;
	}

	public static void ClearCookies()
	{
		lock (s_Lock)
		{
			s_Cookies = new CookieContainer();
		}
	}

	/// <summary>
	/// The Cookie header for a request to url; empty when no cookie applies.
	/// </summary>
	public static string GetCookieHeader(string url)
	{
		Uri uri;
		if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
			return string.Empty;
		lock (s_Lock)
		{
			return s_Cookies.GetCookieHeader(uri) ?? string.Empty;
		}
	}

	/// <summary>
	/// Keeps the cookies a response to url set. Called from the thread the response arrives on.
	/// </summary>
	public static void SetCookies(string url, CookieCollection cookies)
	{
		Uri uri;
		if (cookies == null || !Uri.TryCreate(url, UriKind.Absolute, out uri))
			return;
		lock (s_Lock)
		{
			foreach (Cookie cookie in cookies)
			{
				try
				{
					if (string.IsNullOrEmpty(cookie.Domain))
						s_Cookies.Add(uri, cookie);
					else
						s_Cookies.Add(cookie);
				}
				catch (CookieException) { }
			}
		}
	}
}
