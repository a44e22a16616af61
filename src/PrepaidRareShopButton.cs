/*
 * Creates a rare-shop button. Show adds an empty child with this component, and Start loads the
 * RareShop_new bundle through ABAssetModel. On completion the effect becomes a child, the object
 * gets a fixed 80 by 80 collider, and the two name labels on the effect's ShopIcon_new component
 * receive translated strings. On a load error only a warning is logged, and no collider or
 * captions exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrepaidRareShopButton : MonoBehaviour
{
    private GameObject _RareShop;
    private BoxCollider _collider;

    public int QuestType;

    private ABAssetModel assetModel;
    public string text = string.Empty;




    public static PrepaidRareShopButton Show(
        GameObject parent, Vector3 localPosition, int type, string text = "")
    {
        GameObject targetObject = NGUITools.AddChild(parent);
        targetObject.name = "PrepaidRareShopButton";
        targetObject.transform.localPosition = localPosition;

        PrepaidRareShopButton script = targetObject.AddComponent<PrepaidRareShopButton>();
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
        bundleNames.Add("UILocal/SFX/RareShop_new");

        assetModel = new ABAssetModel();
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadError = OnLoadError;
        listener.onLoadComplete = OnLoadComplete;

        assetModel.InceptTask(bundleNames, listener);
    }

    void OnLoadError(int index, string error)
    {
        Debug.LogWarning("PrepaidRareShopButton Load SFX Error!");
    }

    void OnLoadComplete(int index)
    {
        _RareShop = NGUITools.AddChild(gameObject,
            assetModel.GetAsset("UILocal/SFX/RareShop_new") as GameObject);

        NGUITools.AddWidgetCollider(gameObject);
        _collider = gameObject.GetComponent<BoxCollider>();
        _collider.center = new Vector3(0, 0, 0);
        _collider.size = new Vector3(80, 80, 1);

        // ShopIcon_new must sit on the prefab's root object, because GetComponent does not search
        // children.
        UILabel lbl_01 = _RareShop.GetComponent<ShopIcon_new>().NameLabel_01;
        UILabel lbl_02 = _RareShop.GetComponent<ShopIcon_new>().NameLabel_02;

        // The first line's string id is the same one the time-shop button uses; only the second
        // line differs.
        lbl_01.text = CommonData.Instance.TranslatedString(5063132);
        lbl_02.text = CommonData.Instance.TranslatedString(5002516);
        assetModel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
