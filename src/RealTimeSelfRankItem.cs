/*
 * Exposes Inspector-assigned labels and a card anchor for one rank entry, with no logic.
 */
using UnityEngine;
public class RealTimeSelfRankItem : MonoBehaviour {
    public GameObject CardPos;
    public UILabel PlayerName;
    public UILabel BattleValue;
    public UILabel ScoreValue;
    public UILabel RankValue;
    public UILabel TotalRankTitle; 
    public UILabel TotalRankValue;
    
}
