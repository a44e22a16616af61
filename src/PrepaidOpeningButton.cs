/*
 * Creates a button object named 004 under a parent, stores text and QuestType, and loads the
 * OpeningCarnival bundle on Start. The completion callback adds the effect as a child and gives
 * the object a fixed 80 by 80 collider. It then sets the first label under the effect to a
 * translated string; the text field is not applied.
 */
using UnityEngine;
using System.Collections.Generic;
public class PrepaidOpeningButton : MonoBehaviour
{
    private GameObject _opening;
    private BoxCollider _collider;

    public int QuestType;

    public string text = string.Empty;

    private ABAssetModel assetModel;

    public static PrepaidOpeningButton Show(
        GameObject parent, Vector3 localPosition, int type, string text = "")
    {
        GameObject targetObject = NGUITools.AddChild(parent);
        // The name is fixed, so several instances under one parent share it.
        targetObject.name = "004";
        targetObject.transform.localPosition = localPosition;

        PrepaidOpeningButton script = targetObject.AddComponent<PrepaidOpeningButton>();
        script.text = text;
        script.QuestType = type;
        return script;
    }

    void Start()
    {
        SetupItems();
    }

    void SetupItems()
    {
        List<string> bundleNames = new List<string>();
        bundleNames.Add("UILocal/SFX/OpeningCarnival");

        assetModel = new ABAssetModel();
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadError = OnLoadError;
        listener.onLoadComplete = OnLoadComplete;

        assetModel.InceptTask(bundleNames, listener);
    }

    void OnLoadError(int index, string error)
    {
        Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
    }

    void OnLoadComplete(int index)
    {
        _opening = NGUITools.AddChild(gameObject,
            assetModel.GetAsset("UILocal/SFX/OpeningCarnival") as GameObject);

        // AddWidgetCollider creates the BoxCollider that the next line fetches. Its centre and
        // size are then replaced with fixed values.
        NGUITools.AddWidgetCollider(gameObject);
        _collider = gameObject.GetComponent<BoxCollider>();
        _collider.center = new Vector3(0, 0, 0);
        _collider.size = new Vector3(80, 80, 1);

        UILabel _label = _opening.GetComponentInChildren<UILabel>();
        _label.text = CommonData.Instance.TranslatedString(5063141);
        assetModel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
