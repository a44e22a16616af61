/*
 * Holds the Inspector references for the expedition tower screen. Its only behaviour is the rules
 * button. A click is ignored while the shared IsClickBtn flag is set; otherwise the flag is set,
 * Main.BtnClickCD is called, and the rules popup is created. ShowTips adds the ExpeditionRules
 * prefab under this object and pushes it forward to z -800. It starts at a scale of 0.01 and
 * tweens to full size over 0.2 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class PvpExpedition : MonoBehaviour{
	//基本的文字顯示文件
	public UILabel NowLevelTitleLabel;				//title層數
	public UILabel OpponentTitleLabel;				//title對手標籤
	public UILabel RefreshTitleLabel;				//title剩餘刷新次數標籤
	public GameObject CardButtonParent;				//用來存放卡牌按鍵的陣列
	public GameObject EneyPlayerName;				//被挑戰對手名稱
	public GameObject ExpeditionCoin;				//突襲幣數目
	public GameObject Floor;						//層數
	public GameObject RefreshCount;					//刷新次數數字 (BC_X)名稱需為此
	public GameObject Tower;						//塔鈕
	
	public GameObject[] FloorCardButtonParent;		//答案卡片底圖pivot (BC_X_pivot)名稱需為此
	public GameObject ScrallPanel;					//scrollView中的panel
	public UILabel[] FloorEnemyName;					//首領標籤（boss名稱）
	public UILabel[] FloorLabel;						//層數標籤 （XX層）
	public UIPanel TowerPanel;
	public GameObject StartButton;					//  開始按鈕
	public List<BoxCollider> TowerFloorBoxColliders;           //層樓物件表
	public UIExpeditionFloorInfo CExpeditionFloorInfo; //層樓資訊物件
    public UIPanel TowerBackgroundPanel;
    public GameObject Content;
    public GameObject Background;
    public GameObject[] BuyButton;

    public void OnRulesButtonClick()
    {
		// IsClickBtn is shared game-wide through SelfData, so a click elsewhere that sets it also
		// blocks this button.
		if(!GameApp.Instance.SelfData.IsClickBtn){
			GameApp.Instance.SelfData.IsClickBtn = true;
        	Main.Instance.BtnClickCD();
        	ShowTips();	
		}
    }

    public void ShowTips()
    {
        GameObject TipsPanel = NGUITools.AddChild(gameObject, Resources.Load("UILocal/Prefabs/ExpeditionRules") as GameObject);
        TipsPanel.transform.localPosition = new Vector3(0.0f, 20f, -800f);
        TipsPanel.transform.localScale = Vector3.one * 0.01F;
        TweenScale.Begin(TipsPanel, 0.2f, Vector3.one);
    }

}
