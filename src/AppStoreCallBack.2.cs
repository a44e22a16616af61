/*
 * Keeps two settable delegates: a purchase handler that receives a map of string parameters with
 * an error string, and a query handler that receives only an error string.
 */
using System.Collections.Generic;
public class AppStoreCallBack
{
	public delegate void PurchaseHanlder(Dictionary<string, string> mapParam, string error);
	public delegate void QueryHanlder(string error);

	private PurchaseHanlder mPurchaseCallback;
	private QueryHanlder mQueryCallback;

	public PurchaseHanlder PurchaseCallback
	{
		get {
			return mPurchaseCallback;
		}
		set {
			mPurchaseCallback = value;
		}
	}

	public QueryHanlder QueryCallback
	{
		get {
			return mQueryCallback;
		}
		set {
			mQueryCallback = value;
		}
	}
}
