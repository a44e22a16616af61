/*
 * Lays out a backdrop sized to the game screen, then fills a card button and a label with the
 * first card of the player's current deck and the player's name.
 */
using UnityEngine;
using Game;

public class BackPosition : MonoBehaviour {

    public GameObject topsprite;
    public GameObject downsprite;
    public GameObject rightsprite;
    public GameObject leftsprite;
    public GameObject logo;
    public GameObject PlayerCard;

    public CardButton cardbutton;
    public UILabel name;

    /// <summary>
    /// Example: a 1280x720 screen puts the logo at (620, -390) and PlayerCard at (-560, -310); both
    /// are then hidden. The current deck must hold at least one card.
    /// </summary>
    public void Show()
    {
        topsprite.GetComponent<UISprite>().width = (int)Main.Instance.GetGameeScreenSize().x;
        topsprite.GetComponent<UISprite>().height = (int)Main.Instance.GetGameeScreenSize().y;
        logo.transform.localPosition = new Vector3((int)Main.Instance.GetGameeScreenSize().x / 2-20, -(int)Main.Instance.GetGameeScreenSize().y / 2-30, 0);
        PlayerCard.transform.localPosition = new Vector3(-(int)Main.Instance.GetGameeScreenSize().x / 2+80, -(int)Main.Instance.GetGameeScreenSize().y / 2+50, 0);

        CardButton.Property property = new CardButton.Property();
        property.card = GameApp.Instance.SelfData.CardGroupDataList[GameApp.Instance.SelfData.CurrentGroupID][0];
        property.enableState = CardEnable.Normal;
        property.isUsing = false;
        property.sortType = SortType.Rank;
        property.isLockShow = false;

        cardbutton.ShowCardButton(property, false);
        name.text = GameApp.Instance.SelfData.Name;
        logo.SetActive(false);
        PlayerCard.SetActive(false);

    }
		
	void Update () {
	}
}
