/*
 * Sends HTTP requests through interchangeable implementations and reports each result through a
 * callback. CHttp.Request creates the chosen CHttpImp subtype, copies the call's settings and any
 * WebHeaderCollection headers onto it, and calls Go, which runs the subclass's DoRequest. The
 * HttpWebRequest and WWW implementations start the timer, send, and route success, errors and
 * timeouts into DoRespond. DoRespond stops the timer, fills in status, headers, text and error,
 * and ends in OnComplete, which runs the callback. Cookies are shared between requests through
 * CWebCommon, and the WWW implementation runs its polling coroutine on the CHttp instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using UnityEngine;

namespace WebProtocol {

	/// <summary>
	/// 进行HTTP请求的入口类。
	/// </summary>
	public class CHttp : CDaemon<CHttp> {

		// Use this for initialization
		void Awake () {
		}

		/// <summary>
		/// Copies string values into an object dictionary so the shared overload can take them;
		/// data must not be null.
		/// </summary>
		public static void Request<T> ( string url , Dictionary<string,string> data , string method , string userAgent , bool async , 
			Action<CHttpImp> callback , object[] userData = null , params object[] options ) where T : CHttpImp , new () {
			var _data = new Dictionary<string, object>();
			foreach ( var item in data ) {
				_data.Add(item.Key,item.Value);
			}
			Request<T>(url,_data,method,userAgent,async,callback,userData,options);
		}
		
		public static void Request<T> ( string url , Dictionary<string,object> data , string method , string userAgent , bool async , 
			Action<CHttpImp> callback , object[] userData = null , params object[] options ) where T : CHttpImp , new () {
			Request(typeof(T), url, data, method, userAgent, async, callback, userData, options);
		}

		/// <summary>
		/// httpImpType must be a concrete CHttpImp subtype with a public parameterless constructor,
		/// otherwise httpImp ends up null.
		/// </summary>
		public static void Request ( Type httpImpType , string url , Dictionary<string,object> data , string method , string userAgent , bool async , 
		                            Action<CHttpImp> callback , object[] userData = null , params object[] options ) {
			
			CHttpImp httpImp = Activator.CreateInstance(httpImpType) as CHttpImp;
			httpImp.url = url;
			httpImp.data = data;
			httpImp.method = method;
			httpImp.userAgent = userAgent;
			httpImp.async = async;
			httpImp.userData = userData;
			httpImp.callback = callback;
			// Only WebHeaderCollection options are used, and they are applied after userAgent, so
			// a User-Agent among them replaces the userAgent argument.
			if ( options != null ) {
				foreach ( var option in options ) {
					if ( option is WebHeaderCollection ) {
						var headers = option as WebHeaderCollection;
						for (int i = 0; i < headers.Count; i++) {
							httpImp.headers[headers.GetKey(i)] = headers.Get(i);
						}
					}
				}
			}
			httpImp.Go();
		}
		
		/// <summary>
		/// Hands a message string received by this component to CHttpImp_Browser's static handler.
		/// </summary>
		void OnRecvBrowserMsg ( string msg ) {
			CHttpImp_Browser.OnRecvBrowserMsg ( msg ) ;
		}
			
	}
	
	/// <summary>
	/// HTTP请求的实现类的基类。
	/// </summary>
	public abstract class CHttpImp {

		public object[] userData;
		public object[] options;
		public Action<CHttpImp> callback ;
		public static bool debug ;

		/// <summary>
		/// One-shot timeout timer, created by StartTimer and disposed in OnComplete.
		/// </summary>
		protected Timer timer;
        public string url = string.Empty;
		public string method = "GET";
		/// <summary>
		/// The timeout config. Set to ms, default = 30,000ms.
		/// </summary>
		public int timeout = 30000;

        public bool async = true;
        public Dictionary<string, object> data = new Dictionary<string, object>();
		/// <summary>
		/// contentType and userAgent read and write these two entries, so removing either key makes
		/// its property throw on read.
		/// </summary>
		public Dictionary<string, string> headers = new Dictionary<string, string> (){
			{"Content-Type","application/x-www-form-urlencoded"},
			{"User-Agent",string.Empty}
		};
        public string statusCode = string.Empty;
		public Dictionary<string, string> respHeaders = new Dictionary<string, string>();
        public string respText = string.Empty;
        public string error = string.Empty;

		public float sendTime {
			get;
			protected set;
		}
		
		public float recieveTime {
			get;
			protected set;
		}
		
		/// <summary>
		/// Seconds between StartTimer and StopTimer, both read from realtimeSinceStartup; for
		/// example, sent at 12.0 and received at 12.4 gives 0.4.
		/// </summary>
		public float travelingTime {
			get {
				return recieveTime - sendTime;
			}
		}

		public string contentType {
			get {
				return headers["Content-Type"];
			}
			set {
				headers["Content-Type"] = value;
			}
		}
		
		public string userAgent {
			get {
				return headers["User-Agent"];
			}
			set {
				headers["User-Agent"] = value;
			}
		}

        public byte[] respBytes
        {
            get;
            protected set;
        }

        /// <summary>
		/// 进行 HTTP 发送 。
		/// </summary>		
		public void Go() {
			DoRequest();
		}

		/// <summary>
		/// 开始计时，并设置超时的 Callback 。
		/// </summary>
		/// <param name="timeoutCallback">Timeout callback.</param>
        protected void StartTimer(TimerCallback timeoutCallback = null)
        {
            sendTime = Time.realtimeSinceStartup;
            // Without a callback only the send time is recorded; with one, the timer fires it once
            // on a thread-pool thread after timeout milliseconds.
            if (timeoutCallback != null)
            {
                timer = new global::System.Threading.Timer(timeoutCallback, null, timeout, -1); //first loop after: [timout] ms ,wont reset
            }
        }

        /// <summary>
		/// 停止计时。
		/// </summary>
		protected void StopTimer() {
			this.recieveTime = Time.realtimeSinceStartup;
		}

		/// <summary>
		/// 处理HTTP请求完成时须进行的操作。
		/// </summary>
		protected void OnComplete() {
			// Disposing the timer first keeps a pending timeout from firing after completion; in
			// the async HttpWebRequest path the callback runs on the thread that finished the
			// request, not necessarily Unity's main thread.
			if (timer != null) timer.Dispose();
			if (this.callback != null) {
				this.callback(this);
			}
			if (CHttpImp.debug) {
				Debug.Log(this);
			}
		}

		#region implemented methods of abstract base class
		protected abstract void DoRequest ();
		protected abstract void DoRespond (params object[] response);
		#endregion

		#region overrideed methods of base class (object)
        /// <summary>
        /// Builds the dump logged by OnComplete when debug is set, showing the error line in red
        /// Unity rich text only when an error exists.
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder("\u0008");
            str.AppendFormat("[URL] {0}\n", url);
            str.AppendFormat("[Status] {0} \n", statusCode);
            str.AppendFormat("[Post] {0}\n", MiniJSON.Json.Serialize(data));
            if(!string.IsNullOrEmpty(error))
                str.AppendFormat("<color=red>[Error] {0}</color>\n", error);
            str.AppendFormat("[Result] {0}\n", respText);
            str.AppendLine("----------------------------------------------------------");
            str.AppendFormat("[Request Headers] {0}\n", MiniJSON.Json.Serialize(headers));
            str.AppendFormat("[Response Headers] {0}\n", MiniJSON.Json.Serialize(respHeaders));
            if (userData != null)
                str.AppendFormat("[userData] {0}\n", userData);
            str.AppendFormat("[Travelling Time] {0} seconds\n", travelingTime);
            str.AppendFormat("[AsyncMode] {0}\n", async);
            str.AppendLine("----------------------------------------------------------");
            return str.ToString();
        }
        #endregion

    }

    /// <summary>
    /// Go does nothing here: DoRespond and OnComplete are never reached, so the callback is never
    /// invoked.
    /// </summary>
    public class CHttpImp_Dummy : CHttpImp
    {

        #region implemented methods of abstract base class
        protected override void DoRequest()
        {
        }
        protected override void DoRespond(params object[] response)
        {
        }
        #endregion

    }

    /// <summary>
	/// HTTP助手实现类。
	/// </summary>
	public class CHttpImp_HttpWebRequest : CHttpImp {

		#region implemented methods of abstract base class
		protected override void DoRequest () {
            // This replaces the process-wide validation callback for every later HTTPS request,
            // not only this one.
            ServicePointManager.ServerCertificateValidationCallback =
                new System.Net.Security.RemoteCertificateValidationCallback(MyRemoteCertificateValidationCallback);            
			var isPost = method.ToUpper() == "POST";
			var dataStr = new List<string>();
			// Only string values are encoded; values of other types are dropped.
			foreach (var item in data) {
				if (item.Value is string) {
					dataStr.Add(string.Format("{0}={1}",item.Key,WWW.EscapeURL(item.Value as string)));
				}
			}
			var dataAsString = string.Join("&", dataStr.ToArray());
			byte[] byteArray = Encoding.UTF8.GetBytes(dataAsString);
            // For GET, data is appended to url itself: a url of /p with data a=1 and b=2 becomes
            // /p?a=1&b=2, or uses & when a query already exists; POST keeps the url and sends the
            // bytes as the body.
            var HMAC_URL = url.IndexOf("?") == -1 ? "?" : "&";
            url += (isPost || dataAsString == string.Empty ? string.Empty : "" + HMAC_URL + "" + dataAsString);

            try {
                var request = WebRequest.Create(url) as HttpWebRequest;
                request.UserAgent = userAgent;
                request.Method = method;
                request.ContentLength = isPost ? byteArray.Length : 0;
                request.ContentType = contentType;
                request.Timeout = timeout;
                // Restricted headers such as Content-Type and User-Agent make Headers.Set throw
                // ArgumentException; they are ignored here because the properties above already
                // set them.
                foreach (var item in headers) {
                    try{
                        request.Headers.Set(item.Key,item.Value);
                    } catch (ArgumentException) {}
                    
				}
                // A fresh CookieContainer is attached, while the stored cookies for this url are
                // sent as a raw Cookie header.
                request.CookieContainer = new CookieContainer();
                if (CWebCommon.GetCookieHeader(url) != string.Empty)
                {
                    request.Headers.Add("Cookie", CWebCommon.GetCookieHeader(url));
                }

				// headers is refilled with what the request will actually send, so ToString shows
				// the real request headers.
				headers.Clear(); 
				foreach (var key in request.Headers.AllKeys) {
					headers[key] = request.Headers.Get(key);
				}

				if (async) {
					// Aborting makes the pending asynchronous call fail with a WebException, which
					// reaches DoRespond as the error.
					StartTimer(state => {
						request.Abort();	
					});

					if (isPost) {
						request.BeginGetRequestStream(strmResult => {
							try {
								using (var reqStream = request.EndGetRequestStream(strmResult)) {
									reqStream.Write(byteArray, 0, byteArray.Length);
								}
							} catch (WebException wex) {
								DoRespond(wex);
								return;
							}
							request.BeginGetResponse(result => {
								DoRespond(request, result);
							},null);
						},null);
					} else {
						request.BeginGetResponse(result => {
							DoRespond(request,result);
						},null);
					}
				} else {
					// The synchronous path relies on request.Timeout instead of a timer callback;
					// the null IAsyncResult tells DoRespond to call GetResponse.
					StartTimer();
					if (isPost) {
						using ( var reqStream = request.GetRequestStream()) {
							reqStream.Write(byteArray, 0, byteArray.Length);
						}
					} 
					DoRespond(request,null);
				}
			} catch(Exception ex) {
				// Bad URLs from WebRequest.Create and network failures become the request's error;
				// any other exception propagates to the caller of Go and the callback never runs.
				if (ex is WebException || ex is UriFormatException) {
					DoRespond(ex);
				} else throw ;
			}
		}

        /// <summary>
        /// Returns true to accept the server certificate; with no policy errors it accepts without
        /// further checks.
        /// </summary>
        public static bool MyRemoteCertificateValidationCallback(System.Object sender,
    X509Certificate certificate,
    X509Chain chain,
    SslPolicyErrors sslPolicyErrors)
        {
            bool isOk = true;
            // A certificate that is missing or issued for another host is never accepted.
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
            {
                return false;
            }
            // If there are errors in the certificate chain,
            // look at each error to determine the cause.
            if (sslPolicyErrors != SslPolicyErrors.None)
            {
                // For each chain status other than RevocationStatusUnknown, the chain is rebuilt
                // with online revocation checks over the whole chain and a one-minute retrieval
                // limit, and any failed rebuild rejects; if every status is
                // RevocationStatusUnknown, nothing is rebuilt and the certificate is accepted.
                for (int i = 0; i < chain.ChainStatus.Length; i++)
                {
                    if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                    {
                        chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                        chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                        bool chainIsValid = chain.Build((X509Certificate2)certificate);
                        if (!chainIsValid)
                        {
                            isOk = false;
                        }
                    }
                }
            }
            return isOk;
        }


		/// <summary>
		/// Takes either a single exception or a request plus an IAsyncResult, which is null when
		/// the call was synchronous.
		/// </summary>
		protected override void DoRespond (params object[] response) {
			StopTimer();
			if (response[0] is Exception) {
				var ex = response[0] as Exception;
					error = ex.Message;
			} else {
				var request = response[0] as HttpWebRequest;
				var result = response[1] as IAsyncResult;
				HttpWebResponse webResp = null;
				try {
					if (result != null) {
						webResp = request.EndGetResponse(result) as HttpWebResponse;
					} else {
						webResp = request.GetResponse() as HttpWebResponse;
					}
				} catch (WebException wex) {
					// A protocol error such as a 404 or 500 still carries a response, so its
					// status, headers and body are read while error keeps the message.
					if (wex.Status == WebExceptionStatus.ProtocolError) {
						webResp = wex.Response as HttpWebResponse;
					}
					error = wex.Message;
				}
				if (webResp != null) {
					// statusCode holds the enum name, such as OK or NotFound, not the numeric
					// code.
					statusCode = webResp.StatusCode.ToString();
					foreach (var key in webResp.Headers.AllKeys) {
						respHeaders[key] = webResp.Headers.Get(key);
					}
					using (var sr = new StreamReader(webResp.GetResponseStream())) {
						respText = sr.ReadToEnd();
					}
                    if (webResp.Cookies != null)
                    {
                        // Cookies are stored under url, which for GET includes the appended query
                        // string.
                        CWebCommon.SetCookies(url, webResp.Cookies);
                    }
				}
			}
			// Errors and successes alike end here, so the callback runs in both cases.
			OnComplete();
		}

		#endregion
	}

	/// <summary>
	/// WWW HTTP 助手实现类
	/// </summary>
	/// <remarks>
	/// 缺点:中断请求必须 Dispose，不能设置 timeout
	/// </remarks>
	public class CHttpImp_WWW : CHttpImp {

        public CHttpImp_WWW() {
		}
        #region overrided methods of base class(CHttpImp)

        /// <summary>
        /// volatile because the timer sets it on a thread-pool thread while the coroutine or the
        /// waiting loop reads it.
        /// </summary>
        private volatile bool hasTimedOut;
        protected override void DoRequest () {
			var cookie = CWebCommon.GetCookieHeader(url);
			// Stored cookies for this url are sent as a Cookie header.
			if (cookie != string.Empty) {
				headers["Cookie"] = cookie;
			}
			WWWForm form = null;
			if (method.ToUpper() == "POST") {
				form = new WWWForm();
				if (data != null) {
					foreach (var item in data) {
						if (item.Value is string) {
							form.AddField(item.Key,item.Value as string);
						} else if (item.Value is byte[]) {
							form.AddBinaryData(item.Key,item.Value as byte[]);
							contentType = form.headers["Content-Type"].ToString();
						}
					}
				}
			} else {
				var dataStr = CWebCommon.BuildQueryString(data);
				// Uses "&" if the url already contains a query string, otherwise "?".
				url +=  (url.IndexOf("?") == -1 ? "?" : "&") + dataStr;
			}
			var www = ( form == null ?  new WWW(url,null,headers) : new WWW(url,form.data,headers) );
			// WWW cannot take a timeout, so the timer sets a flag instead and the WWW is disposed
			// when the response is handled.
			StartTimer(state => {
				hasTimedOut = true;
			});
			// The coroutine needs a live CHttp instance; without one, or when async is false, the
			// calling thread busy-waits until the WWW finishes or the timeout flag is set.
			if (async && !CHttp.destroyed ) {
				CHttp.Instance.StartCoroutine(_AsyncRequest(www));
			} else {
                while (!hasTimedOut && !www.isDone) 
				{
				}
				DoRespond(new object[] {www} );
			}
		}

		private IEnumerator _AsyncRequest(WWW www) {
			// Checks once per frame.
			while (!hasTimedOut && !www.isDone) {
				yield return null;
			}
			DoRespond(www);
		}

		protected override void DoRespond (params object[] response) {
			StopTimer();

			var www = response[0] as WWW;
			// A finished response is used only while the timeout flag is still clear; otherwise
			// the WWW is disposed and error becomes Timeout.
			if (!hasTimedOut && www.isDone) {
				respHeaders = www.responseHeaders;
				// statusCode becomes null when no STATUS header exists.
				respHeaders.TryGetValue("STATUS",out statusCode);
				try {
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        respBytes = null;
                        respText = string.Empty;
                        error = www.error;
                    } else {
                        respBytes = www.bytes;
                        respText = www.text;
                        error = string.Empty;
                    }
					// Set-Cookie values are parsed against url through a CookieContainer and
					// handed to CWebCommon for later requests.
					if (respHeaders.ContainsKey("SET-COOKIE")) {
						var drtcookie = new CookieContainer();
						Uri datauri = new Uri(url);
						drtcookie.SetCookies(datauri, respHeaders["SET-COOKIE"]);
						CWebCommon.SetCookies(url , drtcookie.GetCookies(datauri));
					}
				} catch(Exception e) {
                    error = e.Message;
				}
			} else {
				www.Dispose();
				error = "Timeout";
			}
			base.OnComplete();
		}

		#endregion
	}
}
