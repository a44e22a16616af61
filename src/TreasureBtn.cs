/*
 * Displays one card as an icon button with quality frame and background sprites, a level label and
 * a head icon fetched asynchronously through CardButton.AssetModel. SetCardInfo drives all of it.
 * With usingTick set, clicks also toggle TickIcon, which TreasureRiseInRank uses to mark a chosen
 * material.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class TreasureBtn : MonoBehaviour {
	public UISprite Bg;
	public UISprite Frame;
	public UITexture MainIcon;
	public UIButton Btn;
	public GameObject TickIcon;
	
	public UILabel RankLabel;
	
	public GameObject Block;
	
	bool UsingTick = false;
	
	public Card m_card;
	
	private string nameTemp;
	private string iconNameTemp;
	private bool _getError = false;
	/// <summary>
	/// Number of reload attempts left after a failed icon load.
	/// </summary>
	private int _timeRetry = 3;	
	
	public void SetCardInfo(Card card,bool usingTick = false)
	{
		m_card = card;
		Frame.spriteName = RankSprieNameGenerater(card);
		Bg.spriteName = RankBgSprieNameGenerater(card);
		RankLabel.text = CommonData.Instance.TranslatedString(5000214)+card.Level.ToString();
		_GetCardIconAsset(card.Info.Appearance.HeadIcon);
		UsingTick = usingTick;
		if(UsingTick)
			EventDelegate.Add(Btn.onClick,
			                  () => {
				TickIcon.SetActive(!TickIcon.activeSelf);
			});
	}
	
	public string RankSprieNameGenerater(Card card)
	{
		return GameSettings.Instance.QualityFrameIcon(card.Info.QualityValue);
	}
	
	public string RankBgSprieNameGenerater(Card card)
	{
		if(card.Info.Type == CardType.Equipment)
			return GameSettings.Instance.QualityBackground(card.Info.QualityValue);
		
		// Only equipment cards get a background sprite; other types clear it.
		return string.Empty;
	}

	#region Card HeadIcon logic
	private void _GetCardIconAsset(string iconName)
	{

		string _prefabPath = "Texture/Icon/"; 
		iconNameTemp = iconName;
		nameTemp = _prefabPath + iconName;

		//build load request
		ABAssetModel.Listener loadOrder = new ABAssetModel.Listener();
		loadOrder.onLoadComplete = new ABAssetModel.Listener.FnCompleteHandler(_LoadIconTextureComplete);
		loadOrder.onLoadError = new ABAssetModel.Listener.FnErrorHandler(_LoadIconTextureError);

		//config load requsets
		List<string> nameList = new List<string>();
		nameList.Add(nameTemp);
		CardButton.AssetModel.InceptTask(nameList, loadOrder , false);
	}
	
	private void _LoadIconTextureComplete(int index)
	{
		// Only the error handler assigns _getError. After any failure, each later completion
		// therefore issues another request until _timeRetry counts down from 3 to 0, and only then
		// is the asset read.
		if (_getError && _timeRetry>0)
		{
			_timeRetry--;
			_GetCardIconAsset(iconNameTemp);
		}
		else {
			object asset = CardButton.AssetModel.GetAsset(nameTemp);
			_OnCardIconGet(asset);
		}
	}
	
	private void _LoadIconTextureError(int index, string error)
	{
		_getError = true;
		Debug.LogWarning(nameTemp + "is Load error :"+error);
	}
	
	private void _OnCardIconGet(object asset)
	{
		Texture icon = asset as Texture;
		if (MainIcon != null)
		{
			MainIcon.mainTexture = icon;
			// A missing texture is still assigned, so MainIcon ends up blank.
			if(icon == null)
			{
				Debug.Log("Texture is NULL");
			}
		}
	}
	#endregion
}
