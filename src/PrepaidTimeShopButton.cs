/*
 * Creates a time-shop button. Show adds an empty child with this component, and Start loads the
 * TimeShop_new bundle through ABAssetModel. When the load completes, the effect is added as a
 * child and the object gets a fixed 80 by 80 collider centred on it. Two translated strings then
 * go into the name labels held by the effect's ShopIcon_new component.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrepaidTimeShopButton : MonoBehaviour
{
    private GameObject _TimeShop;
    private BoxCollider _collider;

    public int QuestType;

    private ABAssetModel assetModel;
    public string text = string.Empty;




    public static PrepaidTimeShopButton Show(
        GameObject parent, Vector3 localPosition, int type, string text = "")
    {
        GameObject targetObject = NGUITools.AddChild(parent);
        targetObject.name = "PrepaidTimeShopButton";
        targetObject.transform.localPosition = localPosition;

        PrepaidTimeShopButton script = targetObject.AddComponent<PrepaidTimeShopButton>();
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
        bundleNames.Add("UILocal/SFX/TimeShop_new");

        assetModel = new ABAssetModel();
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadError = OnLoadError;
        listener.onLoadComplete = OnLoadComplete;

        assetModel.InceptTask(bundleNames, listener);
    }

    void OnLoadError(int index, string error)
    {
        // Only logs. No collider or captions are created on this path.
        Debug.LogWarning("PrepaidTimeShopButton Load SFX Error!");
    }

    void OnLoadComplete(int index)
    {
        _TimeShop = NGUITools.AddChild(gameObject,
            assetModel.GetAsset("UILocal/SFX/TimeShop_new") as GameObject);

        NGUITools.AddWidgetCollider(gameObject);
        _collider = gameObject.GetComponent<BoxCollider>();
        _collider.center = new Vector3(0, 0, 0);
        _collider.size = new Vector3(80, 80, 1);
        // Both labels come from ShopIcon_new on the effect's root object, which GetComponent
        // fetches twice.
        UILabel lbl_01 = _TimeShop.GetComponent<ShopIcon_new>().NameLabel_01;
        UILabel lbl_02 = _TimeShop.GetComponent<ShopIcon_new>().NameLabel_02;
        lbl_01.text = CommonData.Instance.TranslatedString(5063132);
        // This second string id is what sets this button apart from the rare-shop button, which
        // shares the first one.
        lbl_02.text = CommonData.Instance.TranslatedString(5002533);
        assetModel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
