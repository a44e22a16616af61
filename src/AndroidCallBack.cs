/*
 * Holds the handlers that purchase and item-query results are passed to, one slot for each of five
 * result kinds, and each handler receives the PaymentKind the result belongs to. Each property
 * reads or replaces its private field directly, so assigning a handler drops any earlier one
 * unless the caller combines delegates with +=.
 */
using Game;
using System.Collections.Generic;

public class AndroidCallBack
{
	/// <summary>
	/// 成功的回调
	/// </summary>
	public delegate void AndPurchaseSucceed(PaymentKind payment, Dictionary<string, string> mapParam);
	/// <summary>
	/// 购买失败时回调
	/// </summary>
	public delegate void AndPurchaseFail(PaymentKind payment, string productID);
	/// <summary>
	/// 查询物品信息回调
	/// </summary>
	public delegate void AndQueryHanlder(PaymentKind payment, string data);
	/// <summary>
	/// 单一物品
	/// </summary>
	public delegate void AndQueryHanlder_Single(PaymentKind payment, string data);
	/// <summary>
	/// 查询失败回调
	/// </summary>
	public delegate void AndQueryFail(PaymentKind payment, string data);


	/// <summary>
	/// Each field stays null until its property is set, so callers must null-check before invoking.
	/// </summary>
	private AndPurchaseSucceed mPurchaseSucceed;
	private AndPurchaseFail mPurchaseFail;
	private AndQueryHanlder mQueryCallback;
	private AndQueryHanlder_Single mQueryCallback_Single;
	private AndQueryFail mQueryFail;

	public AndPurchaseSucceed OnAndPurchaseSucceed
	{
		get { return mPurchaseSucceed; }
		set { mPurchaseSucceed = value; }
	}

	public AndPurchaseFail OnAndPurchaseFail
	{
		get { return mPurchaseFail; }
		set { mPurchaseFail = value; }
	}

	public AndQueryHanlder AndQueryCallback
	{
		get { return mQueryCallback; }
		set { mQueryCallback = value; }
	}

	public AndQueryHanlder_Single AndQueryCallback_Single
	{
		get { return mQueryCallback_Single; }
		set { mQueryCallback_Single = value; }
	}

	public AndQueryFail AndQueryFailCallback
	{
		get { return mQueryFail; }
		set { mQueryFail = value; }
	}
}
