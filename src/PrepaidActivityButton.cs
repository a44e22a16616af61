/*
 * Creates an activity button in two stages. Show adds an empty child with this component and sets
 * QuestType, then Start requests the ComplexActivity bundle through ABAssetModel. When the load
 * completes, the effect prefab becomes a child, a fixed 80 by 80 collider is set and the effect's
 * label gets a translated string. On a load error only a warning is logged, so no collider exists
 * and the button takes no clicks.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrepaidActivityButton : MonoBehaviour
{
    private GameObject _Activity;
    private BoxCollider _collider;

    public int QuestType;

    private ABAssetModel assetModel;
    public string text = string.Empty;

    public static PrepaidActivityButton Show(
        GameObject parent, Vector3 localPosition, int type, string text = "")
    {
        GameObject targetObject = NGUITools.AddChild(parent);
        // The object is named after the text argument, while the text field keeps its default.
        targetObject.name = text;
        targetObject.transform.localPosition = localPosition;

        PrepaidActivityButton script = targetObject.AddComponent<PrepaidActivityButton>();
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
        bundleNames.Add("UILocal/SFX/ComplexActivity");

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
        _Activity = NGUITools.AddChild(gameObject,
            assetModel.GetAsset("UILocal/SFX/ComplexActivity") as GameObject);

        NGUITools.AddWidgetCollider(gameObject);
        _collider = gameObject.GetComponent<BoxCollider>();
        // AddWidgetCollider sizes the collider to the widgets. These lines replace that with a
        // fixed box centred on the object.
        _collider.center = new Vector3(0, 0, 0);
        _collider.size = new Vector3(80, 80, 1);

        UILabel lbl = _Activity.GetComponentInChildren<UILabel>();
        lbl.text = CommonData.Instance.TranslatedString(5070050);

        // Releases this component's reference to the model once the asset has been placed.
        assetModel = null;
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
