/*
 * Draws a row of up to five rank icons by cloning a hidden template under a grid object, and moves
 * two side sprites outward as the rank grows. ShowRankBar and ShowNewRankBar follow the same
 * steps: place the side sprites, destroy the icons from the previous call (tracked in _Starts),
 * clone min(rank, 5) new ones, then lay out the grid. ShowNewRankBar also clamps the rank to the
 * player's wake-up star limit, and it destroys the old icons immediately before repositioning at
 * once. DestoryRank clears every grid child, and OnDestroy removes whatever icons are still
 * tracked.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
public class RankBar : MonoBehaviour
{
    public GameObject rankPref;
    public GameObject maxRankPref;
    public GameObject gridBar;
    public GameObject spriteR;
    public GameObject spriteL;
    /// <summary>
    /// Factor applied to the x and y scale of each clone; at 1 the template's scale is kept.
    /// </summary>
    float sizeAdd = 1;

    /// <summary>
    /// Icons created by the latest Show call, kept so the next call can remove exactly those before
    /// adding new ones.
    /// </summary>
    private List<GameObject> _Starts;
    void Start()
    {
        // The template stays hidden in the scene; only its clones are switched on.
        NGUITools.SetActive(rankPref, false);
    }

    public void DestoryRank()
    {
        // Destroy only takes effect at the end of the frame, so childCount and the child indices
        // stay stable and every child is visited.
        for (int i = 0; i < gridBar.transform.childCount; i++)
        {
            if (gridBar.transform.GetChild(i) != null)
            {
                Destroy(gridBar.transform.GetChild(i).gameObject);
            }
        }
    }

    public void ShowRankBar(int rank, int depth = 20)
    {
        if (spriteR != null && spriteL != null)
        {
            // Each rank step pushes the sprites 10 units further out: rank 1 gives ±55, and rank 3
            // gives ±75.
            spriteR.transform.localPosition = new Vector3(55 + (rank - 1) * 10, 0, 0);
            spriteL.transform.localPosition = new Vector3(-55 - (rank - 1) * 10, 0, 0);
        }

        if (rankPref == null || gridBar == null)
        {
            return;
        }

        if (_Starts == null)
        {
            _Starts = new List<GameObject>();
        }
        else if (_Starts.Count > 0)
        {
            foreach (GameObject go in _Starts)
            {
                Destroy(go);
            }
            _Starts.Clear();
        }


        // Only five slots exist; a rank above five reuses them with a second sprite.
        int rankShowCount = rank > 5 ? 5 : rank;
        for (int i = 0; i < rankShowCount; i++)
        {
            GameObject obj = NGUITools.AddChild(gridBar, rankPref);
            // The first rank - 5 slots switch sprite: for rank 7, i = 0 and 1 give 2 and 1 and are
            // swapped, while i = 2..4 keep the template sprite; a rank of 10 or more swaps all
            // five.
            if (rank - 5 - i > 0)
            {
                obj.GetComponent<UISprite>().spriteName = "kf_k01_p15a_r";
            }
            NGUITools.SetActive(obj, true);
            if (obj.GetComponent<UISprite>() != null)
            {
                obj.GetComponent<UISprite>().depth = depth;
                Vector3 showSize = obj.transform.localScale;
                showSize.x = showSize.x * sizeAdd;
                showSize.y = showSize.y * sizeAdd;
                obj.transform.localScale = showSize;
            }
            else if (obj.GetComponent<UITexture>() != null)
            {
                obj.GetComponent<UITexture>().depth = depth;
                Vector3 showSize = obj.transform.localScale;
                showSize.x = showSize.x * sizeAdd;
                showSize.y = showSize.y * sizeAdd;
                obj.transform.localScale = showSize;
            }
            _Starts.Add(obj);
        }
        if (gridBar.GetComponent<UIGridEx>() != null)
        {
            // Sets a flag instead of laying out the grid at once.
            gridBar.GetComponent<UIGridEx>().repositionNow = true;
        }
    }

    public void ShowNewRankBar(int rank, int maxRank, int depth = 20)
    {
        if (rank > GameApp.Instance.SelfData.WakeupStarLimit)
            rank = GameApp.Instance.SelfData.WakeupStarLimit;
        if (maxRank > GameApp.Instance.SelfData.WakeupStarLimit)
            maxRank = GameApp.Instance.SelfData.WakeupStarLimit;

        if (spriteR != null && spriteL != null)
        {
            spriteR.transform.localPosition = new Vector3(55 + (rank - 1) * 10, 0, 0);
            spriteL.transform.localPosition = new Vector3(-55 - (rank - 1) * 10, 0, 0);
        }

        if (rankPref == null || gridBar == null)
        {
            return;
        }

        if (_Starts == null)
        {
            _Starts = new List<GameObject>();
        }
        else if (_Starts.Count > 0)
        {
            foreach (GameObject go in _Starts)
            {
                // Immediate destruction takes the old icons out of the grid now, so the Reposition
                // call below lays out only the new ones.
                DestroyImmediate(go);
            }
            _Starts.Clear();
        }


        int rankShowCount = rank > 5 ? 5 : rank;
        for (int i = 0; i < rankShowCount; i++)
        {
            GameObject obj = NGUITools.AddChild(gridBar, rankPref);
            if (rank - 5 - i > 0)
            {
                obj.GetComponent<UISprite>().spriteName = "kf_k01_p15a_r";
            }
            NGUITools.SetActive(obj, true);
            if (obj.GetComponent<UISprite>() != null)
            {
                obj.GetComponent<UISprite>().depth = depth;
                Vector3 showSize = obj.transform.localScale;
                showSize.x = showSize.x * sizeAdd;
                showSize.y = showSize.y * sizeAdd;
                obj.transform.localScale = showSize;
            }
            else if (obj.GetComponent<UITexture>() != null)
            {
                obj.GetComponent<UITexture>().depth = depth;
                Vector3 showSize = obj.transform.localScale;
                showSize.x = showSize.x * sizeAdd;
                showSize.y = showSize.y * sizeAdd;
                obj.transform.localScale = showSize;
            }
            _Starts.Add(obj);
        }
        if (gridBar.GetComponent<UIGridEx>() != null)
        {
            gridBar.GetComponent<UIGridEx>().Reposition();
        }
    }

    void OnDestroy()
    {
        if (_Starts != null)
        {
            foreach (GameObject go in _Starts)
            {
                // Icons may already be gone if the grid's children were destroyed, for instance by
                // DestoryRank.
                if (go != null)
                    Destroy(go);
            }
            _Starts.Clear();
        }
        _Starts = null;
    }
}
