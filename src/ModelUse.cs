/*
 * Drives a character model in the UI. On start, it sets the first child's animation clip to a
 * random start time. A click makes the attached UICharacter attack and play its main-page talk. A
 * long press opens a card info page for the assigned card, gated by shared flags on SelfData.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelUse : MonoBehaviour
{

    public Game.Card card;
    bool isDrag = false;
    // Use this for initialization
    void Start()
    {
        
        GameObject obj = transform.GetChild(0).gameObject;
        // Gives each model a random start time between 0 and 1 in its clip; child 0 must have an
        // animation with a clip.
        obj.animation[obj.animation.clip.name].time = UnityEngine.Random.Range(0.0f, 1.0f);
    }
    public void OnBtnClicked()
    {
        // Nothing happens on click if no UICharacter is attached.
        if (gameObject.GetComponent<UICharacter>())
        {
            gameObject.GetComponent<UICharacter>().Attack(5);
            TalkShowSystem.Instance.PlayTalkShow(gameObject.GetComponent<UICharacter>().id, TalkShow.Type.MainPage);
        }


    }

    public void OnCardButtonLongPress()
    {
        // Ignored while a page change or another click is in progress; IsClickBtn is set first so
        // repeat presses return early.
        if (!Game.GameApp.Instance.SelfData.OnChangePage && !Game.GameApp.Instance.SelfData.IsClickBtn)
        {
            Game.GameApp.Instance.SelfData.IsClickBtn = true;
            if (!Game.GameApp.Instance.SelfData.IsLongClickBtn)
            {
                Game.GameApp.Instance.SelfData.IsLongClickBtn = true;
                Main.Instance.BtnLongClickCD();
                Main.Instance.BtnClickCD();
                GameAudioManager.PlaySound(MainUIGeneral.SoundSgear);
                Main.Instance.topFrame.PushTopObj();
                // Pops the stack down to index 0 so the info page opens over the base page.
                Main.Instance.PageManager.PopPagesTo(0);
                UICardInfoPage cardInfoPage = Main.Instance.PageManager.PushPage("UICardInfoPage") as UICardInfoPage;
                // The info page takes a list, so the single card is wrapped in one.
                List<Game.Card> cardList = new List<Game.Card>();
                cardList.Add(card);
                cardInfoPage.SetCardList(cardList);
                cardInfoPage.DisplayCardInfo(card,true,true);
                cardList.Clear();
                cardList = null;
            }
        }
    }
}
