/*
 * Edits the guild's join settings: a minimum level plus one of three join modes. init translates
 * the labels, wires the three mode buttons and fills the level input from guild data. It then
 * replays the stored mode through the matching click handler, so the tick, gType and
 * NewAddRestriction agree from the start. A coroutine copies the typed level into guild data each
 * frame. Nothing is sent until the object is destroyed, when OnDestroy submits the level and gType
 * together.
 */
using UnityEngine;
using System.Collections;
using Game;
using System.Collections.Generic;

public class GuildApplicationLimitBox : MonoBehaviour
{
    public UILabel TitleLabel;
    public UILabel LimitLevelLabel;
    public UILabel LimitTypeLabel;
    public UILabel NoLimitLabel;
    public UILabel CheckLimitLabel;
    public UILabel CloseLabel;

    public GameObject NoLimitTickSprite;
    public GameObject CheckLimitTickSprite;
    public GameObject CloseTickSprite;

    public UIInput LimitLevelInput;

    public UIButton NoLimitBtn;
    public UIButton CheckLimitBtn;
    public UIButton CloseBtn;

    /// <summary>
    /// Default mode. It stays in effect if the stored NewAddRestriction is not 0, 1 or 2; in that
    /// case no tick is shown and ManagerCheck is what OnDestroy sends.
    /// </summary>
    GuildNewAddType gType = GuildNewAddType.ManagerCheck;

    public void init()
    {
        TitleLabel.text = CommonData.Instance.TranslatedString(5061063);
        LimitLevelLabel.text = CommonData.Instance.TranslatedString(5061064);
        LimitTypeLabel.text = CommonData.Instance.TranslatedString(5061065);
        NoLimitLabel.text = CommonData.Instance.TranslatedString(5061066);
        CheckLimitLabel.text = CommonData.Instance.TranslatedString(5061067);
        CloseLabel.text = CommonData.Instance.TranslatedString(5061068);

        EventDelegate.Add(NoLimitBtn.onClick, OnNoLimitBtnClick);
        EventDelegate.Add(CheckLimitBtn.onClick, OnCheckLimitBtnClick);
        EventDelegate.Add(CloseBtn.onClick, OnCloseBtnClick);

        // The input starts with the stored level, so closing without typing resubmits the current
        // value.
        LimitLevelInput.label.text = GameApp.Instance.SelfData.GuildData.LvRestriction.ToString();

        // Stored codes map 0 to NoRestriction, 1 to ManagerCheck and 2 to NotOpen, the same pairs
        // the click handlers write.
        if (GameApp.Instance.SelfData.GuildData.NewAddRestriction == 0)
        {
            OnNoLimitBtnClick();
        }
        else if (GameApp.Instance.SelfData.GuildData.NewAddRestriction == 1)
        {
            OnCheckLimitBtnClick();
        }
        else if (GameApp.Instance.SelfData.GuildData.NewAddRestriction == 2)
        {
            OnCloseBtnClick();
        }

        // Started by name because StopCoroutine with a string only stops coroutines that were
        // started by that same string.
        StartCoroutine("UpdateSetLevel");
    }

    /// <summary>
    /// Copies the typed level into guild data every frame while the box lives; a field that does
    /// not parse (empty or non-numeric) is skipped.
    /// </summary>
    IEnumerator UpdateSetLevel()
    {
        while (true)
        {
            int level;
            if (LimitLevelInput != null && int.TryParse(LimitLevelInput.label.text, out level))
            {
                GameApp.Instance.SelfData.GuildData.LvRestriction = level;
            }
            yield return null;
        }
    }

    public void OnNoLimitBtnClick()
    {
        // The enum and the numeric code must change together: gType is what the server request
        // carries, and NewAddRestriction is what init reads back.
        gType = GuildNewAddType.NoRestriction;

        GameApp.Instance.SelfData.GuildData.NewAddRestriction = 0;

        HideAllTick();
        NoLimitTickSprite.SetActive(true);
    }

    public void OnCheckLimitBtnClick()
    {
        gType = GuildNewAddType.ManagerCheck;

        GameApp.Instance.SelfData.GuildData.NewAddRestriction = 1;

        HideAllTick();
        CheckLimitTickSprite.SetActive(true);
    }

    public void OnCloseBtnClick()
    {
        gType = GuildNewAddType.NotOpen;

        GameApp.Instance.SelfData.GuildData.NewAddRestriction = 2;

        HideAllTick();
        CloseTickSprite.SetActive(true);
    }

    /// <summary>
    /// Clears all three ticks so each click handler can then light exactly one.
    /// </summary>
    public void HideAllTick()
    {
        NoLimitTickSprite.SetActive(false);
        CheckLimitTickSprite.SetActive(false);
        CloseTickSprite.SetActive(false);
    }

    void OnDestroy()
    {
        StopCoroutine("UpdateSetLevel");

        // Sets an empty listener before the request below, so the server's reply is dropped rather
        // than sent to whatever handler was set before.
        GameApp.Instance.MsgHandler.Listener.OnSetNewAddRestriction = delegate(WebMsg msg)
            {
            };
        // The only point where settings reach the server, so closing the box is what saves them;
        // a level field that does not parse falls back to the level last stored in guild data.
        int level;
        if (!int.TryParse(LimitLevelInput.label.text, out level))
            level = GameApp.Instance.SelfData.GuildData.LvRestriction;
        GameApp.Instance.MsgHandler.SetNewAddRestriction(level, gType);

    }
}
