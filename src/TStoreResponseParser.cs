/*
 * Converts a plugin response JSON into the TStoreResponse that TStoreMediator routes. Header
 * fields come from the top level, and code, message, count, txid and receipt come from the
 * "result" object. Products are read only when the result code is "0000", so failed replies carry
 * an empty list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GLib;

internal class TStoreResponseParser
{
	static private string _GetString ( JSONObject json, string name ){
		JSONObject fieldJson = json.GetField ( name );
		if ( fieldJson != null ) {
			return fieldJson.str;
		}
		return null;
	}

	static private int _GetInt( JSONObject json, string name ){
		JSONObject fieldJson = json.GetField (name);
		if (fieldJson != null) {
			return (int)fieldJson.n;
		}
		return 0;
	}

	/// <summary>
	/// Keeps the number as a double so a price keeps any fraction, unlike _GetInt, which truncates.
	/// </summary>
	static private double _GetDouble ( JSONObject json, string name )
	{
		JSONObject fieldJson = json.GetField ( name );
		if ( fieldJson != null )
		{
			return fieldJson.n;
		}
		return 0;
	}

	static private ArrayList _GetList(JSONObject json, string name){
		JSONObject fieldJson = json.GetField ( name );
		if (fieldJson != null) {
			ArrayList list = new ArrayList (fieldJson.list.ToArray());
			return list;
		}
		return null;
	}
	
	public static TStoreResponse ConvertFromJson(string jscode)
	{
		TStoreResponse response;
		response = new TStoreResponse();
		
		JSONObject json = new JSONObject(jscode, true);
		response.api_version = _GetString(json, "api_version");
		response.identifier = _GetString(json, "identifier");
		response.method = _GetString(json, "method");
		
		JSONObject resultJson = json.GetField("result");
		response.result.code = _GetString(resultJson, "code");
		response.result.message = _GetString(resultJson, "message");
		response.result.count = _GetInt(resultJson, "count");
		response.result.txid = _GetString(resultJson, "txid");
		response.result.receipt = _GetString(resultJson, "receipt");
		ArrayList productListJson = _GetList(resultJson, "product");
		// Set before the early return so callers get an empty list rather than null, even for an
		// error code.
		response.result.product = new List<TStoreResponse.Product>();
		
		// A null code, any code other than "0000", or a missing product array all return here; for
		// example, code "9999" yields zero products.
		if (response.result.code == null || string.Compare(response.result.code, "0000") != 0 || productListJson == null)
			return response;
		
		foreach (JSONObject item in productListJson)
		{	
			TStoreResponse.Product product;
			product = new TStoreResponse.Product();
			
			product.id = _GetString (item, "id");
			product.name = _GetString (item, "name");
			product.kind = _GetString (item, "kind");
			product.price = _GetDouble (item, "price");
			product.type = _GetString (item, "type");
			
			response.result.product.Add(product);
		}
		
		return response;
	}
}
