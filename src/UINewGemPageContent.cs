/*
 * Holds editor-assigned references for the gem page: gem buttons and textures, per-gem stat
 * panels, resonance buttons, labels and objects, and hole-opening tips. UINewGemStatus groups one
 * gem's stat labels and two rows of stat icons, indexed as its comments describe. Neither class
 * has behaviour; other code fills them in.
 */
using UnityEngine;

public class UINewGemPageContent : MonoBehaviour
{
    public TreasureBtn[] GemButton;
    public UITexture[] GemTexture;
    public UINewGemStatus[] NewGemStatus;
    public UIButton ChangeResonanceButton;
    public UIButton ResonanceInfoButton;
    public UIButton FirstResonanceButton;
    public UILabel ResonanceMoney;
    public UILabel ResonanceName;
    public UILabel ResonanceInfo;

    public GameObject ResonanceTip;
    public GameObject Resonance;
    public GameObject ResonanceLight;
    /// <summary>开孔操作按钮</summary>
    public GameObject[] GemOpenTip;
}

public class UINewGemStatus : MonoBehaviour
{
    /// <summary>Status
    /// 0 : ATK
    /// 1 : DEF
    /// 2 : DODGE
    /// 3 : HP
    /// 4:Star
    /// 0-1 star : 基础属性
    /// 2-3 star : 加成2
    /// 4-5 star : 加成3
    /// </summary>
    public UILabel[] StatusLabel;

    /// <summary>
    /// 0 : ATK
    /// 1 : DEF
    /// 2 : DODGE
    /// 3 : HP
    /// </summary>
    public GameObject[] Status1Icon;
    /// <summary>
    /// 0 : ATK
    /// 1 : DEF
    /// 2 : DODGE
    /// 3 : HP
    /// </summary>
    public GameObject[] Status2Icon;
}
