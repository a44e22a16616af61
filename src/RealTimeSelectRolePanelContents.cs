/*
 * Holds no logic of its own, only public references, assigned in the Unity Inspector or by other
 * scripts, to the NGUI labels, sprites, textures, buttons, tweens and game objects of a real-time
 * role-selection panel. Player and enemy parts come as parallel fields and arrays, alongside sort
 * and auto controls, a countdown, a confirm button, a blocker and a start-battle message box.
 */
using UnityEngine;
public class RealTimeSelectRolePanelContents : MonoBehaviour {
	
    public GameObject CardButton;
	
    /// <summary>
    /// Array lengths are whatever the Inspector supplies; nothing here checks that the player and
    /// enemy arrays match.
    /// </summary>
    public GameObject[] EnemyIcon;
    public UILabel EnemyNameLabel;
	
    public GameObject[] PlayerIcon;
    public UILabel PlayerNameLabel;
	
    public GameObject[] EnemySelectIcon;	
	
    public GameObject[] PlayerSelectIcon;	
	
    public TweenPosition PlayerIconTween;
    public TweenPosition EnemyIconTween;
	
    public UISprite[] SelectOrder;
	
    #region State ELES ARRAYS
    public GameObject[] SelfStateIcon;
    public UILabel[] SelfStateLabel;
	
    public GameObject[] EnemyStateIcon;
    public UILabel[] EnemyStateLabel;
    #endregion
	
    public GameObject Player;

    public GameObject Selector;

    public GameObject ScrollPanel;

	
    public GameObject TossCoin;
	
    public UIButton AutoBtn;
	
    public UIButton SortBtn;
    public UILabel SortLabel;
    public GameObject AutoContents;
    public GameObject SortContents;
    public UIButton LevelSortBtn;
    public UIButton StarSortBtn;
    public UIButton ClassSortBtn;
    public UIButton ForceSortBtn;
    public UIButton TypeSortBtn;
	
    public GameObject CountDown;
    public UILabel CountDownLabel;
	
    public UIButton OkBtn;
    public GameObject Block;
	
    public GameObject StartBattleMsgBox;
    public UISprite StartBattleSprite;

    public UITexture SelfRankText;
    public UITexture EnemySelfRankText;

}
