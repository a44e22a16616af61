/*
 * Holds the shop catalogue as three index-aligned arrays of page name, sprite and text id, as a
 * process-wide singleton. GetAvailableShop rebuilds two views of it: ShopList and its parallel
 * lists, filtered only by the player's Off flags and used for the icon popup, and
 * AvailableShopList, also filtered by level, VIP level and time-shop state and used for stepping
 * between shops. GotoShopPage_Next and GotoShopPage_Prev move through AvailableShopList with
 * wrap-around. Guild, rare and roulette pages are confirmed by the server first, and a refusal
 * steps on in the same direction. GetAvailableShop must run before any stepping or popup building.
 */
using Game;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class ShopManager
{
	private ShopManager() {
	}
	/// <summary>
	/// The instance is created eagerly by the static initializer, and the private constructor
	/// blocks any other instance.
	/// </summary>
	private static readonly ShopManager _instance = new ShopManager();
	public static ShopManager Instance {
		get {
			return _instance;
		}
	}
	//public int
	private int _nowShopPage;
	public int nowShopPage {
		get {
			return _nowShopPage;
		}
		set {
			_nowShopPage=value;
		}
	}
	//public string
	private string _ShopPageName;
	public string ShopPageName {
		get {
			return _ShopPageName;
		}
		set {
			_ShopPageName=value;
		}
	}
	//public bool
	private bool _fromShopManager = false;
	/// <summary>
	/// This class only ever sets it to true, on every navigation it performs.
	/// </summary>
	public bool fromShopManager {
		get {
			return _fromShopManager;
		}
		set {
			_fromShopManager=value;
		}
	}
	/// <summary>
	/// goNext and goPrev record the direction of a step still waiting on a server reply, so the
	/// callbacks know which way to skip. skipCount counts consecutive skips in that direction.
	/// </summary>
	private bool goNext;
	private bool goPrev;
	private int skipCount;
	//totalShop
	public string[] TotalShop = {"PeddlerPage", "VIPShopPage", "PvpStorePage", "ExpeditionPVPShopPage", "MoneyMoneyPVPShopPage", "RealTimeShopPage", "GuildShopPage", "TimeShopPage", "RareShopPage", "RouletteShopPage"};
	public string[] TotalShop_spriteName = {"kf_k08_p42", "kf_k08_p42_vip", "kf_n1_p037_2", "kf_n1_p037", "kf_n1_p057", "kf_n1_p095", "kf_n1_p071", "kf_k08_p42", "kf_k08_p42", "kf_n1_p117"};
	public int[] TotalShop_contentID = {5000601,5000616,5000255,5070037,5001706,5120051,5061008,5002502,5002501,5002602};
	//Shop list
	public List<string> ShopList = new List<string>();
	public List<string> ShopList_spriteName = new List<string>();
	public List<int> ShopList_contentID = new List<int>();
	
	List<string> tmpList_forSort = new List<string>();
	
	//判斷可用商店的內容
	public List<string> AvailableShopList = new List<string>();
	
	#region 轉頁用
	/// <summary>
	/// Popping to index 0 before pushing keeps a single shop page above the root rather than
	/// stacking shops.
	/// </summary>
	public void GotoShopPage(string page) {
		fromShopManager=true;
		Main.Instance.PageManager.PopPagesTo(0);
		Main.Instance.PageManager.PushPage(page);
	}
	//第一頁 > 第二頁
	public string NextPage() {
		nowShopPage++;
		// Wraps past the end. With four available shops, index 3 becomes 4 and then 0.
		// GetAvailableShop always appends RouletteShopPage, so after it runs the count is never
		// zero.
		if(nowShopPage>=AvailableShopList.Count) { nowShopPage-=AvailableShopList.Count; }
		return AvailableShopList[nowShopPage];
	}
	//第二頁 > 第一頁
	public string PrevPage() {
		nowShopPage--;
		// Wraps below zero. With four available shops, index 0 becomes -1 and then 3.
		if(nowShopPage<0) { nowShopPage+=AvailableShopList.Count; }
		return AvailableShopList[nowShopPage];
	}
	#region 連結test
	public void GotoShopPage_Next() {
		// A call while goNext is still set is a re-entry from a refusal callback and counts as a
		// skip. With three available shops, the third consecutive skip brings skipCount to 3, so
		// stepping stops with no page change.
		if(goNext) {
			if(++skipCount >= AvailableShopList.Count) { goNext = false; skipCount = 0; return; }
		} else {
			skipCount = 0;
		}
		goNext = true;
		fromShopManager=true;
		// Re-derives the index from ShopPageName. If the name is not in the list, nowShopPage
		// keeps its old value.
		for(int i=0;i<AvailableShopList.Count;i++) {
			if(ShopPageName == AvailableShopList[i]) {
				nowShopPage = i;
			}
		}
		ShopPageName = NextPage();
		// Only these three pages need a server check. Every other page opens at once.
		switch(ShopPageName) {
			case "GuildShopPage":
				sendMsg_hasGuild();
				break;
			case "RareShopPage":
				sendMsg_CheckRareShop();
				break;
			case "RouletteShopPage":
				sendMsg_Roulette();
				break;
			default:
				GotoPage(ShopPageName);
				break;
		}
	}
	public void GotoShopPage_Prev() {
		if(goPrev) {
			if(++skipCount >= AvailableShopList.Count) { goPrev = false; skipCount = 0; return; }
		} else {
			skipCount = 0;
		}
		goPrev = true;
		fromShopManager=true;
		for(int i=0;i<AvailableShopList.Count;i++) {
			if(ShopPageName == AvailableShopList[i]) {
				nowShopPage = i;
			}
		}
		ShopPageName = PrevPage();
		switch(ShopPageName) {
			case "GuildShopPage":
				sendMsg_hasGuild();
				break;
			case "RareShopPage":
				sendMsg_CheckRareShop();
				break;
			case "RouletteShopPage":
				sendMsg_Roulette();
				break;
			default:
				GotoPage(ShopPageName);
				break;
		}
	}
	#endregion
	
	void GotoPage(string pageName) {
		// Clearing both flags means the next user step starts fresh with skipCount reset to 0.
		goNext = false;
		goPrev = false;
		Main.Instance.PageManager.PopPagesTo(0);
		Main.Instance.PageManager.PushPage(pageName);
	}
	#endregion
	
	/// <summary>
	/// Both lists are rebuilt from scratch on each call. Level and VIP gates use &gt;=, the
	/// opposite of the strict checks in ShopListIcon.
	/// </summary>
	public void GetAvailableShop() {
		if(AvailableShopList.Count>0) {
			AvailableShopList.Clear();
		}
		if(GameApp.Instance.SelfData.Level>=CommonData.Instance.GameSettings.ShopOpenLevel) {
			AvailableShopList.Add("PeddlerPage");
		}
		if(GameApp.Instance.SelfData.vipLevel >= CommonData.Instance.GameSettings.VipShop && !GameApp.Instance.SelfData.Flags.Contains("SetupVIPShopOff")) {
			AvailableShopList.Add("VIPShopPage");
		}
		if(GameApp.Instance.SelfData.Level>=CommonData.Instance.GameSettings.PVPOpenLevel && !GameApp.Instance.SelfData.Flags.Contains("pvpOneByOneOff")) {
			AvailableShopList.Add("PvpStorePage");
		}
		if(GameApp.Instance.SelfData.Level>=CommonData.Instance.GameSettings.TowerOpenLevel && !GameApp.Instance.SelfData.Flags.Contains("pvpExpeditionOff")) {
			AvailableShopList.Add("ExpeditionPVPShopPage");
		}
		if(GameApp.Instance.SelfData.Level>=CommonData.Instance.GameSettings.MoneymoneyOpenLevel && !GameApp.Instance.SelfData.Flags.Contains("pvpMoneyMoneyOff")) {
			AvailableShopList.Add("MoneyMoneyPVPShopPage");
		}
		if(GameApp.Instance.SelfData.Level>=CommonData.Instance.GameSettings.SuperPVPOpenLevel && !GameApp.Instance.SelfData.Flags.Contains("pvpRealTimeOff")) {
			AvailableShopList.Add("RealTimeShopPage");
		}
		if(GameApp.Instance.SelfData.Level>=CommonData.Instance.GameSettings.CompanyOpenLevel && !GameApp.Instance.SelfData.Flags.Contains("GuildOff")) {
			AvailableShopList.Add("GuildShopPage");
		}
		// The time shop also requires timeShop.isOpen, so it can be absent here while still listed
		// in ShopList.
		if(GameApp.Instance.SelfData.vipLevel>=CommonData.Instance.GameSettings.TimeShop && !GameApp.Instance.SelfData.Flags.Contains("MainPageTimeShopOff") &&
		   PlayerData.Instance.timeShop.isOpen) {
			AvailableShopList.Add("TimeShopPage");
		}
		if(GameApp.Instance.SelfData.vipLevel>=CommonData.Instance.GameSettings.RareShop && !GameApp.Instance.SelfData.Flags.Contains("MainPageRareShopOff")) {
			AvailableShopList.Add("RareShopPage");
		}
		// Added with no condition, so AvailableShopList always ends with the roulette shop.
		AvailableShopList.Add("RouletteShopPage");
		
		if(ShopList.Count>0) {
			ShopList.Clear();
		}
		if(ShopList_spriteName.Count>0) {
			ShopList_spriteName.Clear();
		}
		if(ShopList_contentID.Count>0) {
			ShopList_contentID.Clear();
		}
		// Indexes 1 to 8 are skipped when their Off flag is present, and indexes 0 and 9 are
		// always kept. If Flags holds only "GuildOff", ShopList gets 9 entries and every later
		// shop shifts down one index.
		for(int i=0;i<TotalShop.Length;i++){
			if(i==1) {
				if(GameApp.Instance.SelfData.Flags.Contains("SetupVIPShopOff")) {
					continue;
				}
			} else if(i==2) {
				if(GameApp.Instance.SelfData.Flags.Contains("pvpOneByOneOff")) {
					continue;
				}
			} else if(i==3) {
				if(GameApp.Instance.SelfData.Flags.Contains("pvpExpeditionOff")) {
					continue;
				}
			} else if(i==4) {
				if(GameApp.Instance.SelfData.Flags.Contains("pvpMoneyMoneyOff")) {
					continue;
				}
			} else if(i==5) {
				if(GameApp.Instance.SelfData.Flags.Contains("pvpRealTimeOff")) {
					continue;
				}
			} else if(i==6) {
				if(GameApp.Instance.SelfData.Flags.Contains("GuildOff")) {
					continue;
				}
			} else if(i==7) {
				if(GameApp.Instance.SelfData.Flags.Contains("MainPageTimeShopOff")) {
					continue;
				}
			} else if(i==8) {
				if(GameApp.Instance.SelfData.Flags.Contains("MainPageRareShopOff")) {
					continue;
				}
			}
			ShopList.Add(TotalShop[i]);
			ShopList_spriteName.Add(TotalShop_spriteName[i]);
			ShopList_contentID.Add(TotalShop_contentID[i]);
		}
	}
	
	
	#region 判斷是否有公會
	void sendMsg_hasGuild() {
		// This is the same listener slot ShopListIcon assigns, so the reply goes to whichever
		// object set it last.
		GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild =  new MsgListener.Callback(CheckHaveGuild);
		GameApp.Instance.MsgHandler.IsHaveGuild();
	}
	
	void CheckHaveGuild(WebMsg msg) {
		Debug.Log("CheckHaveGuild");
		Game.IsHaveGuild getMsg = msg as Game.IsHaveGuild;
		Debug.Log("getMsg._result:"+getMsg._result);
		
		if(getMsg._result) {
			// Refusal skips in the same direction; stepping stops after one pass over the list.
			GotoPage(ShopPageName);
		} else {
			if(goNext) {
				GotoShopPage_Next();
			} else if(goPrev) {
				GotoShopPage_Prev();
			}
		}
	}
	#endregion
	#region 稀有商店
	void sendMsg_CheckRareShop() {
		MessageHandler handle5 = GameApp.Instance.MsgHandler;
		handle5.GetProduct_Rare(rareShop_data, CheckRareShop_callback);
	}
	/// <summary>
	/// The same acceptance rule as the icon's rare check applies: a non-empty list with code 0 or
	/// 5. On refusal with no direction flag set, nothing happens.
	/// </summary>
	void CheckRareShop_callback(int result) {
		if(rareShop_data.Count>0) {
			if(result == 0 || result == 5) {
				GotoPage(ShopPageName);
			} else {
				if(goNext) {
					GotoShopPage_Next();
				} else if(goPrev) {
					GotoShopPage_Prev();
				}
			}
		} else {
			if(goNext) {
				GotoShopPage_Next();
			} else if(goPrev) {
				GotoShopPage_Prev();
			}
		}
	}
	#endregion
	List<RareShop> rareShop_data = new List<RareShop>();
	void sendMsg_Roulette() {
		GameApp.Instance.MsgHandler.GetLuckyrouletteData_forShop(CheckRouletteOpen);
	}
	void CheckRouletteOpen(bool result, int _activityID) {
		if(result) {
			GotoPage(ShopPageName);
		} else {
			if(goNext) {
				GotoShopPage_Next();
			} else if(goPrev) {
				GotoShopPage_Prev();
			}
		}
	}
}
