/*
 * Shows one card's scrap progress toward surpassing and decides whether to light the Point marker,
 * partly through a rank-up material check against the card album. SurpassItemData is the entry
 * point. It first calls CheckRankUpCard to pool the album's material IDs into three lists. It then
 * expands the card's first rank-up materials into three matching need lists and consumes pooled
 * IDs stage by stage. The resulting isEnd flag and the scrap counts set Point and a course tag.
 * SetupBtn wires goToDrop to OnBtnClicked, which reads mainmanager and cardShowInfo, so
 * SurpassItemData must run before any click.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class SurpassItems : MonoBehaviour {
	public UILabel titleName;
	public UILabel totleScrap;
	public UISlider ScrapEXP;
	public UISprite Point;
	public GameObject cardButton;
	public GameObject goToDrop;
	
	private Card cardShowInfo;
	private UIPageManager mainmanager;
	
	//add for mark the dropguide
	public delegate void GoToDrop();
	public GoToDrop OnDrop;
	private Card NowCard;
	
	private bool isRankUp= false;
	private List<int> leastRankUpCard = null;
	private List<int> leastRankUpTearCard = null;
	private List<int> leastDismantleCard = null;
	
	private List<int> NeedCardList = null;
	private List<int> NeedCardTearList = null;
	private List<int> NeedDismantleList = null;

	void Start () {
	}
	
	void Update () {
	}
	
	/// <summary>
	/// nowCard is only stored for the drop guide page; card drives every label, the material check
	/// and cardShowInfo.
	/// </summary>
	public void SurpassItemData(Card card, int nowScrap, int needScrap, UIPageManager manager, Card nowCard)
	{
		isRankUp = false;
		NowCard = nowCard;
		
		// The pooled lists are rebuilt here on every call, so they must exist before the matching
		// below copies them.
		CheckRankUpCard();

		titleName.text = CommonData.Instance.TranslatedString(card.InfoID);
		totleScrap.text = CommonData.Instance.TranslatedString(5020036) + string.Format("{0}/{1}", nowScrap, needScrap);
		ScrapEXP.sliderValue = nowScrap / (float)needScrap;
		
		
		
		NeedCardList = new List<int>();
		NeedCardTearList = new List<int>();
		NeedDismantleList = new List<int>();
		bool isEnd = false;
		
		
		RankupData rankUpData = CommonData.Instance.RankupDataTable.GetFirstRankupData(card.InfoID);
		// Materials are only checked for a card at or above its max level that has rank-up data;
		// otherwise isEnd stays false and only the scrap counts decide Point.
		if(rankUpData != null && card.Level >= card.Info.MaxLevel)
		{
			for(int i = 0; i < rankUpData.m_Materials.Count; i++)
			{
				if(rankUpData.m_Materials[i] != 0)
				{
					// An ExtraMaterial entry with m_Dismantle 0 becomes dismantle needs, any other
					// entry becomes tear needs, and an ID without an entry is a plain card need.
					// m_NeedCardList holds ID and count pairs: [501, 2, 0, 3] adds 501 twice and
					// skips the pair whose ID is 0.
					if(CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(rankUpData.m_Materials[i])
						&& CommonData.Instance.ExtraMaterialTable.Data[rankUpData.m_Materials[i]].m_Dismantle == 0)
					{
						List<int> needCardList = CommonData.Instance.ExtraMaterialTable.Data[rankUpData.m_Materials[i]].m_NeedCardList;
						for(int j = 0; j < needCardList.Count/2; j++)
						{
							if(needCardList[j*2] != 0)
							{
								for(int k = 0; k < needCardList[j*2+1]; k++)
								{
									NeedDismantleList.Add(needCardList[j*2]);
								}
							}
						}
					}
					else if(CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(rankUpData.m_Materials[i]))
					{
						List<int> needCardList = CommonData.Instance.ExtraMaterialTable.Data[rankUpData.m_Materials[i]].m_NeedCardList;
						for(int j = 0; j < needCardList.Count/2; j++)
						{
							if(needCardList[j*2] != 0)
							{
								for(int k = 0; k < needCardList[j*2+1]; k++)
								{
									NeedCardTearList.Add(needCardList[j*2]);
								}
							}
						}
					}
					else
					{
						NeedCardList.Add(rankUpData.m_Materials[i]);
					}
				}
			}
			
			//查詢足夠的ExtraMaterial
			List<int> tempRankUpCard = new List<int>();
			List<int> tempRankUpTearCard = new List<int>();
			List<int> tempDismantleCard = new List<int>();
			tempRankUpCard.AddRange(leastRankUpCard);
			tempRankUpTearCard.AddRange(leastRankUpTearCard);
			tempDismantleCard.AddRange(leastDismantleCard);
			
			bool needCheckTear = true;
			bool needCheckDismantle = true;
			// Each need removes one equal pooled ID. The break right after Remove ends the foreach
			// before the list is enumerated again. The first unmatched need stops this stage and
			// skips the later ones.
			for(int i = 0; i < NeedCardList.Count; i++)
			{
				isEnd = false;
				
				foreach (int j in tempRankUpCard) 
				{
					if (j == NeedCardList[i]) 
					{
						tempRankUpCard.Remove (j);
						isEnd = true;
						break;
					}
					isEnd = false;
				}
				
				if(!isEnd)
				{
					needCheckTear = false;
					break;
				}
			}
			
			if(needCheckTear)
			{
				// Plain pool IDs left over after the plain needs are matched may also cover tear
				// needs.
				tempRankUpTearCard.AddRange(tempRankUpCard);
				for(int i = 0; i < NeedCardTearList.Count; i++)
				{
					isEnd = false;
					
					foreach (int j in tempRankUpTearCard) 
					{
						if (j == NeedCardTearList[i]) 
						{
							tempRankUpTearCard.Remove (j);
							isEnd = true;
							break;
						}
						isEnd = false;
					}
					
					if(!isEnd)
					{
						needCheckDismantle = false;
						break;
					}
				}
				
				if(needCheckDismantle)
				{
					// Leftover tear and plain IDs may likewise cover dismantle needs.
					tempDismantleCard.AddRange(tempRankUpTearCard);
					for(int i = 0; i < NeedDismantleList.Count; i++)
					{
						isEnd = false;
						
						foreach (int j in tempDismantleCard) 
						{
							if (j == NeedDismantleList[i]) 
							{
								tempDismantleCard.Remove (j);
								isEnd = true;
								break;
							}
							isEnd = false;
						}
						
						if(!isEnd)
						{
							break;
						}
					}
				}
			}
			
		}
		
		

		// isEnd holds the result of the last need checked. With no needs at all it keeps its false
		// start value.
		if(nowScrap >= needScrap || isEnd)
		{
			Point.enabled = true;
			CourseButton course = this.GetComponent<CourseButton>();
			if(course && CourseManager.Instance && CourseManager.ModifyItemsName)
			{
				if(isEnd)
				{
					course.number = "rankup";
				}
				else
				{
					if(card.IsFragment == true)
					{
						course.number = "fragment";
					}
					else
					{
						course.number = "surpass";
					}
				}
			}
		}
		else
		{
			Point.enabled = false;
		}
		
		// At the wake-up star limit the bar shows MAX, is scaled against 999, and Point is hidden.
		// The check below can still turn Point back on when isEnd is true.
		if(card.Star == GameApp.Instance.SelfData.WakeupStarLimit)
		{
			totleScrap.text = CommonData.Instance.TranslatedString(5020036) + string.Format("{0}/{1}", nowScrap, "MAX");
			ScrapEXP.sliderValue = nowScrap / (float)999;
			Point.enabled = false;
		}
		
		if(isEnd)
		{
			Point.enabled = true;
		}
		
		cardShowInfo = card;
		SetupBtn(goToDrop, "Btn");
		
		mainmanager = manager;
	}
	
	private void SetupBtn(GameObject button, string courseNumber){
		MainUIGeneral.AddCourseButton(button, "surpassItem", courseNumber);
		MainUIGeneral.AddUIButtonMessage(button, this.gameObject, "OnBtnClicked", UIButtonMessage.Trigger.OnClick);
		MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
		MainUIGeneral.AddDoubleClickPreventer(button);
	}
	
	/// <summary>
	/// Runs only while no page change or other click is in progress. OnDrop is raised before the
	/// drop guide page is pushed.
	/// </summary>
	private void OnBtnClicked(){
		if(!GameApp.Instance.SelfData.OnChangePage && !GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			//在Local中會往另一邊跳過去，所以不用傳訊息
			
			
			if(this.OnDrop != null)
			{
				this.OnDrop();
			}
			UIPageManager.UIPage dpp = mainmanager.PushPage("DropGuidePage");
				
				// The surpass data for the shown card gives a fragment ID, which becomes a default
				// card that the drop guide page displays.
				Card fCard = MainUIGeneral.GenerateDefaultCard(CommonData.Instance.SurpassDataTable.GetSurpassData(cardShowInfo.Info.ID).FragmentID, false);
				
				dpp.gameObject.GetComponent<DropGuidePage>().cardShowInfo = fCard;
				dpp.gameObject.GetComponent<DropGuidePage>().NowCard = NowCard;
				
		}
	}
	
	/// <summary>
	/// Only album cards whose Usage matches one of the two codes are pooled. They are sorted by the
	/// same three rules used for the rank-up materials, so pooled IDs and needed IDs can be
	/// compared directly.
	/// </summary>
	private void CheckRankUpCard()
	{
		leastRankUpCard = new List<int>();
		leastRankUpTearCard = new List<int>();
		leastDismantleCard = new List<int>();
		
		List<Card> cards = MainUIGeneral.GetCardAlbumList();
		
		foreach(Card card in cards)
		{
			if(card.Info.Usage == 900004 || card.Info.Usage == 900007)
			{
				if(CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID)
					&& CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_Dismantle == 0)
				{
					List<int> needCardList = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
					for(int i = 0; i < needCardList.Count/2; i++)
					{
						if(needCardList[i*2] != 0)
						{
							for(int j = 0; j < needCardList[i*2+1]; j++)
							{
								leastDismantleCard.Add(needCardList[i*2]);
							}
						}
					}
				}
				else if(CommonData.Instance.ExtraMaterialTable.Data.ContainsKey(card.InfoID))
				{
					List<int> needCardList = CommonData.Instance.ExtraMaterialTable.Data[card.InfoID].m_NeedCardList;
					for(int i = 0; i < needCardList.Count/2; i++)
					{
						if(needCardList[i*2] != 0)
						{
							for(int j = 0; j < needCardList[i*2+1]; j++)
							{
								leastRankUpTearCard.Add(needCardList[i*2]);
							}
						}
					}
				}
				else
				{
					leastRankUpCard.Add(card.InfoID);
				}
			}
		}
	}
}
