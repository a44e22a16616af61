// Stands in for the engine's WWW: a real HTTP GET/POST (or file:// read) run in the background; coroutines wait until isDone, at least to the next frame, as the engine's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Dictionary<string, string> received = new Dictionary<string, string>();
		volatile bool done;
		readonly int frame = Time.frameCount;
		byte[] result;
		string failure;
		Texture2D image;
		AssetBundle bundle;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(postData, headers));
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Unity reports the fraction downloaded so far; here it stays 0 until the request ends,
		/// then jumps to 1.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public override bool keepWaiting { get { return !done || Time.frameCount == frame; } }

		/// <summary>Null while loading or when it succeeded, else what went wrong.</summary>
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done && result != null ? result : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public string data { get { return text; } }

		/// <summary>The response headers, names in upper case, the status line under "STATUS".</summary>
		public Dictionary<string, string> responseHeaders
		{
			get { return done ? received : new Dictionary<string, string>(); }
		}

		public Texture2D texture
		{
			get
			{
				// Unity makes a new Texture2D on each read of texture; this stub builds one on
				// first read and returns it after that.
				if (image == null)
				{
					image = new Texture2D(2, 2);
					image.LoadImage(bytes);
				}
				return image;
			}
		}

		public AssetBundle assetBundle
		{
			get { return bundle ?? (bundle = AssetBundle.CreateFromMemoryImmediate(bytes)); }
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			// Unity skips the download when a bundle of this version is already cached; here a new
			// request is always started.
			WWW www = new WWW(url);
			Caching.Remember(url, version);
			return www;
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}

		public void Dispose()
		{
			if (!done)
			{
				cancel.Cancel();
			}
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					result = await File.ReadAllBytesAsync(new Uri(url).LocalPath, cancel.Token);
					return;
				}
				using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
				{
					if (postData != null)
					{
						request.Content = new ByteArrayContent(postData);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (headers != null)
					{
						foreach (KeyValuePair<string, string> header in headers)
						{
							if (string.IsNullOrEmpty(header.Value))
							{
								continue;
							}
							if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
							{
								request.Content.Headers.Remove(header.Key);
								request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
							else
							{
								request.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
						}
					}
					using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
					{
						received["STATUS"] = string.Format("HTTP/{0} {1} {2}", response.Version, (int)response.StatusCode, response.ReasonPhrase);
						foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
						{
							received[header.Key.ToUpperInvariant()] = string.Join(", ", header.Value);
						}
						result = await response.Content.ReadAsByteArrayAsync(cancel.Token);
						if (!response.IsSuccessStatusCode)
						{
							failure = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
						}
					}
				}
			}
			catch (OperationCanceledException)
			{
				failure = "aborted";
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			finally
			{
				done = true;
			}
		}
	}
}
