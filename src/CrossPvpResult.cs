/*
 * Shows the end-of-battle state of a cross-server PvP match: an HP bar, an HP percentage and a
 * card button for each of six player and six opponent characters. SetResult gathers the three main
 * and three alternate characters on each side from the main controller. It sorts each side by
 * monster id and fills slot i from the i-th sorted entry. It then schedules ShowTween half a
 * second later to slide the panel in. Nothing happens unless Pvp.IsCrossPvp is set.
 */
using UnityEngine;
using System.Collections.Generic;
public class CrossPvpResult : MonoBehaviour
{
    [SerializeField]
    private UISlider[] playerHPSlider;
    [SerializeField]
    private UISlider[] enemyHPSlider;
    [SerializeField]
    private UILabel[] playerHPStatus;
    [SerializeField]
    private UILabel[] enemyHPStatus;
    [SerializeField]
    private GameObject[] playerTeam;
    [SerializeField]
    private GameObject[] enemyTeam;
    [SerializeField]
    private UILabel titleLable;
    [SerializeField]
    private TweenPosition[] fadeInObj;

    public void SetResult()
    {
        if (Pvp.IsCrossPvp)
        {
            List<CharacterAttribute> opp = new List<CharacterAttribute>();
            List<CharacterAttribute> player = new List<CharacterAttribute>();
            // The opponent list takes the three front opponents and then the three alternates,
            // giving six entries; the player list below is built the same way.
            opp.Add(TELRIRELMainController.Instance.pvpOpponents[0].GetComponent<CharacterAttribute>());
            opp.Add(TELRIRELMainController.Instance.pvpOpponents[1].GetComponent<CharacterAttribute>());
            opp.Add(TELRIRELMainController.Instance.pvpOpponents[2].GetComponent<CharacterAttribute>());

            opp.Add(TELRIRELMainController.Instance.pvpAlterOpponents[0].GetComponent<CharacterAttribute>());
            opp.Add(TELRIRELMainController.Instance.pvpAlterOpponents[1].GetComponent<CharacterAttribute>());
            opp.Add(TELRIRELMainController.Instance.pvpAlterOpponents[2].GetComponent<CharacterAttribute>());

            player.Add(TELRIRELMainController.Instance.MainPCAttr);
            player.Add(TELRIRELMainController.Instance.SndPCAttr);
            player.Add(TELRIRELMainController.Instance.TrdPCAttr);

            player.Add(TELRIRELMainController.Instance.GetAlterPlayerAttr(0));
            player.Add(TELRIRELMainController.Instance.GetAlterPlayerAttr(1));
            player.Add(TELRIRELMainController.Instance.GetAlterPlayerAttr(2));

            // Sorting both sides by monster id fixes the row order of the HP display, whatever
            // order the controller stores them in.
            opp.Sort((x, y) => MonsterIdSort(x, y));
            player.Sort((x, y) => MonsterIdSort(x, y));
            // The count of six is fixed, so every slider array, status label array and team array
            // must hold at least six entries.
            for(int i = 0; i < 6; ++i)
            {
                // Example: HP 350 of MaxHP 1000 gives 0.35 and "35%". The int cast truncates, so
                // 0.999 shows "99%".
                float enemyHp = opp[i].HP / (float)opp[i].MaxHP;
                enemyHPSlider[i].value = enemyHp;
                enemyHPStatus[i].text = string.Format("{0}%", (int)(enemyHp * 100f));
                float playerHp = player[i].HP / (float)player[i].MaxHP;
                playerHPSlider[i].value = playerHp;
                playerHPStatus[i].text = string.Format("{0}%", (int)(playerHp * 100f));
                // The card shown comes from the battle data at index i. Its dead state comes from
                // whether the sorted attribute at index i has zero HP.
                SetCardButton(true, i, TELRIRELMainController.Instance.BattleData.Characters[i], player[i].HP == 0 ? true : false);
                SetCardButton(false, i, TELRIRELMainController.Instance.pvpBattleData.Characters[i], opp[i].HP == 0 ? true : false);
            }
            // Invoke finds ShowTween by its name, so renaming that method stops the tween from
            // running.
            Invoke("ShowTween", 0.5f);
        }
    }

    private void SetCardButton(bool isPlayer, int index, Game.Card card, bool isDead)
    {
        if (card == null)
            return;
        GameObject imageParent = isPlayer ? playerTeam[index] : enemyTeam[index];
        // Each call adds a new child under the slot's parent object.
        GameObject go = NGUITools.AddChild(imageParent, Resources.Load("UILocal/Prefabs/CardButton") as GameObject);
        go.transform.localPosition = new Vector3(0f, 2.5f, 0);
        CardButton c = go.GetComponent<CardButton>();
        if (c == null)
            return;
        CardButton.Property p = new CardButton.Property();
        p.card = card;
        // Characters with zero HP are drawn with the Dead enable state; all others are drawn as
        // Normal.
        p.enableState = isDead ? CardEnable.Dead : CardEnable.Normal;
        p.sortType = SortType.Camp;
        p.isUsing = false;
        p.isLockShow = false;
        p.isBottomShow = false;
        c.ShowCardButton(p);
        c.cardLV.gameObject.SetActive(true);
        c.cardLVBackGround.gameObject.SetActive(true);
        // Disabling the button and its collider makes the card display-only.
        c.GetComponent<UIButton>().enabled = false;
        c.GetComponent<BoxCollider>().enabled = false;
    }

    private int MonsterIdSort(CharacterAttribute x , CharacterAttribute y)
    {
        // Subtracting the ids gives ascending order by _iMonserID, and equal ids compare as 0.
        return (x._iMonserID - y._iMonserID);
    }

    private void ShowTween()
    {
        for (int i = 0; i < fadeInObj.Length; ++i)
        {
            // Enabling the tween before PlayForward lets it run even if it starts disabled.
            fadeInObj[i].enabled = true;
            fadeInObj[i].PlayForward();
        }
    }
}
