/*
 * Handles a click on one shop icon. Each known shop has a threshold in GameSettings, checked
 * against the player's level or VIP level. If the player is below it, a tip label is spawned under
 * parent and the click ends. Otherwise the icon opens the page through ShopManager.GotoShopPage.
 * The guild and rare shops, and the time shop when it is not yet open, first send a server
 * request, and the callbacks below decide whether to navigate or show a tip. ShopName and parent
 * must be set, as ShopList.init does, before the button is pressed.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using System.Collections.Generic;
using Game;

public class ShopListIcon : MonoBehaviour 
{
	public UILabel NameLabel;
	public UISprite IconSprite;
	public GameObject particleSystem;
	public UIButton ShopBtn;
	
	public GameObject parent;
	
	//對應的跳轉頁面
	public string ShopName;
	
	/// <summary>
	/// These lists are passed to MessageHandler requests. CheckRareShop_callback reads
	/// rareShop_Data.Count afterwards to decide the outcome.
	/// </summary>
	List<TimeShop> timeShop_Data = new List<TimeShop>();
	List<RareShop> rareShop_Data = new List<RareShop>();
	
	void Start() {
		// The handler is attached in Start, so the button does nothing until this component has
		// started.
		EventDelegate.Add(ShopBtn.onClick, OnBtnClick);
	}
	void OnBtnClick() {
		// Cases that end in break fall through to GotoShopPage at the bottom. An unknown ShopName
		// matches no case and navigates directly. Cases that start a server request return, so
		// navigation happens only in their callbacks.
		switch(ShopName) {
		case "PeddlerPage" :
			// The check is a strict less-than. With ShopOpenLevel 10, a level 9 player gets the
			// tip and a level 10 player passes.
			if(GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ShopOpenLevel) {
				// Each locked case repeats this pattern: spawn the tip prefab under parent, then
				// put it and all its children, inactive ones included because of the true
				// argument, on the Default layer.
				GameObject tip07 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip07.layer = LayerMask.NameToLayer("Default");
				var objChild07 = tip07.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild07){
					item.gameObject.layer = tip07.layer;
				}
				// The message text takes the required value as its {0} argument. For example, with
				// ShopOpenLevel 10 the player is told level 10 is needed.
				tip07.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002714),CommonData.Instance.GameSettings.ShopOpenLevel));
				return;
			}
			break;
		case "VIPShopPage" :
			// This gate compares vipLevel, not Level, as do the TimeShop and RareShop cases.
			if(GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.VipShop) {
				GameObject tip01 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip01.layer = LayerMask.NameToLayer("Default");
				var objChild01 = tip01.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild01){
					item.gameObject.layer = tip01.layer;
				}
				tip01.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002702),CommonData.Instance.GameSettings.VipShop));
				return;
			}
			break;
		case "PvpStorePage" :
			if(GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.PVPOpenLevel) {
				GameObject tip02 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip02.layer = LayerMask.NameToLayer("Default");
				var objChild02 = tip02.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild02){
					item.gameObject.layer = tip02.layer;
				}
				tip02.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002703),CommonData.Instance.GameSettings.PVPOpenLevel));
				return;
			}
			break;
		case "ExpeditionPVPShopPage" :
			if(GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.TowerOpenLevel) {
				GameObject tip03 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip03.layer = LayerMask.NameToLayer("Default");
				var objChild03 = tip03.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild03){
					item.gameObject.layer = tip03.layer;
				}
				tip03.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002704),CommonData.Instance.GameSettings.TowerOpenLevel));
				return;
			}
			break;
		case "MoneyMoneyPVPShopPage" :
			if(GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.MoneymoneyOpenLevel) {
				GameObject tip04 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip04.layer = LayerMask.NameToLayer("Default");
				var objChild04 = tip04.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild04){
					item.gameObject.layer = tip04.layer;
				}
				tip04.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002705),CommonData.Instance.GameSettings.MoneymoneyOpenLevel));
				return;
			}
			break;
		case "RealTimeShopPage" :
			if(GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.SuperPVPOpenLevel) {
				GameObject tip05 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip05.layer = LayerMask.NameToLayer("Default");
				var objChild05 = tip05.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild05){
					item.gameObject.layer = tip05.layer;
				}
				tip05.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002706),CommonData.Instance.GameSettings.SuperPVPOpenLevel));
				return;
			}
			break;
		case "GuildShopPage" :
			if(GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.CompanyOpenLevel) {
				GameObject tip06 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip06.layer = LayerMask.NameToLayer("Default");
				var objChild06 = tip06.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild06){
					item.gameObject.layer = tip06.layer;
				}
				// Unlike the other tips, this one is shown without a formatted threshold.
				tip06.GetComponent<AllTip>().ShowTip(MainUIGeneral.FormatString(5002707));
				return;
			} else {
				// Meeting the level is not enough for the guild shop. Navigation waits for the
				// server's answer in CheckHaveGuild.
				sendMsg_hasGuild();
				return;
			}
		case "TimeShopPage" :
			if(GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.TimeShop) {
				GameObject tip08 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip08.layer = LayerMask.NameToLayer("Default");
				var objChild08 = tip08.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild08){
					item.gameObject.layer = tip08.layer;
				}
				tip08.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002708),CommonData.Instance.GameSettings.TimeShop));
				return;
			} else {
				// An already open time shop breaks out and navigates. Otherwise products are
				// requested, and CheckTimeShop_callback only shows a tip and does not open the
				// page.
				if(!PlayerData.Instance.timeShop.isOpen) {
					MessageHandler handle3 = GameApp.Instance.MsgHandler;
					handle3.GetProduct_TimeShop(false, false, timeShop_Data, CheckTimeShop_callback);
					return;
				}
			}
			break;
		case "RareShopPage" :
			if(GameApp.Instance.SelfData.vipLevel < CommonData.Instance.GameSettings.RareShop) {
				GameObject tip09 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip09.layer = LayerMask.NameToLayer("Default");
				var objChild09 = tip09.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild09){
					item.gameObject.layer = tip09.layer;
				}
				tip09.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002709),CommonData.Instance.GameSettings.RareShop));
				return;
			} else {
				MessageHandler handle5 = GameApp.Instance.MsgHandler;
				// At or above the VIP threshold, the rare shop always waits for a server check
				// before opening.
				handle5.GetProduct_Rare(rareShop_Data, CheckRareShop_callback);
				return;
			}
		case "RouletteShopPage" :
			// The roulette shop is gated by the same ShopOpenLevel and the same message 5002714 as
			// PeddlerPage.
			if(GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.ShopOpenLevel) {
				GameObject tip10 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip10.layer = LayerMask.NameToLayer("Default");
				var objChild10 = tip10.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild10){
					item.gameObject.layer = tip10.layer;
				}
				tip10.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002714),CommonData.Instance.GameSettings.ShopOpenLevel));
				return;
			}
			break;
		}
		ShopManager.Instance.GotoShopPage(ShopName);
	}
	
	
	#region 判斷是否有公會
	void sendMsg_hasGuild() {
		// This replaces the listener's single OnIsHaveGuild slot. ShopManager writes the same
		// slot, so whichever assigned last receives the reply.
		GameApp.Instance.MsgHandler.Listener.OnIsHaveGuild =  new MsgListener.Callback(CheckHaveGuild);
		GameApp.Instance.MsgHandler.IsHaveGuild();
	}
	
	void CheckHaveGuild(WebMsg msg) {
		Debug.Log("CheckHaveGuild");
		Game.IsHaveGuild getMsg = msg as Game.IsHaveGuild;
		Debug.Log("getMsg._result:"+getMsg._result);
		
		// A true result opens the guild shop. A false result shows the same tip 5002707 used for
		// the level gate.
		if(getMsg._result) {
			ShopManager.Instance.GotoShopPage("GuildShopPage");
		} else {
			GameObject tip11 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
			tip11.layer = LayerMask.NameToLayer("Default");
			var objChild11 = tip11.GetComponentsInChildren<Transform>(true);
			foreach(var item in objChild11){
				item.gameObject.layer = tip11.layer;
			}
			tip11.GetComponent<AllTip>().ShowTip(MainUIGeneral.FormatString(5002707));
			return;
		}
	}
	#endregion
	#region 判斷限時商店是否開啟
	/// <summary>
	/// The result code is not read. The tip depends only on whether the time shop's next opening
	/// time is still ahead of server time.
	/// </summary>
	void CheckTimeShop_callback(int result) {
		GameObject tip08 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
		tip08.layer = LayerMask.NameToLayer("Default");
		var objChild08 = tip08.GetComponentsInChildren<Transform>(true);
		foreach(var item in objChild08){
			item.gameObject.layer = tip08.layer;
		}
		if(PlayerData.Instance.timeShop.GetNextOpenDeadline>ServerTime.Now) {
			string openDate = string.Empty;
			// Month and day are printed unpadded, and hour and minute are padded to two digits.
			// The formatted string is passed as {0} to message 5002710.
			openDate = string.Format("{0}/{1} {2:00}:{3:00}",
				PlayerData.Instance.timeShop.GetNextOpenDeadline.Month,
				PlayerData.Instance.timeShop.GetNextOpenDeadline.Day,
				PlayerData.Instance.timeShop.GetNextOpenDeadline.Hour,
				PlayerData.Instance.timeShop.GetNextOpenDeadline.Minute
			);
			tip08.GetComponent<AllTip>().ShowTip(string.Format(MainUIGeneral.FormatString(5002710), openDate));
		} else {
			tip08.GetComponent<AllTip>().ShowTip(MainUIGeneral.FormatString(5002534));
		}
	}
	#endregion
	#region 稀有商店
	void CheckRareShop_callback(int result) {
		// The page opens only when the product list came back non-empty and the code is 0 or 5. An
		// empty list or any other code shows tip 5002534.
		if(rareShop_Data.Count>0) {
			if(result == 0 || result == 5) {
				ShopManager.Instance.GotoShopPage(ShopName);
			} else {
				GameObject tip09 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
				tip09.layer = LayerMask.NameToLayer("Default");
				var objChild09 = tip09.GetComponentsInChildren<Transform>(true);
				foreach(var item in objChild09){
					item.gameObject.layer = tip09.layer;
				}
				tip09.GetComponent<AllTip>().ShowTip(MainUIGeneral.FormatString(5002534));
				return;
			}
		} else {
			GameObject tip09 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
			tip09.layer = LayerMask.NameToLayer("Default");
			var objChild09 = tip09.GetComponentsInChildren<Transform>(true);
			foreach(var item in objChild09){
				item.gameObject.layer = tip09.layer;
			}
			tip09.GetComponent<AllTip>().ShowTip(MainUIGeneral.FormatString(5002534));
			return;
		}
	}
	#endregion
	void sendMsg_Roulette() {
		GameApp.Instance.MsgHandler.GetLuckyrouletteData_forShop(CheckRouletteOpen);
	}
	/// <summary>
	/// Reply handler for the roulette data request. True opens the page for this icon's ShopName,
	/// and false shows tip 5002713 under parent.
	/// </summary>
	void CheckRouletteOpen(bool result, int _activityID) {
		if(result) {
			ShopManager.Instance.GotoShopPage(ShopName);
		} else {
			GameObject tip10 = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
			tip10.layer = LayerMask.NameToLayer("Default");
			var objChild10 = tip10.GetComponentsInChildren<Transform>(true);
			foreach(var item in objChild10){
				item.gameObject.layer = tip10.layer;
			}
			tip10.GetComponent<AllTip>().ShowTip(MainUIGeneral.FormatString(5002713));
			return;
		}
	}
}
