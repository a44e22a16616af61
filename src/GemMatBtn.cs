/*
 * Displays one material card as a button with a frame, background, icon and amount, and counts how
 * many copies the player has chosen to use. SetCardInfo sets the sprites and amount label and
 * resets the count to zero. It shows the fragment marker only for usage values 900007 and 900009.
 * The icon loads asynchronously through CardButton.AssetModel: the error callback sets a flag, and
 * the completion callback either retries the request or assigns the texture. OnMatBtnClick and
 * OnDeleteBtnClick step the count between 0 and the card's Amount. CanAddExp reports whether more
 * copies can be added, and OnPress exposes the press state.
 */
#define __ENABLE_PLATFORM_APPSTORE__
using UnityEngine;

public class GemMatBtn : MonoBehaviour 
{
    /// <summary>
    /// 排放順序1.Frame 2.Bg 3.MainIcon 4.Fg 
    /// </summary>
    public UISprite Bg;
    public UISprite Fg;
    public UISprite Frame;
	public UITexture MainIcon;
	public UIButton Btn;
	public UILabel AmountLabel;
	public UIButton DeleteBtn;

    public UITexture Frgamet;

	public Game.Card m_card;
	public bool	_isPressing = false;

	private int _useAmount;
	private string nameTemp;
	private bool  _getError = false;
	private int  _timeRetry = 3;

	public void SetCardInfo(Game.Card card)
	{
		m_card = card;
        Frame.spriteName = this.RankSprieNameGenerater(card);
        Bg.spriteName = this.RankBgSprieNameGenerater(card);
		AmountLabel.text = card.Amount.ToString();
		_GetCardIconAsset(card.Info.Appearance.HeadIcon);
		if(DeleteBtn != null)
			DeleteBtn.gameObject.SetActive(false);
		_useAmount = 0;
        if (card.Info.Usage == 900007 || card.Info.Usage == 900009)
        {
            Frgamet.gameObject.SetActive(true);
        }
        else
        {
            Frgamet.gameObject.SetActive(false);
        }
	}

    public string RankSprieNameGenerater(Game.Card card)
    {
        return GameSettings.Instance.QualityFrameIcon(card.Info.QualityValue);
    }

    /// <summary>
    /// Equipment and general cards use their quality background; fragment cards also activate Fg
    /// and use QualityBackground(21); other types get an empty name.
    /// </summary>
    public string RankBgSprieNameGenerater(Game.Card card)
    {
        if (card.Info.Type == Game.CardType.Equipment || card.Info.Type == Game.CardType.General)
        {
            return GameSettings.Instance.QualityBackground(card.Info.QualityValue);
        }
        else if (card.Info.Type == Game.CardType.Fragment) 
        {
            Fg.gameObject.SetActive(true);
            return GameSettings.Instance.QualityBackground(21);
        }
        return string.Empty;
    }

	private void _GetCardIconAsset(string iconName)
	{
		string tPathHeader = "Texture/Icon/";
		nameTemp = tPathHeader + iconName;
		ABAssetModel.Listener tListener = new ABAssetModel.Listener();
		tListener.onLoadComplete = _LoadIconTextureComplete;
		tListener.onLoadError = _LoadIconTextureError;
		System.Collections.Generic.List<string> tNameList = new System.Collections.Generic.List<string>();
		tNameList.Add(nameTemp);
		CardButton.AssetModel.InceptTask(tNameList, tListener, false);
	}
	
	private void _LoadIconTextureComplete(int index)
	{
		// A reported error triggers a new request for the same icon, stripping the path prefix
		// because _GetCardIconAsset adds it back; _timeRetry is only decremented, so a button
		// retries at most three times, then passes on whatever GetAsset returns.
		if(_getError == true && _timeRetry > 0)
		{
			--_timeRetry;
			_getError = false;
			this._GetCardIconAsset(nameTemp.Substring("Texture/Icon/".Length));
			return;
		}
		this._OnCardIconGet(CardButton.AssetModel.GetAsset(nameTemp));
	}
	
	private void _LoadIconTextureError(int index, string error)
	{
		_getError = true;
		Debug.LogWarning(nameTemp + "is Load error :"+error);
	}

	private void _OnCardIconGet(object asset)
	{
		Texture tTexture = asset as Texture;
		if(this.MainIcon != null)
		{
			this.MainIcon.mainTexture = tTexture;
			if(tTexture == null)
			{
				Debug.Log("Texture is NULL");
			}
		}
	}

	public void OnMatBtnClick()
	{
		// Counts up to the card's Amount: with 3 owned, clicks show 1/3, 2/3, 3/3 and further
		// clicks are ignored.
		if(_useAmount >= m_card.Amount)
			return;
		if(DeleteBtn != null)
			DeleteBtn.gameObject.SetActive(true);
		++_useAmount;
		AmountLabel.text = _useAmount.ToString() + "/" + m_card.Amount.ToString();
	}
	
	public void OnDeleteBtnClick()
	{
		if(_useAmount <= 0)
			return;
		--_useAmount;
		// Returning to 0 restores the plain total and hides the delete button.
		if(_useAmount == 0)
		{
			AmountLabel.text = m_card.Amount.ToString();
			DeleteBtn.gameObject.SetActive(false);
		}
		else
			AmountLabel.text = _useAmount.ToString() + "/" + m_card.Amount.ToString();
	}

	public bool CanAddExp()
	{
		// True while fewer copies are chosen than the card's Amount.
		return _useAmount < m_card.Amount;
	}

	void OnPress (bool isPress)
	{
		_isPressing = isPress;
	}
}
