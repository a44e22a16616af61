/*
 * Displays an opponent's card lineup with total and per-card power, and closes itself by shrinking
 * and destroying its object. Show places one non-clickable card button per non-null card at the
 * matching slot in cardspos. It writes that card's power, computed with saintlevel, into powers at
 * the same index, so both lists need at least as many entries as generalcards. Null cards leave
 * their slot and label untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class OpponentObj : MonoBehaviour {

    public GameObject cardbuttonpref;
    public UILabel title;
    public UILabel totlePower;
    public List<UILabel> powers;


    public List<GameObject> cardspos;
    public GameObject BackBtn;

    public void Show(int power, int saintlevel, List<Card> generalcards)
    {

       
        
        title.text = CommonData.Instance.TranslatedString(5066022);
        totlePower.text = CommonData.Instance.TranslatedString(5066030) + " : " + power.ToString();
        for (int i = 0; i < generalcards.Count; ++i)
        {
            if (generalcards[i] != null)
            {
                GameObject cardobj = NGUITools.AddChild(this.gameObject, cardbuttonpref);
                CardButton cardbutton = cardobj.GetComponent<CardButton>();
                CardButton.Property cardp = new CardButton.Property();
                cardp.card = generalcards[i];
                cardp.enableState = CardEnable.Normal;
                cardp.isUsing = false;
                cardp.sortType = SortType.Rank;
                cardp.isLockShow = false;
                cardbutton.ShowCardButton(cardp, false);
                cardbutton.EnableSurpassPoint(false);
                
                cardobj.transform.localPosition = cardspos[i].transform.localPosition;

                // Disabling the collider makes the card buttons display-only.
                cardobj.GetComponent<BoxCollider>().enabled = false;
                powers[i].text = CommonData.Instance.TranslatedString(5000958)+" : "+ FightingFormula.CardPower(generalcards[i], saintlevel);
            }
        }


        // Clearing onClick first keeps a single BackClick handler when Show is called again.
        MainUIGeneral.AddUIButtonSoundPlayer(BackBtn.gameObject, MainUIGeneral.SoundAgree);
        UIButton btn = BackBtn.GetComponent<UIButton>();
        btn.onClick.Clear();
        EventDelegate.Add(btn.onClick, BackClick);

    }

    /// <summary>
    /// Clears the shared opponent album list, then shrinks over 0.2 s. Finish is made the only
    /// onFinished callback, so the object is destroyed after the shrink.
    /// </summary>
    void BackClick()
    {
        Pvp.RackBattleOpponentCardAlbums.Clear();
        TweenScale.Begin(this.gameObject, 0.2f, Vector3.zero);
        TweenScale scale = this.gameObject.GetComponent<TweenScale>();
        scale.onFinished.Clear();
        EventDelegate.Add(scale.onFinished, Finish);
    }
    void Finish()
    {
        Destroy(this.gameObject);
    }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
