/*
 * Creates one of three quest buttons chosen by QuestType: 0 loads the achievement bundle, 1
 * DailyQuest, and any other value RankingBoard. Show sets QuestType before Start runs, because
 * SetupItems picks the bundle from it. OnLoadComplete repeats the same choice to fetch the asset
 * and to pick the caption. Every variant gets a 120 by 80 collider centred on the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrepaidQuestButton : MonoBehaviour
{
    private GameObject _giftSFX;
    private BoxCollider _collider;

    public int QuestType;

    private ABAssetModel assetModel;
    public string text = string.Empty;

    public static PrepaidQuestButton Show(
        GameObject parent, Vector3 localPosition, int type, string text = "")
    {
        GameObject targetObject = NGUITools.AddChild(parent);
        targetObject.name = "PrepaidQuestButton";
        targetObject.transform.localPosition = localPosition;

        PrepaidQuestButton script = targetObject.AddComponent<PrepaidQuestButton>();
        script.text = text;
        script.QuestType = type;
        return script;
    }

	void Start ()
    {
        SetupItems();
	}

    void SetupItems()
    {
        List<string> bundleNames = new List<string>();
        // These branches must stay in step with the ones in OnLoadComplete, since GetAsset there
        // is keyed by the same bundle names.
        if (QuestType == 0)
        {
            bundleNames.Add("UILocal/SFX/achievement");
        }
        else if (QuestType == 1)
        {
            bundleNames.Add("UILocal/SFX/DailyQuest");
        }
        else
        {
            bundleNames.Add("UILocal/SFX/RankingBoard");
        }

        assetModel = new ABAssetModel();
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadError = OnLoadError;
        listener.onLoadComplete = OnLoadComplete;

        assetModel.InceptTask(bundleNames, listener);
    }

    void OnLoadError(int index, string error)
    {
        // Only logs. No effect, collider or caption is created.
        Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
    }

    void OnLoadComplete(int index)
    {
        if (QuestType == 0)
        {
            _giftSFX = NGUITools.AddChild(gameObject,
                assetModel.GetAsset("UILocal/SFX/achievement") as GameObject);
        }
        else if (QuestType == 1)
        {
            _giftSFX = NGUITools.AddChild(gameObject,
                assetModel.GetAsset("UILocal/SFX/DailyQuest") as GameObject);
            // Below DailyMissionLevel, the first texture under the daily effect is tinted grey at
            // 100/255, about 0.39 per channel. At or above that level the prefab's colour is kept.
            if (Game.GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.DailyMissionLevel)
            {
                _giftSFX.GetComponentInChildren<UITexture>().color = new Color(100.0f / 255.0f, 100.0f / 255.0f, 100.0f / 255.0f);
            }
        }
        else
        {
            _giftSFX = NGUITools.AddChild(gameObject,
                assetModel.GetAsset("UILocal/SFX/RankingBoard") as GameObject);
        }

        NGUITools.AddWidgetCollider(gameObject);
        _collider = gameObject.GetComponent<BoxCollider>();
        _collider.center = new Vector3(0, 0, 0);
        _collider.size = new Vector3(120, 80, 1);

        // The caption follows the asset choice above: the achievement, daily and ranking strings
        // in turn.
        if (QuestType == 0)
        {
            _giftSFX.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5040125);
        }
        else if (QuestType == 1)
        {
            _giftSFX.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5040124);
        }
        else
        {
            _giftSFX.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000244);
        }
        assetModel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
