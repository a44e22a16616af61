/*
 * Holds references to one guild ranking row's icon textures and text labels; it contains no
 * behavior.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

public class RealTimeGuildRankItem : MonoBehaviour {

    public UITexture MainIcon;
    public UITexture FrameIcon;
    public UITexture BgIcon;//背景图

    public UILabel GuildName;
    public UILabel MemberCount;
    public UILabel ScoreValue;
    public UILabel RankValue;
}
