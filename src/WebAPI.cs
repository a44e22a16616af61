/*
 * Sends IWebMsg requests through the static CWebService. Each Request variant serializes the
 * message to JSON and wraps the caller's callback so that half the elapsed seconds is reported
 * through SetQueryTimes. Each variant returns true once the call is handed off. RequestWithUI also
 * calls ShowConnectingDialog with the action URL before sending, and HideConnectingDialog after
 * the callback.
 */
using System;
using GLib;
using WebService;

public class WebAPI : IWebAPI
{
	/// <summary>
	/// Sets all three ConnectionAction delegates to the empty handler, so the request paths can
	/// call them before any UI hook is assigned.
	/// </summary>
	public WebAPI()
	{
		_ShowConnectingDialog = _DummyConnectionAction;
		_HideConnectingDialog = _DummyConnectionAction;
		SetQueryTimes = _DummyConnectionAction;
	}

	bool _initialized = false;	
	
	public delegate void ConnectionAction(string identify);
	ConnectionAction _ShowConnectingDialog;
	ConnectionAction _HideConnectingDialog;
	
	public ConnectionAction ShowConnectingDialog
	{
		get { return _ShowConnectingDialog; }
		set { _ShowConnectingDialog = value; }
	}
	
	public ConnectionAction HideConnectingDialog
	{
		get { return _HideConnectingDialog; }
		set { _HideConnectingDialog = value; }
	}

	/// <summary>
	/// Reads and writes the static CWebService.BaseURL, so every WebAPI instance shares one value.
	/// </summary>
	public string BaseURL
	{
		get { return CWebService.BaseURL; }
		set { CWebService.BaseURL = value; }
	}
	
	public ConnectionAction SetQueryTimes { get; set; }
	
	#region IWebAPI Members

	public bool IsInitialized
	{
		get { return _initialized; }
	}

	/// <summary>
	/// Only stores the URL in CWebService and sets the flag; the result is always true.
	/// </summary>
	public bool Initialize(string baseURL)
	{
		CWebService.BaseURL = baseURL;
		
		_initialized = true;
		return _initialized;
	}

	void _DummyConnectionAction(string identify) {}

	public bool Request(IWebMsg msg, Action<CWebServiceResult> callback, params object[] paramList)
	{
		GUtJsSerializeWrite serial = new GUtJsSerializeWrite();
		
		msg.Serialize(serial);
		
		var dtStart = DateTime.Now;
		
		var onCompleteExtend = new Action<CWebServiceResult>((rslt) => {
			callback(rslt);
			
			// The elapsed seconds are halved before reporting; for example, 3.0 s from send to
			// completion is reported as "1.5".
			var duration = (DateTime.Now - dtStart).TotalSeconds /2;
			SetQueryTimes(duration.ToString());
		});
	
		// Forwards paramList to CWebService, where the other overloads pass the message and its
		// option.
		CWebService.Request( msg.ActionUrl, msg.GUID, serial.JsonData.print(), onCompleteExtend, paramList );
		
		return true;
	}

	public bool Request(IWebMsg msg, Action<CWebServiceResult> callback)
	{
		GUtJsSerializeWrite serial = new GUtJsSerializeWrite();
		
		msg.Serialize( serial );
		
		var dtStart = DateTime.Now;
		
		var onCompleteExtend = new Action<CWebServiceResult>((rslt) => {
			callback(rslt);
			
			var duration = (DateTime.Now - dtStart).TotalSeconds /2;
			SetQueryTimes(duration.ToString());
		});
		
		CWebService.Request( msg.ActionUrl, msg.GUID, serial.JsonData.print(), onCompleteExtend, msg, msg.option );
		
		return true;
	}

	public bool RequestWithUI(IWebMsg msg, Action<CWebServiceResult> callback)
	{
		if ( ShowConnectingDialog != null )
		{
			ShowConnectingDialog(msg.ActionUrl);
		}
		
		GUtJsSerializeWrite serial = new GUtJsSerializeWrite();

		msg.Serialize(serial);
		
		var dtStart = DateTime.Now;
		
		// The caller's callback runs first; the dialog is hidden and the time reported only after
		// it returns.
		var onCompleteExtend = new Action<CWebServiceResult>((rslt) => {

			callback( rslt );
			
			if ( HideConnectingDialog != null )
			{
				HideConnectingDialog(msg.ActionUrl);
			}
			
			var duration = (DateTime.Now - dtStart).TotalSeconds /2;
			SetQueryTimes(duration.ToString());
		});
		
		CWebService.Request( msg.ActionUrl, msg.GUID, serial.JsonData.print(), onCompleteExtend, msg, msg.option );
		
		return true;
	}

	#endregion
}
