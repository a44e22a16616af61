/*
 * Fills a gift-bag panel from translated strings and the GameSettings.Instance.IAPGiftBagPresent
 * values. Start sets four info labels and the buy-gold label and wires the buy button to BuyGold.
 * It then repeats one block for reward slots 1 to 3, reading RewardTypeN to choose how Item[N-1]
 * looks and RewardCountN for its count label. InfoArray needs at least four entries and Item at
 * least three.
 */
using UnityEngine;

public class IAPGiftBagContent : MonoBehaviour {
	public UIButton GotoBuyGoldBtn;

	public UILabel BuyGoldLabel;
	
	public UILabel[] InfoArray;
	public DragRewardItem[] Item;



	void Start () {
		InfoArray[0].text = CommonData.Instance.TranslatedString(5012045);
		InfoArray[1].text = CommonData.Instance.TranslatedString(5012046);
		InfoArray[2].text = CommonData.Instance.TranslatedString(5012047);
		InfoArray[3].text = CommonData.Instance.TranslatedString(5012048);
		BuyGoldLabel.text = CommonData.Instance.TranslatedString(5012022);

		EventDelegate.Add(GotoBuyGoldBtn.onClick,BuyGold);

		//载入当前的奖励预览
		if(GameSettings.Instance.IAPGiftBagPresent("RewardType1") == 1){
			Item[0].CoinObj.SetActive(false);
			CardButton cardButton = NGUITools.AddChild(Item[0].IconPos,Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
			cardButton.ShowCardButton(MainUIGeneral.GenerateDefaultCard(GameSettings.Instance.IAPGiftBagPresent("RewardID1"),false));
			cardButton.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
			cardButton.dontAddCardButtonEvent = true;
		}
		else if(GameSettings.Instance.IAPGiftBagPresent("RewardType1") == 4){
			Item[0].CoinTexture.gameObject.SetActive(true);
			Item[0].coinSprite.gameObject.SetActive(false);
			Item[0].coinSprite.spriteName = "kf_n1_p006";
		}
		else if(GameSettings.Instance.IAPGiftBagPresent("RewardType1") == 3){
			Item[0].CoinTexture.gameObject.SetActive(false);
			Item[0].coinSprite.gameObject.SetActive(true);
			Item[0].coinSprite.spriteName = "kf_n1_p005";
		}
		// The count label is set whatever the type, so a count of 50 shows as x50.
		Item[0].InfoLabel.text = "x" + GameSettings.Instance.IAPGiftBagPresent("RewardCount1");


		// Same selection as the first slot, using the RewardType2, RewardID2 and RewardCount2
		// values on Item[1].
		if(GameSettings.Instance.IAPGiftBagPresent("RewardType2") == 1){
			Item[1].CoinObj.SetActive(false);
			CardButton cardButton = NGUITools.AddChild(Item[1].IconPos,Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
			cardButton.ShowCardButton(MainUIGeneral.GenerateDefaultCard(GameSettings.Instance.IAPGiftBagPresent("RewardID2"),false));
			cardButton.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
			cardButton.dontAddCardButtonEvent = true;
		}
		else if(GameSettings.Instance.IAPGiftBagPresent("RewardType2") == 4){
			Item[1].CoinTexture.gameObject.SetActive(true);
			Item[1].coinSprite.gameObject.SetActive(false);
			Item[1].coinSprite.spriteName = "kf_n1_p006";
		}
		else if(GameSettings.Instance.IAPGiftBagPresent("RewardType2") == 3){
			Item[1].CoinTexture.gameObject.SetActive(false);
			Item[1].coinSprite.gameObject.SetActive(true);
			Item[1].coinSprite.spriteName = "kf_n1_p005";
		}
		Item[1].InfoLabel.text = "x" + GameSettings.Instance.IAPGiftBagPresent("RewardCount2");


		// Same selection again for the third slot, on Item[2].
		if(GameSettings.Instance.IAPGiftBagPresent("RewardType3") == 1){
			Item[2].CoinObj.SetActive(false);
			CardButton cardButton = NGUITools.AddChild(Item[2].IconPos,Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
			cardButton.ShowCardButton(MainUIGeneral.GenerateDefaultCard(GameSettings.Instance.IAPGiftBagPresent("RewardID3"),false));
			cardButton.gameObject.transform.localScale = new Vector3(0.8f,0.8f,0.8f);
			cardButton.dontAddCardButtonEvent = true;
		}
		else if(GameSettings.Instance.IAPGiftBagPresent("RewardType3") == 4){
			Item[2].CoinTexture.gameObject.SetActive(true);
			Item[2].coinSprite.gameObject.SetActive(false);
			Item[2].coinSprite.spriteName = "kf_n1_p006";
		}
		else if(GameSettings.Instance.IAPGiftBagPresent("RewardType3") == 3){
			Item[2].CoinTexture.gameObject.SetActive(false);
			Item[2].coinSprite.gameObject.SetActive(true);
			Item[2].coinSprite.spriteName = "kf_n1_p005";
		}
		Item[2].InfoLabel.text = "x" + GameSettings.Instance.IAPGiftBagPresent("RewardCount3");

	}
	
	/// <summary>
	/// Opens the top frame's buy-gold message, passing null as its argument.
	/// </summary>
	private void BuyGold()
	{
		Main.Instance.topFrame.BuyGoldMessage(null);
	}
}
