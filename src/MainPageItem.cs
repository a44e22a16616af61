/*
 * Sets up one clickable entry on the main page from the MainPageItem prefab. The static Show
 * method fills in its icon sprite and translated name and makes it scrollable. When Unity calls
 * Start, the entry gets a fixed-size collider for input.
 */
using UnityEngine;
using Game;

public class MainPageItem : MonoBehaviour
{
    public UISprite icon;
    public UILabel label;
    public UISprite back;
    private BoxCollider _collider;

    /// <summary>
    /// Show requires the loaded prefab's root to carry a MainPageItem whose icon and label are
    /// assigned. An itemNameID of 0 gives an empty label instead of a translation lookup.
    /// </summary>
    public static MainPageItem Show(GameObject parent, string ObjName, Vector3 localPosition, string iconName,
                                    int itemNameID)
    {
        GameObject o =
                NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/MainPageItem") as GameObject);
        o.name = ObjName;
        o.transform.localPosition = localPosition;
        // UIDragScrollView lets drags that start on this item move the enclosing NGUI scroll view.
        o.AddComponent<UIDragScrollView>();
        MainPageItem item = o.GetComponent<MainPageItem>();
        item.icon.spriteName = iconName;
        item.icon.MakePixelPerfect();
        if (itemNameID == 0)
        {
            item.label.text = string.Empty;
        }
        else
        {
            item.label.text = CommonData.Instance.TranslatedString(itemNameID);
        }
        return item;
    }

    void Start()
    {
        OnLoadComplete();
    }

    void OnLoadError(int index, string error)
    {
        Debug.LogWarning("PrepaidGiftButton Load SFX Error!");
    }

    void OnLoadComplete()
    {
        // AddWidgetCollider fits a BoxCollider to the widgets. The next lines then replace its
        // bounds with an 80×80 box centred on the item, so the hit area is the same whatever the
        // icon size.
        NGUITools.AddWidgetCollider(this.gameObject);
        this._collider = this.GetComponent<BoxCollider>();
        this._collider.center = new Vector3(0f, 0f, 0f);
        this._collider.size = new Vector3(80f, 80f, 1f);
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
