using System;
using MiniJSON;
using WebProtocol;

namespace WebService
{
	/// <summary>
	/// The reply to one CWebService request. IsError means the exchange itself failed (no
	/// answer, an HTTP error or a body that is not JSON); the server's own "errorcode",
	/// "result" and "msg" fields are read from jsonValue or jsonObject.
	/// </summary>
	public class CWebServiceResult
	{
		CHttpImp m_Http;
		CJsonValue m_JsonValue;
		JSONObject m_JsonObject;
		string m_Error;

		/// <summary>
		/// What the request was sent with (the message first, then its option), as given to
		/// CWebService.Request.
		/// </summary>
		public object[] userData;

		public CWebServiceResult(CHttpImp http, object[] userData = null)
		{
			m_Http = http;
			this.userData = userData ?? http.userData ?? new object[0];
			object parsed = string.IsNullOrEmpty(http.respText) ? null : Json.Deserialize(http.respText);
			m_JsonValue = new CJsonValue(parsed);
			if (!string.IsNullOrEmpty(http.error))
				m_Error = http.error;
			else if (parsed == null)
				m_Error = string.IsNullOrEmpty(http.respText) ? "empty response" : "response is not JSON";
		}

		public bool IsError
		{
			get { return m_Error != null; }
		}

		public string Error
		{
			get { return m_Error ?? string.Empty; }
		}

		public CJsonValue jsonValue
		{
			get { return m_JsonValue; }
		}

		public JSONObject jsonObject
		{
			get
			{
				if (m_JsonObject == null)
					m_JsonObject = new JSONObject(m_Http.respText, true);
				return m_JsonObject;
			}
		}

		public override string ToString()
		{
			return m_Http.respText;
		}
	}
}
