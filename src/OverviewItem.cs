/*
 * A group summary row: setting CardGroup activates it, shows the group's title sprite and fills
 * held/total counts from card, so card must be filled first.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;


public class OverviewItem : MonoBehaviour
{
    public UISprite TitleName; //光环名称
    public UILabel Have; // 持有数量
    public UILabel Total; // 总量
    public int haveCard;
    public int totalCard = 0;

    int cardGroup = 0;
    public List<Card> card = new List<Card>(); //表示同一个組所抽到的卡牌
    public int CardGroup 
    {
        get { return cardGroup; }
        set
        {      
            cardGroup = value;
            gameObject.SetActive(true);
            UIAtlas cardAtlas = CommonData.Instance.AtlasLanguage("Name");
            TitleName.atlas = cardAtlas;
            int Ten = 0;
            int One = 0;
            // The group's two digits pick the sprite: 7 gives "kf_title_p07", and 23 gives
            // "kf_title_p23".
            Ten = cardGroup / 10;
            One = cardGroup % 10;
            TitleName.spriteName = string.Format("kf_title_p{0}{1}", Ten, One);
            TitleName.MakePixelPerfect();
            // Cards with ID "-1" count toward the total but not as held, so 5 cards including 2
            // such cards give "3/5".
            int havecard = 0;
            foreach (Card con in card)
            {
                if (con.ID != "-1")
                {
                    havecard++;
                }
            }
            Have.text = CommonData.Instance.TranslatedString(5030007);
            Total.text = havecard + "/" + card.Count;
        }
    }
    void Start()
    {

    }

    void Update()
    {

    }
}
