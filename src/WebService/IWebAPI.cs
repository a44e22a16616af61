/*
 * Declares the web service client's entry points: setup with a base URL, and three ways to send a
 * message with a result callback.
 */
using System;

namespace WebService
{
	public interface IWebAPI
	{
		bool IsInitialized { get; }

		bool Initialize(string baseURL);

		bool Request(IWebMsg msg, Action<CWebServiceResult> callback, params object[] paramList);

		bool Request(IWebMsg msg, Action<CWebServiceResult> callback);

		bool RequestWithUI(IWebMsg msg, Action<CWebServiceResult> callback);
	}
}
