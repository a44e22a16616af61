/*
 * Performs HTTP requests from a Unity web player by running a jQuery ajax call in the page and
 * waiting for the browser to send the result back. DoRequest registers the instance in a static
 * map under a new GUID, starts a timeout timer and evaluates the script. OnRecvBrowserMsg looks up
 * the GUID, hands the reply to DoRespond and removes the entry. DoRespond stops the timer, fills
 * in status, text and headers, then calls OnComplete.
 */
using UnityEngine;
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using MiniJSON;

namespace WebProtocol
{
	public class CHttpImp_Browser : CHttpImp
	{
		static Dictionary<string,CHttpImp_Browser> requestList = new Dictionary<string,CHttpImp_Browser>();
		
		protected override void DoRequest()
		{
			if ( !Application.isWebPlayer )
			{
				DoRespond( "Request failed. CHttpImp_Browser only works in browser." );
				return;
			}
			
			CDaemon<CHttp>.Create();
			
			string requestID = Guid.NewGuid().ToString();
			requestList.Add( requestID, this );
			
			string strAsync = async ? "true" : "false";
			// Braces are doubled so that string.Format emits them literally; the completion
			// handler sends the request ID, status, headers and text to the '#Daemon' object's
			// OnRecvBrowserMsg.
			string strScript = string.Format(@"
				$.ajax({{
					url: '{0}', type: '{1}', headers: {2}, data: {3}, async: {4}, timeout: {5},
					complete: function ( xhr ) {{
						u.getUnity().SendMessage( '#Daemon', 'OnRecvBrowserMsg', JSON.stringify({{
							requestID: '{6}',
							status: xhr.status,
							header: xhr.getAllResponseHeaders(),
							text: xhr.responseText
						}}) );
					}}
				}});
			", url, method, Json.Serialize(headers), Json.Serialize(data), strAsync, timeout, requestID );
			
			// On timeout the entry is removed, so a late browser reply finds no ID and is ignored.
			StartTimer( (state) => {
				DoRespond( "Timeout" );
				requestList.Remove( requestID );
			});
			
			Application.ExternalEval( strScript );
		}
		
		public static void OnRecvBrowserMsg( string msg )
		{
			CJsonValue json = new CJsonValue( msg );
			string strID = json.Get<string>("requestID");
			if ( requestList.ContainsKey(strID) )
			{
				requestList[strID].DoRespond( json );
				requestList.Remove( strID );
			}
		}
		
		protected override void DoRespond( params object[] response )
		{
			StopTimer();
			
			if ( response[0] is CJsonValue )
			{
				CJsonValue json = response[0] as CJsonValue;
				statusCode = json.Get<int>("status").ToString();
				respText = json.Get<string>("text");
				
				string header = json.Get<string>("header");
				string[] avHeader = header.Split( new string[]{"\r\n"}, StringSplitOptions.RemoveEmptyEntries );
				foreach ( string theHeader in avHeader )
				{
					// pos is one past the first colon, so a line without a colon gives 0 and is
					// skipped; "Content-Type: text/html" splits into "Content-Type" and
					// "text/html".
					int pos = theHeader.IndexOf(':') + 1;
					if ( pos > 0 )
					{
						respHeaders.Add( theHeader.Substring(0,pos-1).Trim(), theHeader.Substring(pos).Trim() );
					}
				}
			}
			else if ( response[0] is string )
			{
				respText = response[0] as string;
			}
			
			OnComplete();
		}
	}
}
