/*
 * Shows a timed online reward button: Show creates a child object carrying this component, and
 * Start runs a once-per-second countdown coroutine before building the reward effect. The
 * coroutine and OnLoadComplete each pick a quest from the online reward list, and a completed
 * quest takes precedence over one in progress. The coroutine writes the formatted remaining time
 * into TimeRewardTime. Update copies that text to the label each frame until the chosen quest is
 * complete, then shows the claim text and turns the effect on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using static Quest;

public class TimeStartReward : MonoBehaviour{
	private GameObject _giftSFX = null;
	private UILabel _giftSFXLabel = null;
	private TimeRewardSFX _giftSFX_TimeReward = null;
	public string TimeRewardTime = string.Empty;
	public string text = string.Empty;
	private BoxCollider _collider;
	public int TimeRewardCoolTime = 0;
	private ABAssetModel assetModel;
	private int QuestID = 0;
	private QuestEntry theQuest = null;
	
	/// <summary>
	/// The new object is named after text, so the default empty text gives it an empty name.
	/// </summary>
	public static TimeStartReward Show(GameObject parent, Vector3 localPosition, string text = "") {
		var go = NGUITools.AddChild(parent);
		go.name = text;
		go.transform.localPosition = localPosition;
		var script = go.AddComponent<TimeStartReward>();
        script.text = text;
        return script;
    }
	
	void Start () {
		// The coroutine is started by name so that OnDestroy can stop it with the same string.
		StartCoroutine("TimeStartRewardsCoolDown");
		OnLoadComplete();
	}
	
	IEnumerator TimeStartRewardsCoolDown(){
		int questID = 0;
		var RewardList = CommonData.Instance.QuestTable.allOnlineRewards;
		for(int m=0;m<RewardList.Count;m++){
			if(CommonData.Instance.QuestTable[RewardList[m].id].status == Quest.Status.Progress){
				questID = RewardList[m].id;
			}
		}
		for(int m=0;m<RewardList.Count;m++){
			if(CommonData.Instance.QuestTable[RewardList[m].id].status == Quest.Status.Complete){
				questID = RewardList[m].id;
			}
		}
		
		// With no matching quest the countdown stays at zero, and the loop below runs once without
		// waiting.
		if(questID == 0){
			TimeRewardCoolTime = 0;
		}else{
			// Remaining seconds are the quest target minus the player's accumulated time, read
			// only once; a negative result also skips the countdown.
			float sec = CommonData.Instance.QuestTable[questID].targetParam2 - Game.PlayerData.Instance.CumulativeTimes;
			TimeRewardCoolTime = (int)sec;
		}
		do{
			if(TimeRewardCoolTime > 0){
				int timeLeft = TimeRewardCoolTime;
				// For example, 3725 seconds gives hour 1, minutes 2 and seconds 5, formatted as
				// 01, 02 and 05.
				int seconds = timeLeft % 60;
				int minutes = timeLeft / 60 % 60;
				int hour = timeLeft / 60 / 60;
				try{
					string H = string.Format("{0:00}", hour);
					string M = string.Format("{0:00}", minutes);
					string S = string.Format("{0:00}", seconds);
					TimeRewardTime = string.Format(MainUIGeneral.FormatString(5062025),H,M,S);
				}catch{
					yield break;
				}
				yield return new WaitForSeconds(1f);
			}
		}while(TimeRewardCoolTime-- > 0);
		if(TimeRewardCoolTime <= 0){
			TimeRewardCoolTime = 0;
		}
	}
	
	private void OnLoadError(int index, string error) {
        Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
    }
	
	private void OnLoadComplete(){
		var questEntry = CommonData.Instance.QuestTable.allOnlineRewards;
		for(int q=0;q<questEntry.Count;q++){
			if(CommonData.Instance.QuestTable[questEntry[q].id].status == Quest.Status.Progress){
				_giftSFX = NGUITools.AddChild(this.gameObject,Resources.Load("UILocal/SFX/TimeReward")as GameObject);
				QuestID = questEntry[q].id;
				theQuest = questEntry[q];
				_giftSFXLabel = _giftSFX.GetComponentInChildren<UILabel>();
				_giftSFX_TimeReward = _giftSFX.GetComponent<TimeRewardSFX>();
				_giftSFXLabel.text = TimeRewardTime;
				_giftSFX_TimeReward.SFX.SetActive(false);
			}
		}
		// Completed quests are handled second, so their quest and effect child replace a quest in
		// progress in the fields.
		for(int q = 0;q<questEntry.Count;q++){
			if(CommonData.Instance.QuestTable[questEntry[q].id].status == Quest.Status.Complete){
				_giftSFX = NGUITools.AddChild(this.gameObject,Resources.Load("UILocal/SFX/TimeReward")as GameObject);
				QuestID = questEntry[q].id;
				theQuest = questEntry[q];
				_giftSFXLabel = _giftSFX.GetComponentInChildren<UILabel>();
				_giftSFX_TimeReward = _giftSFX.GetComponent<TimeRewardSFX>();
				_giftSFXLabel.text = CommonData.Instance.TranslatedString(5001256);
				_giftSFX_TimeReward.SFX.SetActive(true);
			}
		}
		NGUITools.AddWidgetCollider(this.gameObject);
        _collider = this.GetComponent<BoxCollider>();
        _collider.center = new Vector3(0f,0f,0f);
        // Sets a fixed 120 by 80 hit area centred on the object.
        _collider.size = new Vector3(120,80,1f);
	}
	void Update(){
		if(QuestID != 0){
			// Until the quest is complete, the countdown shows at size 18 with the effect and
			// manager off; after that, the claim text shows at size 22 with both on.
			if(theQuest != null && theQuest.status != Quest.Status.Complete){
				_giftSFXLabel.text = TimeRewardTime;
				_giftSFXLabel.fontSize = 18;
				if(_giftSFX_TimeReward.SFX.activeSelf){
					_giftSFX_TimeReward.SFX.SetActive(false);
				}
				if(_giftSFX_TimeReward.Manager.enabled){
					_giftSFX_TimeReward.Manager.enabled = false;
				}
			}else{
				_giftSFXLabel.text = CommonData.Instance.TranslatedString(5001256);
				_giftSFXLabel.fontSize = 22;
				if(!_giftSFX_TimeReward.SFX.activeSelf){
					_giftSFX_TimeReward.SFX.SetActive(true);
				}
				if(!_giftSFX_TimeReward.Manager.enabled){
					_giftSFX_TimeReward.Manager.enabled = true;
				}
			}
		}	
	}
	private void OnDestroy(){
	    StopCoroutine("TimeStartRewardsCoolDown");
		MRelease.ClearAllObjectPoint(this);
	}
}
