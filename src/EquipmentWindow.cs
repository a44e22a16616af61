/*
 * Shows one equipped weapon card of a character in a popup, with its stats, description and both
 * card buttons, and lets the player close it, swap the weapon or open the upgrade page.
 * SetEquipmentCardData must run before the change or upgrade clicks, since it sets the page
 * manager, the cards and the slot index those handlers use. The close and hide callbacks are
 * static, so they are shared across instances. Each button action ends by destroying the window.
 */
using System;
using UnityEngine;

public class EquipmentWindow : MonoBehaviour
{
	
	void Start ()
	{
        // The Lock overlay is shown when the player's level is below EquipUpLevel, the same
        // threshold OnUpgradeClick checks; nothing here hides it again.
        if(Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipUpLevel)
        {
            Lock.SetActive(true);
        }

	    
	}
	
	void Update ()
	{
	    
	}

    /// <summary>
    /// Static fields belong to the class, so a later SetDelegate call on any window replaces these
    /// callbacks for every open window.
    /// </summary>
    private static Action Close;
    private static Action FakeHideing;
    public UILabel EquipmentName;
    public UILabel Hp;
    public UILabel Sp;
    public UILabel Power;
    public UILabel Skill;
    public UILabel Tip;
    public CardButton WeaponCardButton;
    public CardButton CharacterCardButton;
    public GameObject Lock;

    public void SetDelegate(Action closeDelegate,Action fakeHideingDelegate)
    {
        Close = closeDelegate;
        FakeHideing = fakeHideingDelegate;
    }


    public void OnCloseClick()
    {
        if (Close != null)
        {
            Close();
        }
        GameObject.Destroy(gameObject);
    }





    private UIPageManager PageManager;
    private Game.Card WeaponCard;
    private Game.Card CharacterCard;
    /// <summary>
    /// Stays -1 until SetEquipmentCardData runs; it is the slot in the character's EquipmentList
    /// that is handed on to ReplaceWeaponPage.
    /// </summary>
    private int equipmentIndex = -1;
    public void SetEquipmentCardData(Game.Card card,int index,UIPageManager manager)
    {
        PageManager = manager;
        equipmentIndex = index;
        CharacterCard = card;
        // EquipmentList holds keys into the player's CardAlbum, so the weapon is found by the key
        // stored at index; for example, index 1 with EquipmentList[1] = k reads CardAlbum[k].
        WeaponCard = Game.GameApp.Instance.SelfData.CardAlbum[card.EquipmentList[index]] ;
        EquipmentName.text = WeaponCard.Info.Name;
        Hp.text = WeaponCard.HealthPoint.ToString();
        Sp.text = WeaponCard.SKillPoint.ToString();
        Power.text = WeaponCard.AttackValue.ToString();
        Skill.text = WeaponCard.IntPoint.ToString();
        Game.SkillLvInfo skillLvInfo = CommonData.Instance.SkillLvTable.GetLvInfo(WeaponCard.Info.m_SkillIDs[1], WeaponCard.Info.m_SkillLvs[1]);
        // The description comes from the appearance table entry for the weapon's info ID, whose
        // Introduction value is passed through TranslatedString.
        Tip.text = CommonData.Instance.TranslatedString(CommonData.Instance.CardAppearanceTable.Data[WeaponCard.Info.ID].Introduction);
        SetCardButton(WeaponCardButton,WeaponCard);
        SetCardButton(CharacterCardButton,card);
    }

    public void OnChangeClick()
    {
		// The page push, the hide callback and the destroy all run together inside a callback that
		// CDaemon invokes ten frames later, not at click time.
		CDaemon.CallAfterFrames(10,delegate() {
			
			ReplaceWeaponPage replaceWeaponPage = PageManager.PushPage("ReplaceWeaponPage").GetComponent<ReplaceWeaponPage>();
			replaceWeaponPage.PassShowData(CharacterCard,equipmentIndex);
			if (FakeHideing != null)
			{
				FakeHideing();
			}
			GameObject.Destroy(gameObject);
		});
    }

    public void OnUpgradeClick()
    {
        // Below the required level, a message box shows the translated text with "<$t>" replaced
        // by EquipUpLevel, and the window stays open.
        if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.EquipUpLevel)
        {
            UIMessageBoxInfo info = new UIMessageBoxInfo();
            info.title = CommonData.Instance.TranslatedString(5000031);
            info.infomation = CommonData.Instance.TranslatedString(5063124).Replace("<$t>", CommonData.Instance.GameSettings.EquipUpLevel.ToString());
            info.okString = CommonData.Instance.TranslatedString(5000014);
            UIMessageBox.Show(info, gameObject, new Action[] { null });
            return;
        }
        // Otherwise StrengthenPage is pushed through Main.Instance.PageManager, not the manager
        // passed to SetEquipmentCardData, and receives the weapon card before this window is
        // destroyed.
        CourseManager.Instance.NextStepForSendMessage();
        FakeHideing();
        UIPageManager.UIPage page = Main.Instance.PageManager.PushPage("StrengthenPage");
        page.GetComponent<StrengthenPage>().DataCard = WeaponCard;
        GameObject.Destroy(gameObject);
    }


    private void SetCardButton(CardButton cmpCardButton,Game.Card card)
    {
        CardButton.Property property = new CardButton.Property();
        // Each call sets the isLongPress flag on the shared Main instance and draws the card with
        // rank sorting and no lock, amount or surpass markers.
        Main.Instance.isLongPress = true;
        property.card = card;
        property.enableState = CardEnable.Normal;
        property.isUsing = false;
        property.sortType = SortType.Rank;
        property.isLockShow = false;
        property.isAmountShow = false;
        cmpCardButton.ShowCardButton(property, false);
        cmpCardButton.EnableSurpassPoint(false);
    }

    
}
