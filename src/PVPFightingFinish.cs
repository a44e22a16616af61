/*
 * Shows the end-of-match PVP result screen. Init plays the panel animation, schedules the sound
 * and effect cues, builds a card button for each side if none is assigned, and fills in the names
 * and outcome text. Update then counts the money label up from zero to MaxMoney, starting after
 * MoneyDelayTime, with a minus sign in front on a loss. The leave button fades the camera out and
 * loads another scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class PVPFightingFinish : MonoBehaviour {
	
	public UILabel TeamName;
	public UILabel OpponentName;
	public UILabel MoneyLabel;
	public UILabel leaveLabel;
	
	public CardButton TeamCardButton; //CardButton.cs
	public CardButton OpponentCardButton;
	
	public GameObject CoinSFX;
	public UILabel Content;
	public UILabel Content1;
	public UILabel Content2;
	public GameObject LeaveButton;
	
	/// <summary>
	/// Seconds of accumulated update time before the count starts. Init also uses this value to
	/// time the coin effect and the money sounds.
	/// </summary>
	public float MoneyDelayTime = 1.1f;
	public int MaxMoney = 15210;
	public int MoneyTime = 6;
	
	private int _Money = 0;
	private float _Time = 0.0f;
	/// <summary>
	/// Empty on a win and "-" on a loss. Init sets it, and it is put in front of every value the
	/// count shows.
	/// </summary>
	private string _MinusSign = string.Empty;
	
	public GameObject CardButtonPref;
	public GameObject TeamPos;
	public GameObject OpponentPos;
		
	void Update () {
		_Time += Time.deltaTime;
		if (_Time < MoneyDelayTime) 
			return;
		// The count rises at a fixed rate so it reaches MaxMoney in MoneyTime seconds; with 15210
		// and 6 that is 2535 per second. The count is taken from the time elapsed since the delay,
		// so fractions are not lost between frames.
		float _uptime = MaxMoney / (float)MoneyTime;
		_Money = (int)(_uptime * (_Time - MoneyDelayTime));
		// The clamp holds the count at MaxMoney once MoneyTime seconds have passed. The N0 format
		// adds group separators, so 15210 shows as 15,210 in an English culture.
		_Money = Mathf.Clamp(_Money, 0, MaxMoney);
		MoneyLabel.text = _MinusSign + _Money.ToString("N0");
		
	}
	
	/// <summary>
    /// Init
    /// </summary>
    /// <param name="cardDatas">Card datas.</param>
    /// <param name="oppoDatas">Oppo datas.</param>
    /// <param name="teamName">Team name.</param>
    /// <param name="opponentName">Opponent name.</param>
	public void Init(List<Card> cardDatas, List<Card> oppoDatas, string teamName, string opponentName, int money, bool IsSuccess)
	{
		// The cues below are timed from this call: the win sound at 1.33 s, the coin effect and
		// money sounds at MoneyDelayTime, the leave button at 6 s, and, on a win only, a battle
		// cry at 5.33 s.
		gameObject.animation.Play("PVPFinish");
		CDaemon.DelayCall (MoneyDelayTime, () =>{ CoinSFX.SetActive (true); });
		CDaemon.DelayCall (6.0f            , () =>{ LeaveButton.SetActive(true);});
		CDaemon.DelayCall (1.33f           , () => {GameSoundManager.Instance.PlayOneShot("Sound/UI/PVPwin", Vector3.zero);});
		CDaemon.DelayCall (MoneyDelayTime  , () => {GameSoundManager.Instance.PlayOneShot("Sound/UI/moneyfly", Vector3.zero);});
		CDaemon.DelayCall (MoneyDelayTime  , () => {GameSoundManager.Instance.PlayOneShot("Sound/UI/moneynum", Vector3.zero);});
		
		if (IsSuccess)
		   CDaemon.DelayCall (5.33f            , () => {GameSoundManager.Instance.PlayOneShot("Sound/SE/battle_cry_3", Vector3.zero);});
		
		_MinusSign = IsSuccess ? string.Empty : "-";
		
		for (int i =0; i < cardDatas.Count; i++)
		{
			if (cardDatas[i] == null)
				Debug.Log ("cardDatas i is null");
			else
				Debug.Log (" cardData["+i+"]:"+cardDatas[i].InfoID);
		}
		
		for (int i =0; i < oppoDatas.Count; i++)
		{
			if (oppoDatas[i] == null)
				Debug.Log ("oppoDatas i is null");
			else
				Debug.Log (" oppoDatas["+i+"]:"+oppoDatas[i].InfoID);
		}
		
		// A button is built only when none is assigned. It is made from the prefab under its
		// anchor, shifted 50 units sideways, and shows entry 0 of its list, so each list needs at
		// least one card here.
		if (CardButtonPref != null)
		{
			//generate teamCardButton
			if (TeamCardButton == null)
			{
				GameObject tmpTeamCardBtn = NGUITools.AddChild(TeamPos, CardButtonPref);
				tmpTeamCardBtn.transform.localPosition = new Vector3(-50,0,0);
				TeamCardButton = tmpTeamCardBtn.GetComponent<CardButton>();
				TeamCardButton.ShowCardButton(cardDatas[0]);
			}
			//generate OpponentCardButton
			if (OpponentCardButton == null)
			{
				GameObject tmpOppCardBtn = NGUITools.AddChild(OpponentPos, CardButtonPref);
				tmpOppCardBtn.transform.localPosition = new Vector3(50,0,0);
				OpponentCardButton = tmpOppCardBtn.GetComponent<CardButton>();
				OpponentCardButton.ShowCardButton(oppoDatas[0]);
			}
		}
		
		TeamName.text = teamName;
		OpponentName.text = opponentName;
		
		if (IsSuccess) {
			Content.text = CommonData.Instance.TranslatedString(5120028);
			Content1.text = CommonData.Instance.TranslatedString(5120030);
		
			// A win counts up to double the reward, and a zero reward still shows 1000. For
			// example, money 300 gives a MaxMoney of 600, counted at 100 per second when MoneyTime
			// is 6.
			if (money == 0)
				MaxMoney = 1000;
			else
				MaxMoney = money * 2;
		
		} else {
			Content.text = CommonData.Instance.TranslatedString(5120029);
			Content1.text = CommonData.Instance.TranslatedString(5120046);
			// A loss counts up to the amount itself, with the minus sign in front.
			MaxMoney = money;
		}
		
		
		// Label texts are looked up in CommonData by numeric id. The leave label and Content2 use
		// the same id.
		leaveLabel.text = CommonData.Instance.TranslatedString(5003022);
		Content.text = IsSuccess ? CommonData.Instance.TranslatedString(5120028) : CommonData.Instance.TranslatedString(5120029);
		Content1.text = IsSuccess ? CommonData.Instance.TranslatedString(5120030) : CommonData.Instance.TranslatedString(5120046);
		Content2.text = CommonData.Instance.TranslatedString(5003022);

	}
	
	public void OnLeaveButtonClick()
	{
		// The scene loads in the fade's completion callback. Demo mode goes back to the fighting
		// scene; otherwise the game goes to the main page.
		if (GameSettings.IsDemoMode)
		{
			CameraFadeInOut.Instance.FadeOut(()=>{Application.LoadLevel("FightingPage");});
		}
		else
		{
			CameraFadeInOut.Instance.FadeOut(()=>{Application.LoadLevel("MainPage");});
		}
	}

}
