/*
 * Plain data types for prepaid events. An event has an id, a time window, thresholds and nested
 * reward lists, and each reward carries its threshold index and attachment details. A per-event
 * record keeps prepaid gold and a fixed-size list of gift counters.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PrepaidEvent {
	public string id = String.Empty;
	public DateTimeOffset startTime;
	public DateTimeOffset endTime;
	public List<int> thresholds;
	public List<List<PrepaidReward>> rewards;
}



public class PrepaidReward{
	public int thresholdIndex;
	public int senderID;
	public int receiverID;
	public string title = String.Empty;
	public string context = String.Empty;
	public Game.AttachmentKind attchmentKind;
	public int attchmentID;
	public int attchmentAmount;
}


public class PrepaidEventRecord{
	/// <summary>
	/// Read by each constructor when it sizes a new record; because it is static and writable,
	/// changing it affects only records built afterwards.
	/// </summary>
	public static int recordSize = 6;
	public string eventID = String.Empty;
	public int goldPrepaid;
	public List<int> giftRecords;

	public PrepaidEventRecord(){
		eventID = string.Empty;
		goldPrepaid = 0;
		// A capacity alone leaves the list empty, so the loop adds recordSize zeros; with 6,
		// giftRecords[0] to giftRecords[5] are valid right away.
		giftRecords = new List<int>(recordSize);
		for(int i=0; i<recordSize; ++i){
			giftRecords.Add(0);
		}
	}

	public PrepaidEventRecord(string eventID){
		this.eventID = eventID;
		goldPrepaid = 0;
		giftRecords = new List<int>(recordSize);
		for(int i=0; i<recordSize; ++i){
			giftRecords.Add(0);
		}
	}
}
