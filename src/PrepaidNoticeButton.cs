/*
 * Creates a notice button. Show adds an empty child with this component and stores text and
 * QuestType, and Start loads the PublicNotice bundle. On completion the effect becomes a child and
 * the object gets an 80 by 80 collider centred on it. No label is set here, so the caption is
 * whatever the prefab carries.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrepaidNoticeButton : MonoBehaviour
{
    private GameObject _Notice;
    private BoxCollider _collider;

    public int QuestType;

    public string text = string.Empty;

    private ABAssetModel assetModel;

    public static PrepaidNoticeButton Show(
        GameObject parent, Vector3 localPosition, int type, string text = "")
    {
        GameObject targetObject = NGUITools.AddChild(parent);
        targetObject.name = "PrepaidNoticeButton";
        targetObject.transform.localPosition = localPosition;

        PrepaidNoticeButton script = targetObject.AddComponent<PrepaidNoticeButton>();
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
        bundleNames.Add("UILocal/SFX/PublicNotice");

        assetModel = new ABAssetModel();
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadError = OnLoadError;
        listener.onLoadComplete = OnLoadComplete;

        assetModel.InceptTask(bundleNames, listener);
    }

    void OnLoadError(int index, string error)
    {
        // Only logs. Without the completion step no collider exists, so the button takes no
        // clicks.
        Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
    }

    void OnLoadComplete(int index)
    {
        _Notice = NGUITools.AddChild(gameObject,
            assetModel.GetAsset("UILocal/SFX/PublicNotice") as GameObject);

        NGUITools.AddWidgetCollider(gameObject);
        _collider = gameObject.GetComponent<BoxCollider>();
        _collider.center = new Vector3(0, 0, 0);
        _collider.size = new Vector3(80, 80, 1);
        assetModel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
