/*
 * Fills one leaderboard row from a Pvp.Player. Assigning BattlePlayer shows or hides the row,
 * writes the name, power and rank labels, spells the rank in up to five digit sprites, and shows
 * the player's first card on a card button. Half a second later, RunChangeCardBtnMessage redirects
 * the card button's click to the parent object, so parent must be set before that delay ends.
 */
using UnityEngine;

public class RankItem : MonoBehaviour
{
    public GameObject CardButtonPref;
    [SerializeField]
    private UILabel playerName;
    [SerializeField]
    private UILabel playerPower;
    [SerializeField]
    private UILabel playerRank;
    [SerializeField]
    private UILabel playerWin;
    [SerializeField]
    private UISprite Rank1;
    [SerializeField]
    private UISprite Rank2;
    [SerializeField]
    private UISprite Rank3;
    [SerializeField]
    private UISprite Rank4;
    [SerializeField]
    private UISprite Rank5;
    [SerializeField]
    private UILabel playerLevel;
    /// <summary>
    /// Also exposed through the Button property.
    /// </summary>
    public UIButton button;
    private CardButton cmpCardButton;
    [SerializeField]
    private UILabel buttonLabel;
    /// <summary>
    /// Object holding the CardButton that shows the player's first card; it is rescaled to 0.8 on
    /// every non-null assignment.
    /// </summary>
    public GameObject CardBtn;

    public UIButton Button
    {
        get { return button; }
        set { button = value; }
    }

    private Pvp.Player battlePlayer;
    public Pvp.Player BattlePlayer
    {
        get { return battlePlayer; }
        set
        {
            battlePlayer = value;
            // Assigning null hides the whole row and leaves the labels as they were.
            if (battlePlayer == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
                playerName.text = battlePlayer.name;
                // Power is the translated caption with the number appended; the rank label gets
                // only a caption, because RankTextureDigits draws the number itself.
                playerPower.text = CommonData.Instance.TranslatedString(5000261) + battlePlayer.power.ToString();
                playerRank.text = CommonData.Instance.TranslatedString(5000258);
                RankTextureDigits(battlePlayer.rank);
                SetupInfo();
                // The win and level labels are hidden for every player set here.
                playerWin.enabled = false;
                playerLevel.enabled = false;
                CardButton cb = CardBtn.GetComponent<CardButton>();
                if (battlePlayer.cards[0] != null)
                {
                    cb.gameObject.SetActive(true);
                    CardButton.Property prop = new CardButton.Property();
                    prop.card = battlePlayer.cards[0];
                    prop.enableState = CardEnable.Normal;
                    prop.isUsing = false;
                    prop.sortType = SortType.Rank;
                    prop.isLockShow = false;
                    cb.ShowCardButton(prop, false);
                }
                else
                {
                    // Without a first card the button is hidden and its surpass marker is switched
                    // off.
                    cb.gameObject.SetActive(false);
                    cb.EnableSurpassPoint(false);
                }

                // Runs 0.5 s later, after ShowCardButton above has set up the button.
                Invoke("RunChangeCardBtnMessage", 0.5f);
                CardBtn.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            }
        }
    }


    /// <summary>
    /// Writes the rank as digit sprite names, with the most significant digit in Rank1, and enables
    /// as many sprites as the rank has digits. For example, 4072 gives Rank1 "4", Rank2 4072 % 1000
    /// / 100 = "0", Rank3 72 / 10 = "7" and Rank4 "2", with Rank5 disabled.
    /// </summary>
    private void RankTextureDigits(int rank)
    {
        // Ranks beyond five digits are shown as 99999; which sprites are enabled is left as the
        // previous call set it.
        if (rank > 99999)
        {
            Rank1.spriteName = Rank2.spriteName = Rank3.spriteName = Rank4.spriteName = Rank5.spriteName = "9";
        }
        else if (rank < 10)
        {
            Rank1.spriteName = (rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = false;
            Rank3.enabled = false;
            Rank4.enabled = false;
            if (Rank5 != null)
            {
                Rank5.enabled = false;
            }
        }
        else if (rank < 100)
        {
            Rank1.spriteName = (rank / 10).ToString();
            Rank2.spriteName = (rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = false;
            Rank4.enabled = false;
            Rank5.enabled = false;
        }
        else if (rank < 1000)
        {
            Rank1.spriteName = (rank / 100).ToString();
            Rank2.spriteName = (rank % 100 / 10).ToString();
            Rank3.spriteName = (rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = false;
            Rank5.enabled = false;
        }
        else if (rank < 10000)
        {
            Rank1.spriteName = (rank / 1000).ToString();
            Rank2.spriteName = (rank % 1000 / 100).ToString();
            Rank3.spriteName = (rank % 1000 % 100 / 10).ToString();
            Rank4.spriteName = (rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = true;
            Rank5.enabled = false;
        }
        else if (rank < 100000)
        {
            Rank1.spriteName = (rank / 10000).ToString();
            Rank2.spriteName = (rank % 10000 / 1000).ToString();
            Rank3.spriteName = (rank % 10000 % 1000 / 100).ToString();
            Rank4.spriteName = (rank % 10000 % 1000 % 100 / 10).ToString();
            Rank5.spriteName = (rank % 10).ToString();
            Rank1.enabled = true;
            Rank2.enabled = true;
            Rank3.enabled = true;
            Rank4.enabled = true;
            Rank5.enabled = true;
        }
    }

    public GameObject parent;

    public void RunChangeCardBtnMessage()
    {
        if (CardBtn != null)
        {
            // Points the card button's click message at OnCardBtnClick on parent.
            CardBtn.GetComponent<CardButton>().ChangeCardButtonMessage(parent, "OnCardBtnClick");
        }
    }

    void Start()
    {
    }

    private void SetupInfo()
    {
        // The button caption comes from the translation table.
        buttonLabel.text = CommonData.Instance.TranslatedString(5120905);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
