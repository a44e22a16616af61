/*
 * Tests run the game's web messaging and asset-bundle download code against a local HttpListener
 * that records each request's path, query and "data" form field, and answers with a fixed body.
 * The constructor picks a free port, starts a background thread to serve requests and resets
 * EngineLoop. Each test sends a request, then pumps EngineLoop.RunUntil until its callback fires
 * or the limit of 600 is reached. Dispose closes the listener and resets the loop again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Game;
using UnityEngine;
using Xunit;

// The game's web layer (MessageHandler -> WebAPI -> CWebService -> CHttp) against a listener on 127.0.0.1.
public class WebServiceTests : IDisposable
{
	readonly HttpListener m_Listener = new HttpListener();
	readonly string m_Url;
	/// <summary>
	/// Pairs of request path and the "data" form value, in arrival order. The server thread locks
	/// on this list when writing, and the same lock also covers m_Queries.
	/// </summary>
	readonly List<KeyValuePair<string, string>> m_Received = new List<KeyValuePair<string, string>>();
	readonly List<string> m_Queries = new List<string>();
	/// <summary>
	/// The body sent back for every request, so a test must set it before sending.
	/// </summary>
	string m_Reply = "{}";

	public WebServiceTests()
	{
		// Port 0 lets the OS pick a free port. The probe is stopped right away so the HttpListener
		// can bind that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		m_Url = "http://127.0.0.1:" + port + "/";
		m_Listener.Prefixes.Add(m_Url);
		m_Listener.Start();
		// Runs as a background thread so a GetContext call that is still blocked does not keep the
		// test process alive.
		new Thread(Serve) { IsBackground = true }.Start();
		EngineLoop.Reset();
		EngineLoop.RealTime = true;
	}

	public void Dispose()
	{
		// Closing the listener makes the blocked GetContext throw, which ends Serve.
		m_Listener.Close();
		EngineLoop.Reset();
	}

	// Each request: its route and its "data" field; the answer is m_Reply.
	void Serve()
	{
		while (m_Listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = m_Listener.GetContext(); }
			catch (Exception) { return; }
			string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			lock (m_Received)
			{
				// The body is parsed as form-encoded data. If it has no "data" field, null is
				// stored as the value.
				m_Received.Add(new KeyValuePair<string, string>(ctx.Request.Url.AbsolutePath, HttpUtility.ParseQueryString(body)["data"]));
				m_Queries.Add(ctx.Request.Url.Query);
			}
			byte[] reply = Encoding.UTF8.GetBytes(m_Reply);
			ctx.Response.OutputStream.Write(reply, 0, reply.Length);
			ctx.Response.Close();
		}
	}

	[Fact]
	public void SendPostsTheFieldsAndHandsTheReplyToTheCallback()
	{
		m_Reply = "{\"errorcode\":0,\"result\":true,\"power\":7}";
		MessageHandler handler = new MessageHandler(m_Url);
		string reply = null;

		handler.Send("pvp/power", new { power = 5 }, json => reply = json, false);

		// RunUntil returns true only if the callback has set reply before the limit is reached.
		Assert.True(EngineLoop.RunUntil(() => reply != null, 600));
		Assert.Equal(7, new CJsonValue(reply).Get<int>("power"));
		Assert.Equal("/pvp/power", m_Received[0].Key);
		Assert.Equal(5, new CJsonValue(m_Received[0].Value).Get<int>("power"));
	}

	[Fact]
	public void TypedMessageWritesItsRequestAndReadsItsReply()
	{
		m_Reply = "{\"errorcode\":0,\"error1\":\"player exist\",\"error2\":\"\"}";
		MessageHandler handler = new MessageHandler(m_Url);
		CreatePlayerMsg msg = new CreatePlayerMsg { m_Username = "Hero", m_Type = 2 };
		WebMsg answered = null;

		handler.Send(msg, m => answered = m, false);

		Assert.True(EngineLoop.RunUntil(() => answered != null, 600));
		// The reply's "error1" field has to come back as m_Error1 on the same message type.
		Assert.Equal("player exist", ((CreatePlayerMsg)answered).m_Error1);
		CJsonValue sent = new CJsonValue(m_Received[0].Value);
		Assert.Equal("Hero", sent.Get<string>("name"));
		Assert.Equal(2, sent.Get<int>("type"));
		// The test never sets "initType", so this checks a field the message adds on its own.
		Assert.Equal("PlayerInitialData", sent.Get<string>("initType"));
	}

	[Fact]
	public void ServerErrorCodeReachesACallerThatHandlesErrors()
	{
		m_Reply = "{\"errorcode\":2}";
		MessageHandler handler = new MessageHandler(m_Url) { HandleErrorByCallback = true };
		WebMsg answered = null;

		handler.Send(new ValidateNameMsg { m_Username = "Hero" }, m => answered = m, false);

		Assert.True(EngineLoop.RunUntil(() => answered != null, 600));
		// Server errorcode 2 should arrive as ErrorCode.Version, because HandleErrorByCallback
		// passes errors to the callback.
		Assert.Equal(ErrorCode.Version, answered.ErrorCode);
	}

	[Fact]
	public void GetAddsItsFieldsToAUrlThatHasAQueryAlready()
	{
		WebProtocol.CHttpImp answered = null;

		// The URL already has "?lang=en", so the GET field must be joined with "&", giving
		// "?lang=en&mode=1".
		WebProtocol.CHttp.Request(typeof(WebProtocol.CHttpImp_WWW), m_Url + "status/publicInfo?lang=en", new Dictionary<string, object> { { "mode", "1" } }, "GET", "isbr", true, resp => answered = resp);

		Assert.True(EngineLoop.RunUntil(() => answered != null, 600));
		Assert.Equal("?lang=en&mode=1", m_Queries[0]);
	}

	[Fact]
	public void RefusedConnectionIsANetworkError()
	{
		// The listener is closed before sending, so the connection is refused and the callback
		// should get ErrorCode.Network.
		m_Listener.Close();
		MessageHandler handler = new MessageHandler(m_Url) { HandleErrorByCallback = true };
		WebMsg answered = null;

		handler.Send(new ValidateNameMsg { m_Username = "Hero" }, m => answered = m, false);

		Assert.True(EngineLoop.RunUntil(() => answered != null, 600));
		Assert.Equal(ErrorCode.Network, answered.ErrorCode);
	}

	// asset bundles: two assets of one bundle asked in one batch (as resource paths) come with one download of it, and both are cached;
	// caching a list with a name that has no bundle still completes
	[Fact]
	public void AssetsOfOneBundleAskedTogetherAreAllCached()
	{
		string baseUrl = ABAssetModel.DefaultBaseURL;
		try
		{
			// Both assets map to bundle "icons" at version 1.
			ABAssetModel.Initialize(new Dictionary<string, string> { { "icon_a", "icons" }, { "icon_b", "icons" } }, new Dictionary<string, int> { { "icons", 1 } });
			ABAssetModel.DefaultBaseURL = m_Url;
			ABAssetModel model = new ABAssetModel();
			int total = -1;
			List<int> done = new List<int>();

			model.InceptTask(new List<string> { "Texture/icon_a", "Texture/icon_b" }, new ABAssetModel.Listener { onLoadProgress = (i, p) => done.Add(i), onLoadComplete = n => total = n });

			Assert.True(EngineLoop.RunUntil(() => total >= 0, 600));
			Assert.Equal(2, total);
			// Only one recorded request means the two assets shared a single download.
			Assert.Single(m_Received);
			Assert.True(model.CachedAssetMap.ContainsKey("icon_a"));
			Assert.True(model.CachedAssetMap.ContainsKey("icon_b"), "the queued asset was not cached");
			// Progress is reported once per asset, with indices 0 and 1.
			Assert.Equal(new[] { 0, 1 }, done);

			int cached = -1;
			done.Clear();
			model.StartCaching(new List<string> { "Texture/icon_a", "Texture/unbundled" }, new ABAssetModel.Listener { onLoadProgress = (i, p) => done.Add(i), onLoadComplete = n => cached = n });

			Assert.True(EngineLoop.RunUntil(() => cached >= 0, 600), "caching never completed");
			Assert.Equal(2, cached);
			// "Texture/unbundled" has no bundle, so only index 0 reports progress, yet completion
			// still counts both names.
			Assert.Equal(new[] { 0 }, done);
		}
		finally
		{
			ABAssetModel.Initialize(new Dictionary<string, string>(), new Dictionary<string, int>());
			// The non-public setter of Initialized is called by reflection to set it back to
			// false, so later tests find the model uninitialized.
			typeof(ABAssetModel).GetProperty("Initialized").GetSetMethod(true).Invoke(null, new object[] { false });
			ABAssetModel.DefaultBaseURL = baseUrl;
		}
	}
}
