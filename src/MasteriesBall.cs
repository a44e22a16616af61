/*
 * Controls one node of the masteries tree. The owner assigns firstID, ballID, page and
 * masteriesBallIDs, then calls init. init works out this node's row and column from firstID's
 * digits and decides which connector sprites leading to neighbour nodes one row away are shown. A
 * click is passed to the page once, guarded by the shared IsClickBtn flag.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
public class MasteriesBall : MonoBehaviour
{
    /// <summary>
    /// starLevel is initialised to 0 and not read anywhere in this class.
    /// </summary>
    private int starLevel = 0;
    public UIButton starBtn;
    public UILabel itemLevel;
    public UITexture icon;
    public UISprite sprite;

    public UISprite leftLine;
    public UISprite leftdownLine;
    public UISprite downLine;
    public UISprite rightdownLine;
    public UISprite rightLine;

    public int row;
    public int column;
    public int ballID;
    public int firstID;
    public MasteriesPage page;
    public List<int> masteriesBallIDs;

    /// <summary>
    /// Sets the player-wide IsClickBtn flag before starting Main.Instance.BtnClickCD, so further
    /// clicks that check the flag are ignored until it is cleared again. The page is told the
    /// node's firstID.
    /// </summary>
    void OnBtnClicked()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            page.OnMasteriesBallClicked(firstID);
        }
    }

    /// <summary>
    /// firstID, ballID and masteriesBallIDs must be set before this runs. row and column are
    /// computed before checkLinked because it reads them. For example, firstID 13200 gives row 3
    /// and column 2.
    /// </summary>
    public void init()
    {
        EventDelegate.Add(starBtn.onClick, OnBtnClicked);
        row = firstID % 10000 / 1000;
        column = (firstID % 1000) / 100;
        checkLinked();
    }

    /// <summary>
    /// Neighbour IDs use a shorter form: the tens digit is the row and the units digit is the
    /// column, so 21 is row 2, column 1. Only neighbours whose row is exactly one less than this
    /// node's are considered. From row 3, column 2, neighbour 21 selects leftdownLine, 22 downLine
    /// and 23 rightdownLine. Lines with no such neighbour keep their prefab state.
    /// </summary>
    private void checkLinked()
    {
        foreach (int e in masteriesBallIDs)
        {
            int Rows = row - ((e % 100) / 10);
            if (Rows == 1)
            {
                int Cols = column - (e % 10);
                switch (Cols)
                {
                    case -1: if (isInSet(e))
                        {
                            rightdownLine.gameObject.SetActive(true);
                            // The connector's sprite depends on this node's own mastery level
                            // under ballID, not on the neighbour's.
                            if (Game.PlayerData.Instance.masteries[ballID] > 0)
                            {
                                rightdownLine.spriteName = "kf_n1_p121";
                            }
                            else
                            {
                                rightdownLine.spriteName = "kf_n1_p122";
                            }
                        }
                        else
                        {
                            rightdownLine.gameObject.SetActive(false);
                        }
                        break;
                    case 0: if (isInSet(e))
                        {
                            downLine.gameObject.SetActive(true);
                            if (Game.PlayerData.Instance.masteries[ballID] > 0)
                            {
                                downLine.spriteName = "kf_n1_p121";
                            }
                            else
                            {
                                downLine.spriteName = "kf_n1_p122";
                            }
                        }
                        else
                        {
                            downLine.gameObject.SetActive(false);
                        }
                        break;
                    case 1: if (isInSet(e))
                        {
                            leftdownLine.gameObject.SetActive(true);
                            if (Game.PlayerData.Instance.masteries[ballID] > 0)
                            {
                                leftdownLine.spriteName = "kf_n1_p121";
                            }
                            else
                            {
                                leftdownLine.spriteName = "kf_n1_p122";
                            }
                        }
                        else
                        {
                            leftdownLine.gameObject.SetActive(false);
                        }
                        break;
                    default: break;
                }
            }
        }
    }

    /// <summary>
    /// The parameter hides the ballID field, so the comparisons use the neighbour ID passed in.
    /// Each Set_ value in this node's table row is divided by 100 to convert it to the short
    /// neighbour-ID form before comparing.
    /// </summary>
    private bool isInSet(int ballID)
    {
        int set01 = CommonData.Instance.MasteriesTable.Data[firstID].Set_01 / 100;
        int set02 = CommonData.Instance.MasteriesTable.Data[firstID].Set_02 / 100;
        int set03 = CommonData.Instance.MasteriesTable.Data[firstID].Set_03 / 100;
        if (set01 == ballID)
        {
            return true;
        }
        if (set02 == ballID)
        {
            return true;
        }
        if (set03 == ballID)
        {
            return true;
        }
        return false;
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
