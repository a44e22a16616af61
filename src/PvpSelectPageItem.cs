/*
 * Fills one list row for a PvP player. Setting PvpPlayer shows or hides the row, writes the name,
 * power and rank labels, and draws the first card in a head icon created on first use, whose sort
 * display follows currentSort.
 */
using UnityEngine;

public class PvpSelectPageItem : MonoBehaviour {
    public PvpSelectPage.Type type;
	
	public Vector3 headIconPosition;
	
    // 介面物件
    public CardButton headIconPrefab;// 卡片
	
    public UILabel  labelTitle;      // 角色卡名稱(暱稱)
    public UILabel  labelTopRight;
    public UILabel  labelBottomLeft;
    public UIImageButton button;     // 整個item

    public UIImageButton acceptButton;
	

    public UILabel labelAccept;

    private Pvp.Player pvpPlayer;
	
    private CardButton headIcon;
	
	public int currentSort = -1;

    public Pvp.Player PvpPlayer
    {
        get
        {
            return pvpPlayer;
        }
        set
        {
            pvpPlayer = value;
            // A null player hides the row and leaves its labels and icon as they were.
            if (pvpPlayer == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
            labelTitle.text = pvpPlayer.name;

			switch (type) {
			case PvpSelectPage.Type.TopList:
			case PvpSelectPage.Type.Opponents:
				this.MakeBattleSelect();
				break;
			}
			
			// The icon is created once per row and reused on later fills, at 0.8 scale.
			if (headIcon == null) {
                headIcon = NGUITools.AddChild(gameObject, headIconPrefab.gameObject).GetComponent<CardButton>();
                headIcon.gameObject.transform.localPosition = headIconPosition;
                headIcon.gameObject.transform.localScale = new Vector3(.8f,.8f,1);
            }
			
			// Sort index 6 is shown as sort type 5 and -1 (never set) as 4, so currentSort 6
			// becomes (SortType)5; the field itself keeps the 5.
			this.currentSort = (this.currentSort == 6)?(5):(this.currentSort);
			
			SortType sortType = (SortType)((this.currentSort == -1)?(4):(this.currentSort));
			
			CardButton.Property p = new CardButton.Property();
			p.card = pvpPlayer.cards[0];
			p.enableState = CardEnable.Normal;
			p.isUsing = false;
			p.sortType = sortType;
			p.isLockShow = false;
			this.headIcon.ShowCardButton(p, false);
        }
    }

	
	void MakeBattleSelect()
	{
		this.labelTopRight.text = pvpPlayer.power.ToString();
		this.labelBottomLeft.text = string.Format(MainUIGeneral.FormatString(5000239), pvpPlayer.rank);
	}
	
    void Start()
    {
        if (labelAccept != null)
        {
            labelAccept.text = CommonData.Instance.TranslatedString(5000262);
        }
    }
	
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
