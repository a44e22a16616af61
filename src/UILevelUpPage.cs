/*
 * Shows a scrolling list of the player's general cards and lets the player feed one of four
 * experience drinks into the selected card, by tapping or by holding a drink button. Start builds
 * the rows and reads the drink counts from the card album. OnButtonPress picks a drink slot and
 * starts the hold timer, which Update turns into repeated AddExp calls. AddExp spends drinks into
 * OwnExp and AddLevel for a local preview, redraws the row and pops stat and power gains. Spent
 * drinks build up per slot in PrevExpTotalAddAmount and go to the server in one UseCard request
 * when another card is chosen or the page closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using UnityEngine;

public class UILevelUpPage : MonoBehaviour
{
	/// <summary>
	/// Start reads InfoCard, so this must be called before Start runs for the card to be
	/// preselected.
	/// </summary>
	public void ShowLevelUpPage(Card cards)
	{
		InfoCard = cards;
	}
	//设置卡片升级数值显示顺序，先卡片状态 品级 等级 星级
	int LevelGeneralSort(Card x, Card y)
	{
		// Sorts by level, then quality, then star, each from highest to lowest; a positive result
		// puts x after y. Example: x at level 15 and y at level 20 gives 20 - 15 = 5, so y comes
		// first.
		if (x.Level == y.Level)
		{
			if (x.Info.Quality == y.Info.Quality)
			{
				if (x.Star == y.Star)
				{
					return 0;
				}
				else
				{
					return y.Star - x.Star;
				}
			}
			else
			{
				return y.Info.Quality - x.Info.Quality;
			}

		}
		else
		{
			return y.Level - x.Level;
		}
	}
	void Start()
	{
		
		CardList = new List<Card>();

		// The page starts at 1% scale and grows to full size over 0.2 seconds.
		gameObject.transform.localScale=Vector3.one*0.01f;
		TweenScale.Begin(this.gameObject,0.2f,Vector3.one);
		PlayerData data = GameApp.Instance.SelfData;
		// One pass over the album: generals become rows. An equipment card whose name matches one
		// of four translated names fills the drink slot of that index with its count, experience
		// per drink and card ID. A slot with no matching card keeps a count of 0.
		foreach (KeyValuePair<string, Card> card in data.CardAlbum)
		{
			Card curCard = card.Value;
			if (curCard.Info.Type == CardType.General)
			{
				String curCardName = curCard.Info.Name;

				if(InfoCard == null)
				{
					CardList.Add(curCard);
				}
				else
				{
					// Every general that shares InfoCard's InfoID is left out here, InfoCard
					// included; InfoCard is put back at the front after sorting.
					if(curCard.InfoID != InfoCard.InfoID)
					{
						CardList.Add(curCard);
					}
				}
				
			}
			if (curCard.Info.Type == CardType.Equipment)
			{
				if (curCard.Info.Name == CommonData.Instance.TranslatedString(810110))
				{
					ExpDrink[0] = curCard.Amount;
					ExpValue[0] = curCard.Info.m_FedGeneralExp;
					ExpDrinkID[0] = curCard.ID;
				}
				else if (curCard.Info.Name == CommonData.Instance.TranslatedString(810111))
				{
					ExpDrink[1] = curCard.Amount;
					ExpValue[1] = curCard.Info.m_FedGeneralExp;
					ExpDrinkID[1] = curCard.ID;
				}
				else if (curCard.Info.Name == CommonData.Instance.TranslatedString(810112))
				{
					ExpDrink[2] = curCard.Amount;
					ExpValue[2] = curCard.Info.m_FedGeneralExp;
					ExpDrinkID[2] = curCard.ID;
				}
				else if (curCard.Info.Name == CommonData.Instance.TranslatedString(810113))
				{
					ExpDrink[3] = curCard.Amount;
					ExpValue[3] = curCard.Info.m_FedGeneralExp;
					ExpDrinkID[3] = curCard.ID;
				}
			}
		}

		for (int i = 0; i < 4; i++)
		{
			SetExpDrinkLabel(i, ExpDrink[i]);
		}
		// The panel stays almost transparent until LateShowPanel sets full alpha 0.1 seconds
		// later.
		sPanel.Panel.alpha = 0.01f;
		CardList.Sort(
			delegate(Card x,Card y)
			{
				return LevelGeneralSort(x, y);
			});
		//提前已为默认的人物
		if(InfoCard != null)
		{
			// InfoCard is inserted after the sort so it is always the first row, which
			// InitCardItem needs because it uses HaveDefaultCard up on index 0.
			CardList.Insert(0, InfoCard);
			HaveDefaultCard = true;
		}
		else
		{
			HaveDefaultCard = false;
		}
		
		InitCardItem(CardList);
		Invoke("LateShowPanel", 0.1f);

		// Escape is bound to the close button.
		KeyBindButton keyButton = CloseButton.AddComponent<KeyBindButton>();
		keyButton.Initialize(gameObject, KeyCode.Escape);
	}

	void Update()
	{
		// The longer a press lasts, the faster drinks are fed: after 1 s one drink every 0.1 s,
		// after 2 s every 0.05 s, after 3 s every 0.01 s, after 5 s five at a time every 0.01 s.
		// The gap builds from frame times, so at about 60 frames per second a 0.01 s gap passes
		// every frame. isPressLong tells OnButtonClick to skip its single feed.
		if (isPressing)
		{
			pressDuration += Time.deltaTime;
			if (pressDuration > 5.0f)
			{
				AddExpGap += Time.deltaTime;
				if (AddExpGap >= 0.01f)
				{
					if (AddExp(5))
					{
						hasAddExpByLongPress = true;
					}
					AddExpGap = 0.0f;
				}
				isPressLong = true;
			}
			else if (pressDuration > 3.0f)
			{
				AddExpGap += Time.deltaTime;
				if (AddExpGap >= 0.01f)
				{
					if (AddExp(1))
					{
						hasAddExpByLongPress = true;
					}
					AddExpGap = 0.0f;
				}
				isPressLong = true;
			}
			else if (pressDuration > 2.0f)
			{
				AddExpGap += Time.deltaTime;
				if (AddExpGap >= 0.05f)
				{
					if (AddExp(1))
					{
						hasAddExpByLongPress = true;
					}
					AddExpGap = 0.0f;
				}
				isPressLong = true;
			}
			else if (pressDuration > 1.0f)
			{
				AddExpGap += Time.deltaTime;
				if (AddExpGap >= 0.1f)
				{
					if (AddExp(1))
					{
						hasAddExpByLongPress = true;
					}
					AddExpGap = 0.0f;
				}
				isPressLong = true;
			}
		}
	}
	//显示药剂数量
	void SetExpDrinkLabel(int index, int amount)
	{
		ExpDrinkLabel[index].text = amount.ToString();
	}
	//点击按钮效果
	private bool AddExp(int amount = 1)
	{
		// Returns true only when drinks were spent. It returns false with nothing changed when no
		// card or no drink is selected, when the drink slot is empty, or when the card already
		// sits at its max level or the player's level once pending levels are counted.
		if (SelectedCard == null)
		{
			//selectedCard == null 或者 没有选择药品
			return false;
		}


		// OnButtonPress sets at most one slot to true, so the first true slot is the chosen one.
		int index = -1;
		//药品选择判断，显示
		if (ExpDrinkIsSelected[0])
		{
			index = 0;
		}
		else if (ExpDrinkIsSelected[1])
		{
			index = 1;
		}
		else if (ExpDrinkIsSelected[2])
		{
			index = 2;
		}
		else if (ExpDrinkIsSelected[3])
		{
			index = 3;
		}
		else
		{
			return false;
		}

		//药品为0时的关闭上次显示，切换当前显示
		if (ExpDrink[index] == 0)
		{
			// A count of 0 is pushed to -1, all selection marks are cleared and the tip is shown
			// once. Later calls then land in the negative branch and return quietly.
			ExpDrink[index] -= 1;
			for (int i = 0; i < 4; ++i)
			{
				ExpDrinkIsSelected[i] = false;
				//上次的显示
				ExpDrinkIsSelectedMark[i].SetActive(ExpDrinkIsSelected[i]);
			}
			ShowNoDrinkTips();
			return false;
		}
		else if (ExpDrink[index] < 0)
		{
			return false;
		}

		//最后一次
		if (ExpDrink[index] < amount)
		{
			// A long press asks for 5 drinks; with 3 left, amount becomes 3.
			amount = ExpDrink[index];
		}

		//卡牌达到限制等级时
		Card selectCard = GameApp.Instance.SelfData.CardAlbum[SelectedCard.name];
		// The cap checks use the stored level plus the levels gained on this page and not yet
		// sent.
		int level = selectCard.Level + AddLevel;
		if (level >= selectCard.MaxLV)
		{
			level = selectCard.MaxLV;
			return false;
		}
		if (level >= GameApp.Instance.SelfData.Level)//后期玩家等级优先级大于卡牌，暂不添加提示
		{
			level = GameApp.Instance.SelfData.Level;
			return false;
		}

		//用药剂升级
		ExpTotalAddAmount += amount;
		ExpDrink[index] -= amount;
		ExpDrinkLabel[index].text = ExpDrink[index].ToString();
		//cardexp
		OwnExp += ExpValue[index] * amount;
		//Still Jump and show the Bonus.
		Window.Jump.ShowJumpLabel(SelectedCard.GetComponent<UILevelUpItem>().JumpUpExpPoint, ExpValue[index] * amount);

		//更新累计经验值与等级 多次点击进行数值进行累加 不再刷新初始值
		int expleft = OwnExp;
		bool changeLevel = false;
		// Spends OwnExp one level at a time while the card is below both caps. Example: level 10,
		// OwnExp 80, and a drink worth 50 gives 130. If level 10 needs 100, the card reaches 11
		// with 30 left, and it stops there if level 11 needs more than 30.
		while (selectCard.Level + AddLevel < selectCard.MaxLV && (selectCard.Level + AddLevel < GameApp.Instance.SelfData.Level && OwnExp >= selectCard.RequiredExpByLevel(selectCard.Level + AddLevel)))//升级，
		{
			OwnExp -= selectCard.RequiredExpByLevel(selectCard.Level + AddLevel);
			AddLevel += 1;
			changeLevel = true;
		}

		//单次点击后达到界限等级
		int current_Level = 0;
		int level_after = 0;
		level_after = selectCard.Level + AddLevel;
		if (changeLevel)
		{
			changeLevel = false;
			// At either cap the row is masked, marked as maxed and its exp bar hidden.
			if (level_after >= selectCard.MaxLV)
			{
				level_after = selectCard.MaxLV;
				LevelUpItemMap[SelectedCard.name].Mask.GetComponent<UISprite>().enabled = true;
				LevelUpItemMap[SelectedCard.name].LevelMax.SetActive(true);
				LevelUpItemMap[SelectedCard.name].goExpBar.SetActive(false);//经验条设置
			}

			if (level_after >= GameApp.Instance.SelfData.Level)//是否需要提示无法继续升级
			{
				level_after = GameApp.Instance.SelfData.Level;
				LevelUpItemMap[SelectedCard.name].Mask.GetComponent<UISprite>().enabled = true;
				LevelUpItemMap[SelectedCard.name].LevelMax.SetActive(true);
				LevelUpItemMap[SelectedCard.name].goExpBar.SetActive(false);//经验条设置
			}

			SelectedCard.GetComponent<UILevelUpItem>().Level.text = CommonData.Instance.TranslatedString(5000173)+level_after.ToString();
			Window.Jump.ShowLvUp(LevelUpItemMap[SelectedCard.name].JumpUpStatusPoint);
			
			//计算升级后新增的属性
			float surpass = selectCard == null ? 1 : CommonData.Instance.GameSettings.SurpassRatio(1, selectCard.Star);
			
			// Each gain is the table value at the new level minus the value at OldLevel, scaled by
			// the card's matching percentage and the star ratio. The order is HP, attack, MP, Int,
			// which lines up with LevelUpStr. Example: table HP 200 against 180, percentage 150,
			// ratio 1 gives 300 - 270 = 30. OldLevel then moves up, so each pop shows only the
			// gain since the last pop.
			int[] DataValue = new int[4] { (int)(CommonData.Instance.HeroBasicTable.Data[level_after].m_HP * selectCard.Info.m_HPMin/100 * surpass)- (int)(CommonData.Instance.HeroBasicTable.Data[OldLevel].m_HP * selectCard.Info.m_HPMin/100 * surpass),
			(int)(CommonData.Instance.HeroBasicTable.Data[level_after].m_Attack * selectCard.Info.m_AtkMin/100 * surpass)- (int)(CommonData.Instance.HeroBasicTable.Data[OldLevel].m_Attack * selectCard.Info.m_AtkMin/100 * surpass),
			(int)(CommonData.Instance.HeroBasicTable.Data[level_after].m_MP * selectCard.Info.m_SPMin/100 * surpass)- (int)(CommonData.Instance.HeroBasicTable.Data[OldLevel].m_MP * selectCard.Info.m_SPMin/100 * surpass),
			(int)(CommonData.Instance.HeroBasicTable.Data[level_after].m_Int * selectCard.Info.m_IntMin/100 * surpass)- (int)(CommonData.Instance.HeroBasicTable.Data[OldLevel].m_Int * selectCard.Info.m_IntMin/100 * surpass) };
			
			// Level is set to OldLevel and then to level_after only to compute power, and
			// newLevelTotalPower ends up holding the difference. The stored level is restored
			// afterwards, so pending levels live only in AddLevel.
			int old_level = selectCard.Level;
			selectCard.Level = OldLevel;
			int oldLevelTotalPower = FightingFormula.GetCardPower(selectCard, new List<Card>() { selectCard }, GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower;	
			selectCard.Level = level_after;
			int newLevelTotalPower = FightingFormula.GetCardPower(selectCard, new List<Card>() { selectCard }, GameApp.Instance.SelfData.MilitarySaintLevel, true).TotalPower - oldLevelTotalPower;
			if(newLevelTotalPower > 0)
			{
				AddPowerTip.Show(this.gameObject, selectCard.Info.ShortName, newLevelTotalPower,oldLevelTotalPower);	
			}
				
			selectCard.Level = old_level;
			
			
			StartCoroutine(showDataMain(DataValue));
			OldLevel = level_after;//刷新原属性
		}


		//满级特殊处理
		if (level_after >= selectCard.MaxLV)
		{
			// At max level the bar is shown full at 100%.
			SelectedCard.GetComponent<UILevelUpItem>().ExpBar.gameObject.SetActive(true);
			SelectedCard.GetComponent<UILevelUpItem>().ExpBar.width = SelectedCard.GetComponent<UILevelUpItem>().ExpBarMaxWidth;
			SelectedCard.GetComponent<UILevelUpItem>().ExpPercentage.text = "100%";
		}
		else
		{
			SelectedCard.GetComponent<UILevelUpItem>().ExpBar.gameObject.SetActive(true);
			// Continuing the example, 30 of 120 gives 0.25 and "25%". When the ratio is exactly 0,
			// the bar is hidden rather than set to zero.
			float expPercentage = OwnExp / (float)selectCard.RequiredExpByLevel(selectCard.Level + AddLevel);
			SelectedCard.GetComponent<UILevelUpItem>().ExpPercentage.text = ((int)(expPercentage * 100)).ToString() + "%";
			if (expPercentage != 0)
			{
				SelectedCard.GetComponent<UILevelUpItem>().ExpForeground.value = expPercentage;
			}
			else
			{
				SelectedCard.GetComponent<UILevelUpItem>().ExpBar.gameObject.SetActive(false);
			}
		}
		return true;
	}

	System.Collections.IEnumerator showDataMain(int[] DataValue) //一次加一个物品，但是能连续加100个物品，所以等级总是会缺一级显示，在数据刷新时做好了判定
	{
		// Four labels appear 0.1 s apart under the selected row, which is looked up again through
		// SelectedCard at each step.
		GameObject label_hp = NGUITools.AddChild(LevelUpItemMap[SelectedCard.name].JumpUpStatusPoint, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
		label_hp.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[0]+" " + DataValue[0];
		yield return new WaitForSeconds (0.1f);
		
		GameObject label_str = NGUITools.AddChild(LevelUpItemMap[SelectedCard.name].JumpUpStatusPoint, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
		label_str.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[1]+" " + DataValue[1];
		yield return new WaitForSeconds (0.1f);
		
		GameObject label_sp = NGUITools.AddChild(LevelUpItemMap[SelectedCard.name].JumpUpStatusPoint, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
		label_sp.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[2]+" " + DataValue[2];
		yield return new WaitForSeconds (0.1f);
		
		GameObject label_int = NGUITools.AddChild(LevelUpItemMap[SelectedCard.name].JumpUpStatusPoint, Resources.Load("UILocal/Prefabs/JumpUpLabel") as GameObject);
		label_int.GetComponent<JumpUpLabel>().Label.text = LevelUpStr[3]+" " + DataValue[3];
	}

	void LateShowPanel()
	{
		sPanel.Panel.alpha = 1;
	}

	void InitCardItem(List<Card> CardList)
	{
		// One row per card. Each row GameObject is named by its card ID, and that name is the key
		// into CardAlbum, ItemMap and LevelUpItemMap later on.
		GameObject item = Resources.Load("UILocal/Prefabs/LevelUpItem") as GameObject;
		List<GameObject> list = sPanel.init(CardList.Count,item, UIScrollView.Movement.Vertical, true, false);
		int index = 0;
		foreach (GameObject go in list)
		{

			go.name = CardList[index].ID;
			ItemMap.Add(go.name,go);
			if(!LevelUpItemMap.ContainsKey(CardList[index].ID))
			{
				LevelUpItemMap.Add(CardList[index].ID, go.GetComponent<UILevelUpItem>());
			}
			
			go.GetComponent<UILevelUpItem>().Name.text = CardList[index].Info.Name;
			go.GetComponent<UILevelUpItem>().Name.color = nameColors[CardList[index].Info.Quality];
			go.GetComponent<UILevelUpItem>().Level.text = CommonData.Instance.TranslatedString(5000173) + CardList[index].Level.ToString();
			//判定是否默认选中了人物
			if(HaveDefaultCard)
			{
				// Only the first row can match, since HaveDefaultCard is cleared right away. The
				// row is selected and the same preview state is seeded that OnItemClick sets for a
				// new pick.
				go.GetComponent<UILevelUpItem>().Checked.SetActive(true);
				SelectedCard = go;
				PrevSelectedCard=go;
				AddLevel = 0;
				OwnExp = CardList[index].Exp;
				OldLevel = CardList[index].Level;
				HaveDefaultCard = false;
			}
			//各种按钮的处理
			go.AddComponent<CourseButton>().catagory = "LevelUp";
			go.GetComponent<CourseButton>().number = index.ToString();
			// While a CourseManager step is active, dragging the list is disabled.
			if(CourseManager.Step != string.Empty)
			{
				go.GetComponent<UIDragScrollView>().enabled = false;
			}
			//卡牌头像血条处理
			if (CardList[index].RequiredExp != 0)
			{
				// Example: Exp 45 of RequiredExp 60 gives 0.75 and "75%". A RequiredExp of 0 shows
				// "100%".
				float expPercentage = CardList[index].Exp / (float)CardList[index].RequiredExp;
				go.GetComponent<UILevelUpItem>().ExpPercentage.text = ((int)(expPercentage * 100)).ToString() + "%";
				if (expPercentage != 0)
				{
					go.GetComponent<UILevelUpItem>().ExpForeground.value = expPercentage;
				}
				else
				{
					go.GetComponent<UILevelUpItem>().ExpBar.gameObject.SetActive(false);
				}
			}
			else
			{
				go.GetComponent<UILevelUpItem>().ExpPercentage.text = "100%";
			}
			// The frame lookup needs a Quality of 0 to 4, the name colours 0 to 5, and the type
			// icon a Camp of 1 to 4.
			go.GetComponent<UILevelUpItem>().Frame.spriteName = FrameSpriteName[CardList[index].Info.Quality];
			go.GetComponent<UILevelUpItem>().Background.spriteName = GameSettings.Instance.QualityBackground(CardList[index].Info.QualityValue);
			go.GetComponent<UILevelUpItem>().Type.spriteName = TypeSpriteName[CardList[index].Info.Camp - 1];
			//头像显示
			cardIcon = go.GetComponent<UILevelUpItem>().Icon;
			_GetCardIconAsset(CardList[index].Info.Appearance.HeadIcon);
			foreach (UIButtonMessage message in go.GetComponents<UIButtonMessage>())
			{
				// Row messages come to this page, which calls OnItemClick, OnItemPress and
				// OnItemRelease.
				message.target = gameObject;//回调自己
			}
			//等级上限经验问题
			if (CardList[index].Level >= CardList[index].MaxLV)
			{
				// Rows that already sit at either cap start out masked.
				LevelUpItemMap[CardList[index].ID].Mask.GetComponent<UISprite>().enabled = true;
				LevelUpItemMap[CardList[index].ID].LevelMax.SetActive(true);
				LevelUpItemMap[CardList[index].ID].goExpBar.SetActive(false);
			}
			if (CardList[index].Level >= GameApp.Instance.SelfData.Level)//玩家等级
			{
				LevelUpItemMap[CardList[index].ID].Mask.GetComponent<UISprite>().enabled = true;
				LevelUpItemMap[CardList[index].ID].LevelMax.SetActive(true);
				LevelUpItemMap[CardList[index].ID].goExpBar.SetActive(false);
			}
			index++;
		}
	}

	private void _GetCardIconAsset(string iconName)
	{
		// The icon is hidden until its texture arrives.
		if(cardIcon != null)
		{
			cardIcon.enabled = false;
		}
		string texturePath = "Texture/Icon/";
		nameTemp = texturePath+iconName;
		// icon and path are copied into locals so each callback restores cardIcon and nameTemp for
		// its own request. Without this, a load that finishes after later rows were built would
		// use the last row's icon.
		ABAssetModel.Listener l = new  ABAssetModel.Listener();
		UITexture icon = cardIcon;
		string path = nameTemp;
		l.onLoadComplete = delegate(int i) { cardIcon = icon; nameTemp = path; _LoadIconTextureComplete(i); };
		l.onLoadError = delegate(int i, string e) { cardIcon = icon; nameTemp = path; _LoadIconTextureError(i, e); };
		List<string> pathList = new List<string>();
		pathList.Add(nameTemp);
		assetModel.InceptTask(pathList, l, false);
	}


	private void _LoadIconTextureComplete(int index)
	{
		// A retry happens only when _LoadIconTextureError has flagged a failure and retries
		// remain. The prefix is stripped because _GetCardIconAsset adds it back. _timeRetry is one
		// counter for the whole page, so all icons share its three retries.
		if((_getError)&&(_timeRetry>0))
		{
			_timeRetry--;
			_getError = false;
			_GetCardIconAsset(nameTemp.Substring("Texture/Icon/".Length));
		}
		else
		{
			_OnCardIconGet(assetModel.GetAsset(nameTemp));
		}
	}


	private void _OnCardIconGet(object asset)
	{
		Texture back = asset as Texture;
		if(cardIcon != null)
		{
			cardIcon.mainTexture = back;
			cardIcon.enabled = true;
		}
	}
	void _LoadIconTextureError(int index, string error)
	{
		_getError = true;
		Debug.LogWarning (nameTemp + "is Load error :" + error);
		// The icon is shown again only once no retries remain.
		if((_timeRetry<=0)&&(cardIcon != null))
		{
			cardIcon.enabled = true;
		}
	}
	/// <summary>
	/// A single loader shared by every instance of this page.
	/// </summary>
	private static ABAssetModel assetModel = new ABAssetModel();
	#region Event Call Back and Listener
	public void OnButtonClick()
	{
		Debug.Log("OnClick");
		
		CourseManager.Instance.NextStepForSendMessage();
		// noMoreDrink, set by OnButtonPress for an empty slot, takes up the click that follows it.
		if (noMoreDrink)
		{
			noMoreDrink = false;
			return;
		}
		
		if (SelectedCard == null)
		{
			return;
		}
		
		// While a step is active, each click feeds one drink and banks it at once, because
		// OnButtonRelease returns early in that mode and never resets the counter.
		if (CourseManager.Step != string.Empty)//教学情况下单次升级
		{
			if (AddExp(1))
			{
				PrevExpTotalAddAmount[SelectedExpDrinkIndex] += ExpTotalAddAmount;
				ExpTotalAddAmount = 0;
			}
		}
		else
		{
			// A click that ends a long press feeds nothing; OnButtonRelease banks the long-press
			// drinks and resets the counter.
			if (!isPressLong)
			{
				if (AddExp(1))
				{
					PrevExpTotalAddAmount[SelectedExpDrinkIndex] += ExpTotalAddAmount;
				}
			}
		}
		isPressLong = false;
	}
	public void OnButtonRelease()
	{
		Debug.Log("OnRelease");
		if (CourseManager.Step != string.Empty)
		{
			return;
		}
		
		// Only long presses that really spent drinks are banked here; short taps were banked in
		// OnButtonClick.
		if (isPressLong && hasAddExpByLongPress)
		{
			PrevExpTotalAddAmount[SelectedExpDrinkIndex] += ExpTotalAddAmount;
		}
		
		
		isPressing = false;
		hasAddExpByLongPress = false;
		pressDuration = 0.0f;
		ExpTotalAddAmount = 0;
	}
	
	public void OnButtonPress(GameObject src)
	{
		Debug.Log("OnPress");
		// Pressing with no card selected shows a tip instead.
		if (SelectedCard == null)
		{
			ShowSelectCharacterFirst();
			return;
		}
		noMoreDrink = false;
		// The button name picks the slot. The slot is selected only if it still holds drinks, and
		// the other three are cleared.
		switch (src.name)
		{
		case "Button0":
		{
			if (ExpDrink[0] > 0)
			{
				SelectedExpDrinkIndex = 0;
				ExpDrinkIsSelected[0] = true;
				ExpDrinkIsSelected[1] = false;
				ExpDrinkIsSelected[2] = false;
				ExpDrinkIsSelected[3] = false;
			}
			else
			{
				noMoreDrink = true;
			}
		} break;
		case "Button1":
		{
			if (ExpDrink[1] > 0)
			{
				SelectedExpDrinkIndex = 1;
				ExpDrinkIsSelected[0] = false;
				ExpDrinkIsSelected[1] = true;
				ExpDrinkIsSelected[2] = false;
				ExpDrinkIsSelected[3] = false;
			}
			else
			{
				noMoreDrink = true;
			}
		} break;
		case "Button2":
		{
			if (ExpDrink[2] > 0)
			{
				SelectedExpDrinkIndex = 2;
				ExpDrinkIsSelected[0] = false;
				ExpDrinkIsSelected[1] = false;
				ExpDrinkIsSelected[2] = true;
				ExpDrinkIsSelected[3] = false;
			}
			else
			{
				noMoreDrink = true;
			}
		} break;
		case "Button3":
		{
			if (ExpDrink[3] > 0)
			{
				SelectedExpDrinkIndex = 3;
				ExpDrinkIsSelected[0] = false;
				ExpDrinkIsSelected[1] = false;
				ExpDrinkIsSelected[2] = false;
				ExpDrinkIsSelected[3] = true;
			}
			else
			{
				noMoreDrink = true;
			}
		} break;
		}
		if (noMoreDrink)
		{
			ShowNoDrinkTips();
			return;
		}

		// The hold timer is not started while a step is active or while a press is already
		// running.
		if (CourseManager.Step != string.Empty)
		{
			return;
		}
		if (isPressing)
		{
			return;
		}
		isPressing = true;
	}
	//药剂不足时提示
	void ShowNoDrinkTips()
	{
		// Any tip already on screen is cleared first so tips do not stack; NoDrinkLabelDoneCD
		// drops the reference after 2 s.
		DestroyAllTips();
		goNoPosionlabel = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
		goNoPosionlabel.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5000188));
		Invoke("NoDrinkLabelDoneCD", 2.0f);
	}
	//没选择卡牌情况下提示选择人物
	void ShowSelectCharacterFirst()
	{
		DestroyAllTips();
		goSelectCharacterFirst = NGUITools.AddChild(this.gameObject, Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject);
		goSelectCharacterFirst.GetComponent<AllTip>().ShowTip(CommonData.Instance.TranslatedString(5066067));
	}

	void NoDrinkLabelDoneCD()
	{
		isNoDrinkLabelCD = false;
		goNoPosionlabel = null;
	}
	
	void DestroyAllTips()
	{
		DestroyImmediate(goNoPosionlabel);
		DestroyImmediate(goCharacterSelected);
		DestroyImmediate(goPleaseSelectCharacter);
		DestroyImmediate(goSelectCharacterFirst);
		
		goNoPosionlabel = null;
		goCharacterSelected = null;
		goPleaseSelectCharacter = null;
		goSelectCharacterFirst = null;
	}

	public void OnItemClick(GameObject src)
	{
		CourseManager.Instance.NextStepForSendMessage();
		Debug.Log("OnClick");
		// Picking a different row resets the preview to that card's stored Exp and Level and drops
		// AddLevel.
		if (src != SelectedCard)
		{
			Card card = GameApp.Instance.SelfData.CardAlbum[src.name];
			OwnExp = card.Exp;
			AddLevel = 0;
			OldLevel = card.Level;
			//更新选中框
			if (SelectedCard != null)
			{
				ItemMap[SelectedCard.name].GetComponent<UILevelUpItem>().Checked.SetActive(false);
			}

			ItemMap[src.name].GetComponent<UILevelUpItem>().Checked.SetActive(true);
			
			SelectedCard = src;
		}
		// Pending drinks belong to PrevSelectedCard. Moving to another card sends them in one
		// UseCard call, with the slots passed in the order 3, 2, 1, 0, and then zeroes the totals.
		if (PrevSelectedCard == null)
		{
			PrevSelectedCard = src;
		}
		else if (PrevSelectedCard != src)//是否请求服务器升级
		{
			if (PrevExpTotalAddAmount[0] != 0 || PrevExpTotalAddAmount[1] != 0 || PrevExpTotalAddAmount[2] != 0 || PrevExpTotalAddAmount[3] != 0)
			{
				MessageHandler msg = GameApp.Instance.MsgHandler;
				msg.UseCard(PrevSelectedCard.name, PrevExpTotalAddAmount[3], PrevExpTotalAddAmount[2], PrevExpTotalAddAmount[1], PrevExpTotalAddAmount[0]);
				PrevExpTotalAddAmount[0] = 0;
				PrevExpTotalAddAmount[1] = 0;
				PrevExpTotalAddAmount[2] = 0;
				PrevExpTotalAddAmount[3] = 0;
				Debug.Log("Levelup Call Server");
			}
			
			PrevSelectedCard = src;
		}
	}

	public  void OnItemPress(GameObject src)
	{
		Debug.Log("OnPress");
		// A press on a row also starts the hold timer, so holding a row keeps feeding the selected
		// drink into that card through Update.
		if (CourseManager.Step != string.Empty)
		{
			return;
		}
		if (isPressing)
		{
			return;
		}
		Card card = GameApp.Instance.SelfData.CardAlbum[src.name];
		
		
		if (SelectedCard != src)
		{
			OwnExp = card.Exp;
			AddLevel = 0;
			OldLevel = card.Level;
			if (SelectedCard != null)
			{
				ItemMap[SelectedCard.name].GetComponent<UILevelUpItem>().Checked.SetActive(false);
			}
			ItemMap[src.name].GetComponent<UILevelUpItem>().Checked.SetActive(true);
		}
		
		SelectedCard = src;

		isPressing = true;
	}
	
	public void OnItemRelease(GameObject src)
	{
		Debug.Log("OnRelease");
		if (CourseManager.Step != string.Empty)
		{
			return;
		}
		// The same flush as in OnItemClick, followed by the same long-press banking as in
		// OnButtonRelease.
		if (PrevSelectedCard == null)
		{
			PrevSelectedCard = src;
		}
		else if (PrevSelectedCard != src)//是否请求服务器升级
		{
			if (PrevExpTotalAddAmount[0] != 0 || PrevExpTotalAddAmount[1] != 0 || PrevExpTotalAddAmount[2] != 0 || PrevExpTotalAddAmount[3] != 0)
			{
				MessageHandler msg = GameApp.Instance.MsgHandler;
				msg.UseCard(PrevSelectedCard.name, PrevExpTotalAddAmount[3], PrevExpTotalAddAmount[2], PrevExpTotalAddAmount[1], PrevExpTotalAddAmount[0]);
				PrevExpTotalAddAmount[0] = 0;
				PrevExpTotalAddAmount[1] = 0;
				PrevExpTotalAddAmount[2] = 0;
				PrevExpTotalAddAmount[3] = 0;
				Debug.Log("Levelup Call Server");
			}
			
			PrevSelectedCard = src;
		}
		
		if (isPressLong && hasAddExpByLongPress)
		{
			PrevExpTotalAddAmount[SelectedExpDrinkIndex] += ExpTotalAddAmount;
		}
		
		isPressing = false;
		hasAddExpByLongPress = false;
		pressDuration = 0.0f;
		ExpTotalAddAmount = 0;
	}
	
	#endregion

	#region Callback

	/// <summary>
	/// Static, so the delegate set last by any instance is the one that gets called.
	/// </summary>
	private static Action Close;
	
	public void SetCloseDelegate(Action closeDelegate)
	{
		Close = closeDelegate;
	}
	public void OnCloseClick()
	{
		// IsClickBtn together with Main.Instance.BtnClickCD blocks repeated taps.
		if(!GameApp.Instance.SelfData.IsClickBtn)
		{
			GameApp.Instance.SelfData.IsClickBtn = true;
			Main.Instance.BtnClickCD();
			
			if (PrevSelectedCard != null)
			{
				// With drinks pending, the request is sent and closing waits for the OnUseCard
				// reply. Otherwise the page shrinks over 0.2 s and Leave runs at 0.22 s, after the
				// tween ends.
				if (PrevExpTotalAddAmount[0] != 0 || PrevExpTotalAddAmount[1] != 0 || PrevExpTotalAddAmount[2] != 0 || PrevExpTotalAddAmount[3] != 0)
				{
					MessageHandler msg = GameApp.Instance.MsgHandler;
					msg.UseCard(PrevSelectedCard.name, PrevExpTotalAddAmount[3], PrevExpTotalAddAmount[2], PrevExpTotalAddAmount[1], PrevExpTotalAddAmount[0]);
					MessageHandler.Instance.Listener.OnUseCard = OnUseCardComplete;
					PrevExpTotalAddAmount[0] = 0;
					PrevExpTotalAddAmount[1] = 0;
					PrevExpTotalAddAmount[2] = 0;
					PrevExpTotalAddAmount[3] = 0;
				}
				else
				{
					TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
					Invoke("Leave", 0.22f);
				}
				PrevSelectedCard = null;
			}
			else
			{
				TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
				Invoke("Leave", 0.22f);
			}
		}
	}
	
	private void Leave()
	{
		CourseManager.Instance.NextStepForSendMessage();
		
		if (Close != null)
		{
			Close();
		}
		
		Destroy(this.gameObject);
	}
	private void OnUseCardComplete(WebMsg msg)
	{
		if (Close != null)
		{
			Close();
		}
		
		DestroyImmediate(this.gameObject);
		// The listener is set to an empty handler so later OnUseCard replies do not reach the
		// destroyed page.
		MessageHandler.Instance.Listener.OnUseCard = _dummy;
		CourseManager.Instance.NextStepForSendMessage();
	}
	
	private void _dummy(WebMsg msg)
	{
	}
	#endregion


	//定义卡牌升级提示数值顺序
	string[] LevelUpStr = {CommonData.Instance.TranslatedString(5000371),CommonData.Instance.TranslatedString(5000373),CommonData.Instance.TranslatedString(5000374),CommonData.Instance.TranslatedString(5000372)};
	//卡牌Sprite 定义
	public ScrollPanel sPanel;
	public UILabel[] ExpDrinkLabel;
	public Card InfoCard;
	private UITexture cardIcon;

	//防止提示重叠定义
	bool isNoDrinkLabelCD = false;
	bool isNoCharacterSelevtedCD = false;
	GameObject goNoPosionlabel;
	GameObject goCharacterSelected;
	GameObject goPleaseSelectCharacter;
	GameObject goSelectCharacterFirst;
	bool HaveDefaultCard = false;
	bool noMoreDrink = false;

	//点击按钮的定义
	bool isPressing = false;
	bool isPressLong = false;
	bool hasAddExpByLongPress = false;
	float pressDuration = 0.0f;
	float AddExpGap = 0.0f;
	/// <summary>
	/// Drinks spent in the current tap or press that are not yet banked.
	/// </summary>
	int ExpTotalAddAmount = 0;
	/// <summary>
	/// Drinks left per slot; AddExp sets a slot to -1 once it finds it empty.
	/// </summary>
	int[] ExpDrink = new int[4];
	int[] ExpValue = new int[4];
	/// <summary>
	/// Levels gained on this page beyond the card's stored Level.
	/// </summary>
	int AddLevel = 0;
	/// <summary>
	/// Experience toward the next preview level, seeded from the card's Exp.
	/// </summary>
	int OwnExp = 0;
	/// <summary>
	/// The level from which the next stat pop measures its gains.
	/// </summary>
	int OldLevel = 0;
	bool[] ExpDrinkIsSelected = new bool[4];
	/// <summary>
	/// Stays -1 until a drink button with drinks is pressed.
	/// </summary>
	int SelectedExpDrinkIndex = -1;
	List<Card> CardList;
	GameObject SelectedCard = null;
	GameObject PrevSelectedCard = null;
	public GameObject[] ExpDrinkIsSelectedMark;
	public GameObject CloseButton; //esc 方法

	//服务器变量传输
	string[] ExpDrinkID = new string[4] { string.Empty, string.Empty, string.Empty, string.Empty };
	/// <summary>
	/// Drinks per slot waiting to be sent with UseCard.
	/// </summary>
	int[] PrevExpTotalAddAmount = new int[4];
	Dictionary<string, UILevelUpItem> LevelUpItemMap = new Dictionary<string, UILevelUpItem>();
	Dictionary<string, GameObject> ItemMap = new Dictionary<string, GameObject>();

	//显示定义
	string[] FrameSpriteName = {"k02_p7","k02_p8","k02_p9","k02_p10","k02_p11"};
	Color[] nameColors = {new Color(255 / 255.0f, 255 / 255.0f, 255 / 255.0f), new Color(0 / 255.0f, 230 / 255.0f, 0 / 255.0f), new Color(0 / 255.0f, 150 / 255.0f, 255 / 255.0f), new Color(210/255.0f, 0, 255 / 255.0f),new Color(250 / 255.0f, 1, 0 / 255.0f),new Color(1, 180/ 255.0f, 0 / 255.0f)};
	string[] TypeSpriteName={"k02_p19_1","k02_p20_1","k02_p21_1","k02_p18_1"};
	int _timeRetry = 3;
	string nameTemp;
	bool _getError;



	
	private static Dictionary<string, int> dkb;
}
