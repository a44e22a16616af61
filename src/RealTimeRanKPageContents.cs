/*
 * Inspector references for the rank page prefab, including the scroll parent that holds rank rows.
 */
using UnityEngine;

public class RealTimeRanKPageContents : MonoBehaviour {
    public UILabel RankTitle;
    public UILabel GuildRankValue;
    public UISprite[] RankSprite;
    public GameObject ScrollObj;
}
