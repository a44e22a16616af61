/*
 * Converts receipt JSON into a TStoreReceipt. It reads the top-level status, detail, message and
 * count, then builds one Product per element of the "product" array. Missing fields come back as
 * null for strings and 0 for numbers.
 */
using System.Collections;
using UnityEngine;
using GLib;

public class TStoreReceiptParse
{
	static private string _GetString(JSONObject json, string name)
	{
		JSONObject fieldJson = json.GetField(name);
		if (fieldJson != null)
		{
			return fieldJson.str;
		}
		return null;
	}
	
	static private int _GetInt(JSONObject json, string name)
	{
		JSONObject fieldJson = json.GetField(name);
		if (fieldJson != null)
		{
			// The JSON number is cast to int, so 1500.9 becomes 1500.
			return (int)fieldJson.n;
		}
		return 0;
	}
	
	static private ArrayList _GetList(JSONObject json, string name)
	{
		JSONObject fieldJson = json.GetField(name);
		if (fieldJson != null)
		{
			ArrayList list = new ArrayList(fieldJson.list.ToArray());
			return list;
		}
		return null;
	}
	
	public static TStoreReceipt ConvertFromJson(string jscode)
	{
		TStoreReceipt receipt;
		receipt = new TStoreReceipt();
		
		JSONObject json = new JSONObject(jscode, true);
		receipt.status = _GetInt(json, "status");
		receipt.detail = _GetString(json, "detail");
		receipt.message = _GetString(json, "message");
		receipt.count = _GetInt(json, "count");
		
		ArrayList productListJson = _GetList(json, "product");
		
		// Without a "product" field, the receipt is returned with only its top-level fields set.
		if ( productListJson == null )
			return receipt;
		
		foreach ( JSONObject item in productListJson)
		{
			TStoreReceipt.Product product;
			product = new TStoreReceipt.Product();
			
			product.log_time = _GetString(item, "log_time");
			product.appid = _GetString(item, "appid");
			product.product_id = _GetString(item, "product_id");
			product.charge_amount = _GetInt(item, "charge_amount");
			product.tid = _GetString(item, "tid");
			product.detail_pname = _GetString(item, "detail_pname");
			product.bp_info = _GetString(item, "bp_info");
			
			receipt.product.Add(product);
		}
		
		return receipt;
	}
}
