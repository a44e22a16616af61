/*
 * Shows a VIP level's title and description text from the VIP table. It reuses an instance already
 * under the parent, or instantiates the prefab at a fixed offset.
 */
using UnityEngine;
using Game;

public class VIPLevelLable : MonoBehaviour
{
    public UILabel titleName;
    public UILabel infoLable;

    public static VIPLevelLable LevelLable(GameObject parent, int lv)
    {
        if (parent.GetComponentInChildren<VIPLevelLable>() != null)
        {
            parent.GetComponentInChildren<VIPLevelLable>().Initialize(lv);
            return parent.GetComponentInChildren<VIPLevelLable>();
        }

        VIPLevelLable levelBar = NGUITools.AddChild(parent, (Resources.Load("UILocal/Prefabs/VIPLevelLable") as GameObject)).GetComponent<VIPLevelLable>();
        levelBar.transform.localPosition = new Vector3(-180, -120, -2);
        levelBar.Initialize(lv);
        return levelBar;
    }

    public void Initialize(int lv)
    {
        // Both texts come from the same VipTable row indexed by level, so lv must be a valid key.
        titleName.text = CommonData.Instance.TranslatedString(CommonData.Instance.VipTable[lv].titleId);
        infoLable.text = CommonData.Instance.TranslatedString(CommonData.Instance.VipTable[lv].contentId);
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
