/*
 * Show adds a button object and stores text. Start loads the GLeg bundle. On completion the effect
 * prefab becomes a child, a 120 by 80 collider is centred on the object and a translated caption
 * goes into the first label under the effect.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrepaidGLegButton : MonoBehaviour
{
    /// <summary>
    /// Public, but null until the bundle load completes.
    /// </summary>
    public GameObject _giftSFX;
    private BoxCollider _collider;

    private ABAssetModel assetModel;
    public string text = string.Empty;

    public static PrepaidGLegButton Show(GameObject parent, Vector3 localPosition, string text = "")
    {
        GameObject targetObject = NGUITools.AddChild(parent);
        targetObject.name = "PrepaidGLegButton";
        targetObject.transform.localPosition = localPosition;

        PrepaidGLegButton script = targetObject.AddComponent<PrepaidGLegButton>();
        script.text = text;

        return script;
    }

	void Start ()
	{
        SetupItems();
    }

    void SetupItems()
    {
        List<string> bundleNames = new List<string>();
        bundleNames.Add("UILocal/SFX/GLeg");

        assetModel = new ABAssetModel();
        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadError = OnLoadError;
        listener.onLoadComplete = OnLoadComplete;

        assetModel.InceptTask(bundleNames, listener);
    }

    void OnLoadError(int index, string error)
    {
        // Only logs. No collider is added, so the object takes no clicks.
        Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
    }

    void OnLoadComplete(int index)
    {
        _giftSFX = NGUITools.AddChild(gameObject,
            assetModel.GetAsset("UILocal/SFX/GLeg") as GameObject);

        NGUITools.AddWidgetCollider(gameObject);
        _collider = gameObject.GetComponent<BoxCollider>();
        _collider.center = new Vector3(0, 0, 0);
        _collider.size = new Vector3(120, 80, 1);

        // Writes to the first UILabel found under the effect, so the prefab must contain one.
        _giftSFX.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5040001);

        assetModel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
