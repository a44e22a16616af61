/*
 * Holds inspector-assigned references for a challenge ranking board: background sprites, a
 * self-ranking object, two scroll panels with their views and bars, a tab panel and two item
 * templates. The class has no logic, and its Start and Update are empty.
 */
using UnityEngine;

public class RankingBoardContents : MonoBehaviour
{
    public GameObject Challenge;
    public UISprite ChallengeFunBG;
    public UISprite ChallengeRankBG;

    public GameObject ChallengeSelfRanking;

    public GameObject ChallengeFunScrollPanel;
    public GameObject ChallengeFunScrollView;
    public GameObject ChallengeFunScrollBar;

    public GameObject ChallengeRankScrollPanel;
    public GameObject ChallengeRankScrollView;
    public GameObject ChallengeRankScrollBar;
    public UISprite ChallengeRankScrollBarBG;
    public UISprite ChallengeRankScrollBarFG;

    public GameObject SelfChallengeGO;
    public GameObject TabPanel;

    /// <summary>
    /// Item objects for the rank and fun lists; nothing in this class creates copies of them.
    /// </summary>
    public GameObject ChallengeRankItem;
    public GameObject ChallengeFunItem;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
