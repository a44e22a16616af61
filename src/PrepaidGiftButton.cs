/*
 * Shows a gift button whose effect comes from the gift_shing bundle, loaded on Start. When the
 * load completes, the effect is added and the object gets a 60 by 60 collider centred 18 below its
 * origin. The caption is Show's text or a translated default. The effect's NewIcon child is shown
 * when the current prepaid event has not yet been marked seen. That seen state lives in static
 * fields on StoreGiftPage and is shared with that page.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class PrepaidGiftButton : MonoBehaviour
{
    private GameObject _giftSFX;
    private UILabel _label;
    public UILabel Label { get { return _label; } }

    private BoxCollider _collider;

    private ABAssetModel assetModel;
    public string text = string.Empty;




    public static PrepaidGiftButton Show(GameObject parent, Vector3 localPosition, string text = "")
    {
        GameObject targetObject = NGUITools.AddChild(parent);
        targetObject.name = "PrepaidGiftButton";
        targetObject.transform.localPosition = localPosition;

        PrepaidGiftButton script = targetObject.AddComponent<PrepaidGiftButton>();
        script.text = text;

        return script;
    }
    


    void Start ()
    {
        SetupItems();
        // Skipped while the load is pending, because _label is only set in OnLoadComplete, which
        // applies text itself.
        if(!string.IsNullOrEmpty(text) && _label != null)
        {
            _label.text = text;
        }
	}

    void SetupItems()
    {
        List<string> bundleNames = new List<string>();
        bundleNames.Add("UILocal/SFX/gift_shing");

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
        _giftSFX = NGUITools.AddChild(gameObject,
            assetModel.GetAsset("UILocal/SFX/gift_shing") as GameObject);

        NGUITools.AddWidgetCollider(gameObject);
        _collider = gameObject.GetComponent<BoxCollider>();
        _collider.center = new Vector3(0, -18, 0);
        _collider.size = new Vector3(60, 60, 1);

        _label = _giftSFX.gameObject.GetComponentInChildren<UILabel>();
        _label.text = string.IsNullOrEmpty(text) ? CommonData.Instance.TranslatedString(5001263) : text;

        //取得第一个活动
        PrepaidEvent _firstod = GameApp.Instance.ActivityData.GetAvailablePrepaidEvent();
        // An event id that differs from the last one marks the event as new. With last id 7 and
        // current id 9, the last id becomes 9 and storeGift_newFirstTime becomes 0, so the icon
        // shows. A matching id leaves the flag as StoreGiftPage set it.
        if (_firstod.id != StoreGiftPage.storeGiftEventID_Last)
        {
            StoreGiftPage.storeGift_newFirstTime = 0;
            StoreGiftPage.storeGiftEventID_Last = _firstod.id;
        }
        // Only a flag value of 0 shows NewIcon; any other value hides it.
        if (StoreGiftPage.storeGift_newFirstTime == 0)
        {
            _giftSFX.transform.FindChild("NewIcon").gameObject.SetActive(true);
        }
        else
        {
            _giftSFX.transform.FindChild("NewIcon").gameObject.SetActive(false);
        }

        assetModel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
