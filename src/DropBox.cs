/*
 * Turns a breakable drop box into a sequence of flying reward cards. One Init overload serves
 * chest boxes with an explicit move target, and the other serves a random-mob drop aimed at the
 * HUD reward display. Drops are queued with AddDropInfo. OnDead reports each queued index to the
 * main controller, spawns the burst effect and marks the box broken. After that, Update pops one
 * card every 0.16 seconds into numbered slots of that effect. Each card carries a RewardGain that
 * flies to the HUD target and reports on arrival.
 */
using UnityEngine;
using System.Collections;

public class DropBox : MonoBehaviour {

    /// <summary>
    /// Set only by OnDead once the burst effect exists; Update emits cards only while it is true.
    /// </summary>
    private bool _bBreak;

    private GameObject _MoveTarget;

    private System.Collections.ArrayList arrayDropInfo = new System.Collections.ArrayList();
    private float m_fPopCardTimer = 0;
    private TELRIRELMainController cmpMainController;
    private GameObject m_pSFX = null;
    private bool bRandomMobUsage = false;
    /// <summary>
    /// Number of the next effect slot, starting at 1, so the first card goes to care01.
    /// </summary>
    private int iCounter = 1;
	
	// Update is called once per frame
    void Update () 
    {
        // The timer starts at 0, so the first card pops on the first frame after breaking.
        if(_bBreak == true && arrayDropInfo.Count>0)
        {
            m_fPopCardTimer -= Time.deltaTime;
            if (arrayDropInfo.Count > 0 && m_fPopCardTimer <=0)
            {
                _PopCard();
                m_fPopCardTimer = 0.16f;
            }
        }
        else if(bRandomMobUsage == true)
        {
            // In random-mob mode this branch runs on any frame where the box is not broken with
            // cards pending. Such a box must therefore be broken before its first Update, or it is
            // destroyed with nothing shown; once all cards are out, it is destroyed as well.
            Destroy(gameObject);
        }
	}

    public void Init( GameObject moveTarget  )
    {
        var sObjAnimation = GetComponent<SObjAnimation>();
        // Gives the box's animation component a 2-second dead time; this overload needs an
        // SObjAnimation on the object.
        sObjAnimation.fDeadTime = 2.0f;
        _MoveTarget = moveTarget;
        GameObject mainControllerObj = GameObject.FindGameObjectWithTag("main_control");
        cmpMainController = (mainControllerObj)? mainControllerObj.GetComponent<TELRIRELMainController>() : null;
    }
    public void Init()
    {
        bRandomMobUsage = true;
        
        GameObject mainControllerObj = GameObject.FindGameObjectWithTag("main_control");
        cmpMainController = (mainControllerObj) ? mainControllerObj.GetComponent<TELRIRELMainController>() : null;

        if(cmpMainController != null && cmpMainController.HUDPlayerReward != null)
        {
            _MoveTarget = cmpMainController.HUDPlayerReward.gameObject;
        }
    }

    public void AddDropInfo( TELRIRELMainController.DropBoxInfo info )
    {
        arrayDropInfo.Add(info);
    }

    /// <summary>
    /// Returns the live list, so changes made by callers affect what OnDead reports and which cards
    /// pop.
    /// </summary>
    public System.Collections.ArrayList GetDropInfo()
    {
        return arrayDropInfo;
    }

    public void OnDead()
    {
        // Without a main controller nothing is reported, no effect spawns and the box never
        // breaks.
        if(null != cmpMainController)
        {

            foreach( TELRIRELMainController.DropBoxInfo info in arrayDropInfo )
            {
                if( info != null )
                {
                    if (bRandomMobUsage == true)
                    {
                        cmpMainController.AddRandomDropIndex	( info._iIndex );
                    }
                    else
                    {
                        cmpMainController.AddChestDrop	( info._iIndex );
                    }
                }
            }

            m_pSFX = Instantiate( cmpMainController.AssetModelObj.GetAsset( "box_card_rander" ) ) as GameObject;
            m_pSFX.transform.position = transform.position;
            _bBreak = true;
        }
    }

    

    void OnDestroy()
    {
        _MoveTarget = null;
        MRelease.ClearAllObjectPoint( this );
    }

    void _PopCard()
    {
        if( arrayDropInfo.Count >  0 && cmpMainController != null && m_pSFX != null )
        {
            Transform pSFXtmp = m_pSFX.transform.FindChild( "care_fly" );   
            if( pSFXtmp != null )  
            {
                // Slot names are built by appending the counter to care0: 1 gives care01, and 10
                // gives care010.
                Transform place = pSFXtmp.FindChild( "care0" + iCounter );
                if( place != null )
                {
                    TELRIRELMainController.DropBoxInfo pInfoTmp = (TELRIRELMainController.DropBoxInfo)arrayDropInfo[0];
                    if( pInfoTmp._pCardInfo != null )
                    {
                        GameObject newObj = null;
                        // Qualities 0 to 4 pick the white to gold card prefab; any other quality
                        // makes no card but still uses up the slot and the drop.
                        if(pInfoTmp._pCardInfo.Quality == 0)
                        {
                            newObj = Instantiate( cmpMainController.AssetModelObj.GetAsset( "box_card_white" ) ) as GameObject;
                        }
                        else if(pInfoTmp._pCardInfo.Quality == 1)
                        {
                            newObj = Instantiate( cmpMainController.AssetModelObj.GetAsset( "box_card_green" ) ) as GameObject;
                        }
                        else if(pInfoTmp._pCardInfo.Quality == 2)
                        {
                            newObj = Instantiate( cmpMainController.AssetModelObj.GetAsset( "box_card_blue" ) ) as GameObject;
                        }
                        else if(pInfoTmp._pCardInfo.Quality == 3)
                        {
                            newObj = Instantiate( cmpMainController.AssetModelObj.GetAsset( "box_card_purple" ) ) as GameObject;
                        }
                        else if(pInfoTmp._pCardInfo.Quality == 4)
                        {
                            newObj = Instantiate( cmpMainController.AssetModelObj.GetAsset( "box_card_gold" ) ) as GameObject;
                        }

                        if (newObj != null)
                        {
                            newObj.transform.parent = place.transform;
                            newObj.transform.localPosition = Vector3.zero;

                            GameSoundManager.Instance.PlaySE("Sound/UI/UI_getcard", 0);
                            RewardGain gain = newObj.gameObject.GetComponent<RewardGain>();
                            if(null == gain)
                            {
                                gain = newObj.gameObject.AddComponent<RewardGain>();
                            }
                            gain.quality = pInfoTmp._pCardInfo.Quality;
                            gain.stars = pInfoTmp._pCardInfo.Rank;
                            if (cmpMainController)
                            {
                                gain.uiHUDCamera = cmpMainController.UIHUDCamera;
                                gain.maiCamera = cmpMainController.MainCamera;
                            }

                            // _MoveTarget may be missing here; the argument-free Init leaves
                            // it null when the controller has no HUDPlayerReward.
                            HUDPlayerRewards tagHUD = (_MoveTarget != null) ? _MoveTarget.GetComponent<HUDPlayerRewards>() : null;
                            if (null != tagHUD)
                            {
                                gain.moveTarget = tagHUD.TargetPosition;
                                gain.OnMoveFinishCallBack = tagHUD.AddNewReward;
                            }
                        }
                    }
                    // The counter advances only when the slot was found. The drop below is removed
                    // whenever the controller and effect exist, even if no card was made.
                    iCounter++;
                }
            }

            arrayDropInfo.RemoveAt( 0 );
        }
    }
}
