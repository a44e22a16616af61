/*
 * Builds the dialog from a prefab under parent, fills its grid with one button per non-null card,
 * and wires the OK button to the stored callback. Show sets _onOK and gachaType before ShowCards
 * runs. Long presses on the card buttons are sent to caller, not to the dialog, so caller must
 * have an OnCardButtonLongPress method to receive them.
 */
using System;
using UnityEngine;
using Game;

/// <summary>
/// Dialog listing the cards just received, one card button each, with an OK button. OK runs the
/// caller's callback; the caller closes (destroys) the dialog. A long press on a card goes to the
/// caller's OnCardButtonLongPress.
/// </summary>
public class ReceiveCardDialog : MonoBehaviour
{
    public GameObject cardButtonPrefab;
    public UIGrid cardGrid;
    public GameObject okButton;

    /// <summary>
    /// Where the cards came from.
    /// </summary>
    public GachaType gachaType;

    private Action _onOK;

    public static ReceiveCardDialog Show(GameObject caller, GameObject parent, Card[] cards, Action onOK, GachaType type)
    {
        // The prefab is loaded from Resources on every call and placed at the parent's origin,
        // with a z offset of -50.
        GameObject go = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/ReceiveCardDialog") as GameObject);
        go.transform.localPosition = new Vector3(0f, 0f, -50f);
        ReceiveCardDialog dialog = go.GetComponent<ReceiveCardDialog>();
        dialog._onOK = onOK;
        dialog.gachaType = type;
        dialog.ShowCards(caller, cards);
        MainUIGeneral.AddUIButtonMessage(dialog.okButton, go, "OnOKClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddUIButtonSoundPlayer(dialog.okButton, MainUIGeneral.SoundAgree);
        MainUIGeneral.AddDoubleClickPreventer(dialog.okButton);
        return dialog;
    }

    private void ShowCards(GameObject caller, Card[] cards)
    {
        // With no cards, prefab or grid, the dialog still opens empty, and its OK button still
        // works.
        if (cards == null || cardButtonPrefab == null || cardGrid == null)
        {
            return;
        }
        foreach (Card card in cards)
        {
            // Null entries are skipped, so the grid can hold fewer buttons than the array has
            // entries.
            if (card == null)
            {
                continue;
            }
            GameObject go = NGUITools.AddChild(cardGrid.gameObject, cardButtonPrefab);
            CardButton cb = go.GetComponent<CardButton>();
            CardButton.Property property = new CardButton.Property();
            property.card = card;
            property.enableState = CardEnable.Normal;
            property.isUsing = false;
            property.sortType = SortType.Rank;
            property.isLockShow = false;
            cb.ShowCardButton(property, false);
            cb.dontAddCardButtonEvent = true;
            UIButtonMessageEx msg = go.AddComponent<UIButtonMessageEx>();
            // The message fires on release and is dropped when the press turns into a drag; the
            // hold that counts as a long press is 0.3 seconds.
            msg.trigger = UIButtonMessageEx.Trigger.OnRelease;
            msg.cancelPressWhenDragging = true;
            msg.target = caller;
            msg.longPressDuration = 0.3f;
            msg.functionName = "OnCardButtonLongPress";
        }
        // Asks the grid to lay out the new buttons.
        cardGrid.repositionNow = true;
    }

    private void OnOKClick(GameObject go)
    {
        // With no callback, OK does nothing and the dialog stays open.
        if (_onOK != null)
        {
            _onOK();
        }
    }
}
