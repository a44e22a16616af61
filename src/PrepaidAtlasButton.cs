/*
 * Builds a gift-effect button that loads the gift_shing bundle on Start. Once loaded, the effect
 * becomes a child and the object gets a 60 by 60 collider centred 18 units below its origin. The
 * caption comes from the text passed to Show, with a fixed fallback. Label exposes the caption
 * once the load has completed and stays null before that.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrepaidAtlasButton : MonoBehaviour
{
    private GameObject _giftSFX;
    private UILabel _label;
    public UILabel Label { get { return _label; } }

    private BoxCollider _collider;

    private ABAssetModel assetModel;
    public string text = string.Empty;

    public static PrepaidAtlasButton Show(GameObject parent, Vector3 localPosition, string text = "")
    {
        GameObject targetObject = NGUITools.AddChild(parent);
        targetObject.name = "PrepaidAtlasButton";
        targetObject.transform.localPosition = localPosition;

        PrepaidAtlasButton script = targetObject.AddComponent<PrepaidAtlasButton>();
        script.text = text;

        return script;
    }

	void Start ()
    {
        SetupItems();
        // If the load has not completed yet, _label is still null and this step is skipped.
        // OnLoadComplete applies the same text itself.
        if(_label != null && !string.IsNullOrEmpty(text))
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
        // Only logs. No effect, label or collider is created, so Label stays null.
        Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
    }

    void OnLoadComplete(int index)
    {
        _giftSFX = NGUITools.AddChild(gameObject,
            assetModel.GetAsset("UILocal/SFX/gift_shing") as GameObject);

        NGUITools.AddWidgetCollider(gameObject);
        _collider = gameObject.GetComponent<BoxCollider>();
        // The clickable box is centred 18 units below the object origin.
        _collider.center = new Vector3(0, -18, 0);
        _collider.size = new Vector3(60, 60, 1);

        // The label inside the effect defaults to the literal "Atlas", not a translated string.
        _label = _giftSFX.gameObject.GetComponentInChildren<UILabel>();
        _label.text = string.IsNullOrEmpty(text) ? "Atlas" : text;

        assetModel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
