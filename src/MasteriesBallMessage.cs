/*
 * Shows a masteries detail popup that holds labels, upgrade and cost widgets and a close button.
 * init must run first: it places the popup, wires the close button and puts the whole hierarchy on
 * the Default layer. Closing shrinks the popup to nothing, then destroys it a few frames later.
 */
using UnityEngine;
using Game;

public class MasteriesBallMessage : MonoBehaviour
{
    public ScrollPanel scrollPanel;

    public UILabel TitleLabel;
    public UILabel AbilityInfoLabel;
    public UILabel AbilityNextInfoLabel;
    public UILabel ConditionLabel;
    public UILabel PointCostLabel;

    public UILabel nowPointLabel;

    public UIButton UpgradeBtn;
    public UILabel UpgradeLabel;
    public UILabel UpgradeCostLabel;

    public UISprite nowEffectBG;
    public UISprite nextEffectBG;

    public UISprite intergralIcon_total;
    public UISprite intergralIcon_cost;

    public GameObject Arrow;

    public UIButton CloseBtn;

    /// <summary>
    /// The 0.1-second scale-down tween runs first. Destroy is put off by ten frames so the tween is
    /// likely to have played before the object is removed.
    /// </summary>
    void CloseMessage()
    {
        TweenScale.Begin(this.gameObject, 0.1f, Vector3.zero);
        CDaemon.CallAfterFrames(10, () =>
        {
            GameObject.Destroy(this.gameObject);
        });
    }

    public void init()
    {
        // Vector3.back times 615 puts the popup at (0, 0, -615). This resets any x and y offset it
        // had.
        this.gameObject.transform.localPosition = Vector3.back * 615f;

        EventDelegate.Add(CloseBtn.onClick, CloseMessage);

        this.gameObject.layer = LayerMask.NameToLayer("Default");

        // The true argument includes inactive children, so widgets shown later are already on the
        // Default layer.
        foreach (Transform t in this.gameObject.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = this.gameObject.layer;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
