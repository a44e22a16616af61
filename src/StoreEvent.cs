/*
 * Store promotion definitions with a kind, a time window and a ratio, plus records tying an event
 * to a product at a parsed time.
 */
using UnityEngine;
using System;

public class StoreEvent {

	public enum Kind{
		OnceGoldCoinBonus = 0,									//只购买一次赠送金币
		GoldCoinBonus = 1,										//可购买多次赠送金币
		OnceGoldCoinBonusPerProduct = 2,						//每种产品只购买一次赠送金币
		Num = 3
	};

	public Kind kind;
	public string id = string.Empty;
	public DateTimeOffset startTime;
	public DateTimeOffset endTime;
	public double ratio = 1;
}


public class StoreEventRecord{
	public string eventID { get; private set;}
	public string productID { get; private set;}
	public DateTimeOffset recordTime { get; private set;}

	public StoreEventRecord(string eventID, string productID, string recordTime){
		this.eventID = eventID;
		// Product IDs are stored lowercased. DateTimeOffset.Parse throws on text it cannot read,
		// so a bad recordTime fails construction.
		this.productID = productID.ToLower();
		this.recordTime = DateTimeOffset.Parse(recordTime);
	}
}
