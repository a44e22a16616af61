using UnityEngine;

[AddComponentMenu("NGUI/Examples/Drag and Drop Item (Example)")]
public class RoleSelectorBtn : UIDragDropItem
{
    public RoleSelector roleSelector;
    public GroupCardButton groupCardButton;
    public Game.Card card;

    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();
        // Add a UIPanel component to the dragged object in order to put it in a different panel. Although it may sound convoluted,
        // all UI elements need to be nested within panels (and ideally only one panel should be present).
        UIPanel newPanel = this.gameObject.AddComponent<UIPanel>();
        newPanel.depth = 15;

        GroupCardButton groupCardButton = this.gameObject.GetComponent<GroupCardButton>();
        groupCardButton.gameObject.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        // Reparenting to Parent takes the copy out of the scroll panel's clipping.
        groupCardButton.gameObject.transform.parent = groupCardButton.Parent.transform;

        // 設置拖拽的物件到定義的layer中的PC
        groupCardButton.gameObject.layer = LayerMask.NameToLayer("PCName");

        // 設置物件所有child的layer成同一個layer
        foreach (Transform cardButtonTransform in groupCardButton.gameObject.GetComponentsInChildren<Transform>(true))
        {
            // Every child has to share the dragged object's layer, or parts of the card render on
            // a different camera.
            cardButtonTransform.gameObject.layer = this.gameObject.layer;
        }
        groupCardButton.ScrapEXP.gameObject.SetActive(false);
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        // The selector is notified before the base release, while the drag state still exists.
        roleSelector.OnCardBtnDragFinish(surface);
        base.OnDragDropRelease(surface);
    }

    void OnPress(bool isPress)
    {
        if (isPress && roleSelector != null)
        {
            roleSelector.OnCardPress(card);
        }
    }
}
