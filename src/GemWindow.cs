/*
 * Declares Inspector-assigned references for a gem window: gem slots with textures, checkboxes and
 * buttons, action buttons, an info panel with two stat labels and icon sets, a tip shown when no
 * gem is equipped, and a resonance panel with money, name and info labels.
 */
using UnityEngine;
using System;
using Game;

public class GemWindow : MonoBehaviour
{
    private static Action Close;

    public TreasureBtn[] Gem;
    public UITexture[] GemTexture;
    public TreasureBtn SelectedGem;
    public UICheckbox[] GemCheckBox;
    public UIButton[] GemButtons;
    public UIButton CloseButton;
    public UIButton ExchangeButton;
    public UIButton UpgradeButton;
    public UIButton ResonanceButton;
    public UIButton DetailButton;

    public GameObject GemInfo;
    public UILabel GemInfoName;
    public UILabel GemInfoUpgradeLevel;
    public UILabel GemInfoStatus1;
    public UILabel GemInfoStatus2;
    public GameObject[] Status1Icons;
    public GameObject[] Status2Icons;

    public GameObject NoEquipedGemTip;

    public GameObject Resonance;
    public UILabel ResonanceMoney;
    public UILabel ResonanceName;
    public UILabel ResonanceInfo;

    private UICardInfoPage _uiCardInfoPage;
    private UIPageManager manager;
    private Game.Card _infoCard;

    void Start()
    {
    }

    void Update()
    {
    }
}
