/*
 * Builds a quest reward button. Show adds a child object carrying this component, and on Start it
 * scans the quest table's available start rewards. The first quest marked Complete gets the
 * DailyReward SFX prefab with effects on and a claim label. Failing that, the first in-progress
 * quest gets the same prefab with effects off and a view-quest label. Either way the texture comes
 * from the quest picture and a 120 by 80 collider is added; if no quest qualifies, nothing is
 * added.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DailyRewardTime : MonoBehaviour
{
    public string TimeRewardTime = string.Empty;
    public string text = string.Empty;
     private string[] RewordIcon = new string[]{"kf_k04_p08","kf_button_p031_normal","kf_k01_p10","kf_k06_p01"};
    private GameObject _giftSFX;
    private BoxCollider _collider;
    public int TimeRewardCoolTime = 0;
    private ABAssetModel assetModel = null;
    /// <summary>
    /// Id of the quest the button stands for; stays 0 when no quest qualifies.
    /// </summary>
    private int QuestID = 0;

    /// <summary>
    /// The new object is named after text, so it has an empty name by default.
    /// </summary>
    public static DailyRewardTime Show(GameObject parent, Vector3 localPosition, string text = "")
    {
        GameObject go = NGUITools.AddChild(parent);
        go.name = text;
        go.transform.localPosition = localPosition;

        DailyRewardTime _Current = go.AddComponent<DailyRewardTime>();
        _Current.text = text;
        

        return _Current;
    }
    
	// Use this for initialization
	void Start () {

        // Start runs the setup directly.
        OnLoadComplete();
	}

    // 加载SFX错误
    void OnLoadError(int index, string error)
    {
        Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
    }

    // 加载SFX完成
    void OnLoadComplete()
    {
        //判断是否有可以领取的且已完成的任务 或 未完成但进行中的任务
       
        List<Quest.QuestEntry> canTakeReword = CommonData.Instance.QuestTable.availableStartRewards;
        // In-progress quests are collected first, so the fallback branch has them if no quest is
        // Complete.
        List<Quest.QuestEntry> noComplete = new List<Quest.QuestEntry>();
        for (int i = 0; i < canTakeReword.Count; i++)
        {
            if (CommonData.Instance.QuestTable[canTakeReword[i].id].status == Quest.Status.Progress)
            {
                noComplete.Add(canTakeReword[i]);
            }
        }
        
        for (int i = 0; i < canTakeReword.Count; i++ )
        {
            if (CommonData.Instance.QuestTable[canTakeReword[i].id].status == Quest.Status.Complete)
            {
                //添加特效
                _giftSFX = NGUITools.AddChild(gameObject,Resources.Load("UILocal/SFX/DailyReward") as GameObject);
                QuestID = canTakeReword[i].id;
                _giftSFX.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5001256);//"领取礼物";
                // Turns the SFX manager on and shows the effect object only for a completed quest.
                _giftSFX.GetComponent<TimeRewardSFX>().Manager.enabled = true;
                ShowRewordSprite(CommonData.Instance.QuestTable[QuestID].pic);
                _giftSFX.GetComponent<TimeRewardSFX>().SFX.SetActive(true);
                i = canTakeReword.Count;

                // Adds a collider centred on the object, 120 wide and 80 high, so the button can
                // take presses.
                NGUITools.AddWidgetCollider(gameObject);
                _collider = GetComponent<BoxCollider>();
                _collider.center = new Vector3(0, 0, 0f);
                _collider.size = new Vector3(120, 80, 1);
                
                return ;
            }
        }
        // Reached only when no quest is Complete; the first in-progress quest in list order is
        // used.
        if (noComplete.Count > 0)
        {
            //不添加特效
            _giftSFX = NGUITools.AddChild(gameObject, Resources.Load("UILocal/SFX/DailyReward") as GameObject);
            QuestID = noComplete[0].id;
            _giftSFX.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5080004);  //"查看任务";
            _giftSFX.GetComponent<TimeRewardSFX>().Manager.enabled = false;
            ShowRewordSprite(CommonData.Instance.QuestTable[QuestID].pic);
            _giftSFX.GetComponent<TimeRewardSFX>().SFX.SetActive(false);

            NGUITools.AddWidgetCollider(gameObject);
            _collider = GetComponent<BoxCollider>();
            _collider.center = new Vector3(0, 0, 0f);
            _collider.size = new Vector3(120, 80, 1);
            
            return;
        }

    }
    private void ShowRewordSprite(string iconName)
    {
        // Loads Texture/Icon/ plus the quest's picture name, e.g. pic abc loads Texture/Icon/abc.
        _giftSFX.GetComponent<TimeRewardSFX>().MainTexture.mainTexture = Resources.Load("Texture/Icon/" + iconName) as Texture;
    }


    //remove all callback reference
    private void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }    
}
