/*
 * Holds one web request: the action URL, a per-instance GUID, an error code, a serial number, a
 * callback and the raw post and result JSON strings. Serialize turns postJson into the JSON body,
 * while Read accepts any value without reading it, as a default for subclasses to replace.
 */
using System;
using UnityEngine;
using GLib;
using WebService;

public class WebMsg : IWebMsg
{
	/// <summary>
	/// A fresh GUID string is made for each instance, and WebAPI passes it to CWebService with each
	/// request.
	/// </summary>
	private string	m_GUID = Guid.NewGuid().ToString();
	
	public CWebService.Option option { get; set; }
	
	public string GUID
	{
		get { return m_GUID; }
		set { m_GUID = value; }
	}
	
	private string m_ActionURL; //!< 访问哪个基础接口
	private ErrorCode m_ErrorCode; //!< 处理之后的错误码
	private long m_SerialNo;
	private Action<CWebServiceResult> m_Callback;
	
	public WebMsg(string actionURL, string post = null)
	{
		ActionUrl = actionURL;
		postJson = post;
	}
	
	public long SerialNo
	{
		get { return m_SerialNo; }
		set { m_SerialNo = value; }
	}
	
	public ErrorCode ErrorCode
	{
		get { return m_ErrorCode; }
		set { m_ErrorCode = value; }
	}
	
	/// <summary>
	/// Defaults to ToString(), which gives the type's full name unless a subclass overrides it.
	/// </summary>
	public virtual string MsgName
	{
		get { return ToString(); }
	}
	
	public string ActionUrl
	{
		get { return m_ActionURL; }
		set { m_ActionURL = value; }
	}
	
	public string postJson;
	public string resultJson;

	public virtual bool Serialize(GUtJsSerializer serial)
	{
		serial.JsonData = new JSONObject(postJson, true);
		return true;
	}
	
	public virtual bool Read(CJsonValue val)
	{
		return true;
	}
	

	/// <summary>
	/// 是否返回CJsonValue类型值，该值设置为true时将不会解析CJsonValue返回，而将CJsonValue交由开发者自行处理
	/// </summary>
	public virtual bool UseJsonValue
	{
		get { return false; }
	}
	
	public Action<CWebServiceResult> Callback
	{
		get { return m_Callback; }
		set { m_Callback = value; }
	}

}
