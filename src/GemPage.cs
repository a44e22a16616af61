/*
 * Drives a card's gem screen. GemPage builds the window and shows up to six equipped gems, or
 * default icons for empty slots, with details of the selected gem and the card's resonance skill;
 * its buttons lead to other pages or to server resonance requests. Show builds the panel and wires
 * the buttons, SetInfoCard supplies the card and slot and triggers a full refresh, and BackShow
 * refreshes again on return from a pushed page. A resonance result from ResonateTotem is either
 * kept at once or held as pending in a GemResonanceWindow that compares the old and new skill,
 * until the player applies or drops it through ResonateTotemReply. GemResonanceInfo is a popup
 * listing the card's resonance score, level and all six skills. Every part reads the same state:
 * _infoCard, the selected slot _index, and the shared GameApp and CommonData singletons.
 */
using System;
using Game;
using UnityEngine;

/// <summary>
/// Page registered under the name "GemPage". An instance keeps its built panel between Show calls
/// until Hide or the close button discards it.
/// </summary>
public class GemPage : UIPageManager.UIPage
{
    
    /// <summary>
    /// Used to push and pop pages. Initialize sets it, and must run before any button handler
    /// fires.
    /// </summary>
    private UIPageManager manager;
    private GameObject panel;
    private GameObject content;
    private GemWindow gemwindow;

    /// <summary>
    /// Derived from the summed gem score. The starting value of 1 is overwritten by
    /// CaculateResonanceLevelAndMoney before anything reads it.
    /// </summary>
    private int _ResonanceLevel = 1;
    /// <summary>
    /// Card whose gems are shown. Each TotemList entry is either "0" or the empty string for an
    /// empty slot, or a key into the player's CardAlbum.
    /// </summary>
    private Card _infoCard;
    /// <summary>
    /// Selected gem slot, 0 to 5. It is set by SetInfoCard or parsed from the clicked gem button's
    /// name.
    /// </summary>
    private int _index;
    /// <summary>
    /// Silver cost of one resonance. It is compared with SilverCoin before each request and shown
    /// in the compare window.
    /// </summary>
    private int _ResonanceMoney;

    /// <summary>
    /// Skill id and level from the latest resonance that the server did not keep. They are held
    /// here until the apply handler writes them to the card.
    /// </summary>
    private int _ResonatedNewID;
    private int _ResonatedNewLevel;

    /// <summary>
    /// Effect object shared by both resonance handlers. Each delayed callback destroys whichever
    /// effect the field holds at that moment.
    /// </summary>
    private GameObject _resonanceSFX;
    private GemResonanceWindow _gemResonanceWindow;

    public override string Name
    {
        get
        {
            return "GemPage";
        }
    }
    /// <summary>
    /// Destroys the panel immediately and clears the reference, so the next Show builds a new panel
    /// instead of reactivating this one.
    /// </summary>
    public override void Hide()
    {
        UnityEngine.Object.DestroyImmediate(panel);
        panel = null;
    }
    /// <summary>
    /// Only valid while panel exists. Show adds the UIPanel component before the first read.
    /// </summary>
    public override UIPanel PagePanel
    {
        get
        {
            return panel.GetComponent<UIPanel>();
        }
    }

    public override void Initialize(UIPageManager manager)
    {
        this.manager = manager;
    }

    /// <summary>
    /// If the panel already exists, it is only reactivated. Otherwise the panel is built under p's
    /// panel, so p must be non-null the first time. The panel gets depth 15, and the content's own
    /// UIPanel copies that depth. Button wiring and slot locks happen only on this build path.
    /// </summary>
    public override void Show(UIPageManager.UIPage p = null)
    {
        if (panel != null)
        {
            panel.SetActive(true);
            return;
        }
        panel = NGUITools.AddChild(p.PagePanel.gameObject);
        panel.name = "GemPagePanel";
        panel.AddComponent<UIPanel>();
        // PagePanel reads the component added on the line above, so this order must stay.
        PagePanel.depth = 15;

        // The prefab must carry a GemWindow component. Every later step reaches the labels and
        // buttons through gemwindow.
        content = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/GemWindow") as GameObject);
        NGUITools.AddChild(content).AddComponent<BlurObj>();
        content.AddComponent<UIPanel>().depth = PagePanel.depth;
        gemwindow = content.GetComponent<GemWindow>();

        // No card is shown yet at this point. SetInfoCard fills the window.
        SetButtonEvent();
        CheckGemEnable();
    }
    /// <summary>
    /// Runs when a page pushed from here is popped. It restores the alpha that FakeHiding set to
    /// zero, then re-reads every label from _infoCard.
    /// </summary>
    public override void BackShow(UIPageManager.UIPage p = null)
    {
        UnFakeHiding();
        SetWindowInfo();
    }

    /// <summary>
    /// Each filled slot adds GemScore(q)[0] + (Level − MinLevel) × GemScore(q)[1]. For example,
    /// with a base of 10, a step of 2 and a gem three levels above its minimum, that slot adds 16.
    /// The level then counts thresholds from 0 while score ≥ ResonanceScore(level): with thresholds
    /// 0, 20 and 50 and a score of 30, it ends at 2. The cost is GemResonanceMoney(0) × level +
    /// GemResonanceMoney(1). The loop has no cap, so it ends only when some threshold exceeds the
    /// score.
    /// </summary>
    private void CaculateResonanceLevelAndMoney()
    {
        //计算等级与价格
        int score = 0;
        for (int i = 0; i < 6; i++)
        {
            if (_infoCard.TotemList[i] != "0" && _infoCard.TotemList[i] != String.Empty)
            {
                Card infoCard = GameApp.Instance.SelfData.CardAlbum[_infoCard.TotemList[i]];
                int quality = infoCard.Info.Quality;
                int offset_level = infoCard.Level - infoCard.Info.MinLevel;
                score += CommonData.Instance.GameSettings.GemScore(quality)[0] + offset_level * CommonData.Instance.GameSettings.GemScore(quality)[1];
            }
        }
        _ResonanceLevel = 0;
        while (score >= CommonData.Instance.GameSettings.ResonanceScore(_ResonanceLevel))
            _ResonanceLevel++;
        _ResonanceMoney = CommonData.Instance.GameSettings.GemResonanceMoney(0) * _ResonanceLevel + CommonData.Instance.GameSettings.GemResonanceMoney(1);
        gemwindow.ResonanceMoney.text = _ResonanceMoney.ToString();
    }

    /// <summary>
    /// Refreshes the gem icons, the selected gem, the resonance button, then the level and cost.
    /// The skill labels are rewritten only when TotemSkillID is nonzero; otherwise they keep their
    /// previous text.
    /// </summary>
    private void SetWindowInfo()
    {
        SetGems();
        SetSelectedGemInfo();
        CheckCanResonance();
        CaculateResonanceLevelAndMoney();
        if (_infoCard.TotemSkillID != 0)
            SetResonanceInfo(_infoCard.TotemSkillID, _infoCard.TotemSkillLv);
    }

    /// <summary>
    /// Must run after Show, because it writes to gemwindow. It also ticks the checkbox for the
    /// given slot before the refresh.
    /// </summary>
    public void SetInfoCard(Card infoCard, int index)
    {
        _infoCard = infoCard;
        _index = index;
        gemwindow.GemCheckBox[index].isChecked = true;
        SetWindowInfo();
    }

    /// <summary>
    /// Only slots 0 to 3 are checked, so slots 4 and 5 may stay empty. The resonance button is
    /// shown only when all four hold a gem.
    /// </summary>
    private void CheckCanResonance()
    {
        bool allSlotsFilled = true;
        for (int i = 0; i < 4; i++)
        {
            if (_infoCard.TotemList[i] == "0" || _infoCard.TotemList[i] == String.Empty)
            {
                allSlotsFilled = false;
            }
        }
        if (allSlotsFilled)
            gemwindow.Resonance.SetActive(true);
        else
            gemwindow.Resonance.SetActive(false);
    }

    /// <summary>
    /// For a filled slot, this shows the info block with the upgrade as Level − MinLevel: a gem at
    /// level 7 with a minimum of 5 reads "+2". For an empty slot, it hides the block and shows the
    /// no-gem tip instead.
    /// </summary>
    private void SetSelectedGemInfo()
    {
        if (_infoCard.TotemList[_index] != "0" && _infoCard.TotemList[_index] != String.Empty)
        {
            var card = GameApp.Instance.SelfData.CardAlbum[_infoCard.TotemList[_index]];
            gemwindow.GemInfo.SetActive(true);
            gemwindow.NoEquipedGemTip.SetActive(false);
            gemwindow.SelectedGem.SetCardInfo(card);
            gemwindow.GemInfoName.text = card.Info.Name;
            gemwindow.GemInfoUpgradeLevel.text = CommonData.Instance.TranslatedString(5063502) + "：+" + (card.Level - card.Info.MinLevel).ToString();
            SetGemStatus();
        }
        else
        {
            gemwindow.GemInfo.SetActive(false);
            gemwindow.NoEquipedGemTip.SetActive(true);
        }
    }

    /// <summary>
    /// Shows up to two nonzero stats, searched in the order health, skill, attack, int. With points
    /// {0, 5, 0, 7}, the first search stops at index 1; the second starts at 2, skips the zero and
    /// stops at 3. If only the last stat is nonzero, or all are zero, both searches stop at index 3
    /// and the same stat is shown twice.
    /// </summary>
    private void SetGemStatus()
    {
        int[] points = new int[]
        {
            GameApp.Instance.SelfData.CardAlbum[_infoCard.TotemList[_index]].HealthPoint,
            GameApp.Instance.SelfData.CardAlbum[_infoCard.TotemList[_index]].SKillPoint,
            GameApp.Instance.SelfData.CardAlbum[_infoCard.TotemList[_index]].AttackValue,
            GameApp.Instance.SelfData.CardAlbum[_infoCard.TotemList[_index]].IntPoint
        };
        // Matched to points by position, so both arrays must keep the same order.
        int[] PointLabels = new int[]
        {
            5000041,//MaxHealth
            5000042,//SKill
            5000043,//Attack
            5000044//Int
        };

        //reset
        for (int i = 0; i < 4; i++)
        {
            gemwindow.Status1Icons[i].SetActive(false);
            gemwindow.Status2Icons[i].SetActive(false);
        }

        gemwindow.GemInfoStatus1.text = String.Empty;
        gemwindow.GemInfoStatus2.text = String.Empty;

        // The index < 3 guard stops the search at the last entry, so neither loop reads past the
        // four stats.
        int index = 0;
        while (points[index] == 0)
        {
            if (index < 3)
                index++;
            else
                break;
        }
        gemwindow.GemInfoStatus1.text = CommonData.Instance.TranslatedString(PointLabels[index]) + "：" + points[index].ToString();
        gemwindow.Status1Icons[index].SetActive(true);
        // Steps past the stat already shown, so the second search starts after it.
        if (index < 3) index++;
        while (points[index] == 0)
        {
            if (index < 3)
                index++;
            else
                break;
        }
        gemwindow.GemInfoStatus2.text = CommonData.Instance.TranslatedString(PointLabels[index]) + "：" + points[index].ToString();
        gemwindow.Status2Icons[index].SetActive(true);
    }

    /// <summary>
    /// An empty slot shows a default icon taken from the gem table row at InfoID / 100; for
    /// example, 12345 uses row 123. The default card id is gemId × 100 + 10, so gem 45 becomes
    /// 4510, and its HeadIcon is loaded from Texture/Icon/. A gem id of 0 hides the icon.
    /// </summary>
    private void SetGems()
    {
        int[] DefaultGemIds = new int[6];
        DefaultGemIds[0] = CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Gem1;
        DefaultGemIds[1] = CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Gem2;
        DefaultGemIds[2] = CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Gem3;
        DefaultGemIds[3] = CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Gem4;
        DefaultGemIds[4] = CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Gem5;
        DefaultGemIds[5] = CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Gem6;

        for (int i = 0; i < 6; i++)
        {
            if (_infoCard.TotemList[i] != "0" && _infoCard.TotemList[i] != String.Empty)
            {
                gemwindow.Gem[i].gameObject.SetActive(true);
                gemwindow.Gem[i].SetCardInfo(GameApp.Instance.SelfData.CardAlbum[_infoCard.TotemList[i]]);
            }
            else
            {
                gemwindow.Gem[i].gameObject.SetActive(false);
                if (DefaultGemIds[i] != 0)
                {
                    gemwindow.GemTexture[i].gameObject.SetActive(true);
                    Card card = MainUIGeneral.GenerateDefaultCard(DefaultGemIds[i] * 100 + 10);
                    gemwindow.GemTexture[i].mainTexture = Resources.Load("Texture/Icon/" + card.Info.Appearance.HeadIcon) as Texture;
                }
                else
                    gemwindow.GemTexture[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Activates the item if needed, then shows Data as a normal, unused card sorted by rank, with
    /// the lock and amount hidden and the surpass point off.
    /// </summary>
    private void SetCardButton(GameObject item, Card Data)
    {
        if (!item.activeSelf)
            item.SetActive(true);

        CardButton cb = item.GetComponent<CardButton>();
        CardButton.Property property = new CardButton.Property();
        // Sets the global long-press flag before the button is shown.
        Main.Instance.isLongPress = true;
        property.card = Data;
        property.enableState = CardEnable.Normal;
        property.isUsing = false;
        property.sortType = SortType.Rank;
        property.isLockShow = false;
        property.isAmountShow = false;
        cb.ShowCardButton(property);
        cb.EnableSurpassPoint(false);
    }
    /// <summary>
    /// Slot i is locked when the player's level is below GemOpenLevel(i). Its collider is turned
    /// off so clicks never reach the handler, and its "Lock" child is shown. The six checks are
    /// independent of each other, and nothing here unlocks a slot.
    /// </summary>
    private void CheckGemEnable()
    {//开启
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(5))
        {
            gemwindow.GemButtons[5].gameObject.GetComponent<BoxCollider>().enabled = false;
            // The button needs a child named "Lock"; FindChild returns null otherwise.
            gemwindow.GemButtons[5].transform.FindChild("Lock").gameObject.SetActive(true);
        }
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(4))
        {
            gemwindow.GemButtons[4].gameObject.GetComponent<BoxCollider>().enabled = false;
            gemwindow.GemButtons[4].transform.FindChild("Lock").gameObject.SetActive(true);
        }
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(3))
        {
            gemwindow.GemButtons[3].gameObject.GetComponent<BoxCollider>().enabled = false;
            gemwindow.GemButtons[3].transform.FindChild("Lock").gameObject.SetActive(true);
        }
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(2))
        {
            gemwindow.GemButtons[2].gameObject.GetComponent<BoxCollider>().enabled = false;
            gemwindow.GemButtons[2].transform.FindChild("Lock").gameObject.SetActive(true);
        }
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(1))
        {
            gemwindow.GemButtons[1].gameObject.GetComponent<BoxCollider>().enabled = false;
            gemwindow.GemButtons[1].transform.FindChild("Lock").gameObject.SetActive(true);
        }
        if (GameApp.Instance.SelfData.Level < CommonData.Instance.GameSettings.GemOpenLevel(0))
        {
            gemwindow.GemButtons[0].gameObject.GetComponent<BoxCollider>().enabled = false;
            gemwindow.GemButtons[0].transform.FindChild("Lock").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// The name key is 700000000 + id and the description key is 700000000 + id × 100 + level. For
    /// example, skill 12 at level 3 uses keys 700000012 and 700001203.
    /// </summary>
    private void SetResonanceInfo(int skillID,int SkillLv)
    {
        gemwindow.ResonanceName.text = CommonData.Instance.TranslatedString(700000000 + skillID) + CommonData.Instance.TranslatedString(5000214) + SkillLv.ToString();
        gemwindow.ResonanceInfo.text = CommonData.Instance.TranslatedString(700000000 + skillID * 100 + SkillLv);
    }

    #region EventHandle
    /// <summary>
    /// All six gem buttons share one handler, which tells the slots apart by the clicked object's
    /// name.
    /// </summary>
    private void SetButtonEvent()
    {
        EventDelegate.Add(gemwindow.CloseButton.onClick, OnCloseButtonClick);
        EventDelegate.Add(gemwindow.ExchangeButton.onClick, OnExchangeButtonClick);
        EventDelegate.Add(gemwindow.UpgradeButton.onClick, OnUpgradeButtonClick);
        EventDelegate.Add(gemwindow.ResonanceButton.onClick, OnResonanceButtonClick);
        EventDelegate.Add(gemwindow.DetailButton.onClick, OnDetailButtonClick);
        for (int i = 0; i < 6; i++)
        {
            EventDelegate.Add(gemwindow.GemButtons[i].onClick, OnGemButtonsClick);
        }
    }
    /// <summary>
    /// Like every handler below, it does nothing while IsClickBtn is set. It sets the flag and
    /// calls BtnClickCD before acting, so repeated clicks are ignored. Clearing panel after the pop
    /// makes the next Show build a new panel.
    /// </summary>
    private void OnCloseButtonClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            this.manager.PopPage();
            Destroy(content);
            panel = null;
        }
    }
    /// <summary>
    /// The button's GameObject name must be a slot number from "0" to "5". Convert.ToInt32 throws
    /// on a non-numeric name, and a number above 5 runs past the arrays.
    /// </summary>
    private void OnGemButtonsClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            string name = UIButton.current.gameObject.name;
            _index = System.Convert.ToInt32(name);
            gemwindow.GemCheckBox[_index].isChecked = true;
            if (_infoCard.TotemList[_index] == "0" || _infoCard.TotemList[_index] == string.Empty)
            {
                // After 10 frames, the content is made invisible through its alpha and the replace
                // page is pushed with the slot passed as _index + 3. BackShow later restores the
                // content.
                CDaemon.CallAfterFrames(10, () =>
                {
                    FakeHiding();
                    GameObject replacePage = manager.PushPage("ReplaceWeaponPage").gameObject;
                    replacePage.GetComponent<ReplaceWeaponPage>().PassShowData(_infoCard, _index + 3);
                });
            }
            else
            {
                // A filled slot only refreshes the info block and stays on this page.
                SetSelectedGemInfo();
            }
        }
    }
    /// <summary>
    /// Opens the same replace page for the selected slot, whether it is empty or filled. The click
    /// is recorded at once, before the delayed push.
    /// </summary>
    private void OnExchangeButtonClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CDaemon.CallAfterFrames(10, () =>
            {
                FakeHiding();
                GameObject replacePage = manager.PushPage("ReplaceWeaponPage").gameObject;
                replacePage.GetComponent<ReplaceWeaponPage>().PassShowData(_infoCard, _index + 3);
            });
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.GemPage, UIButtonRecordTable.buttonName.EnterChangeGemPage);
        }
    }
    /// <summary>
    /// TreasurePage receives the TotemList entry of the selected slot, which is "0" or empty if
    /// that slot holds no gem.
    /// </summary>
    private void OnUpgradeButtonClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            CDaemon.CallAfterFrames(10, () =>
            {
                FakeHiding();
                TreasurePage page = manager.PushPage("TreasurePage").GetComponent<TreasurePage>();
                page.selectCardID = _infoCard.TotemList[_index];
            });
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.GemPage, UIButtonRecordTable.buttonName.EnterEnhanceGemPage);
        }
    }
    /// <summary>
    /// Checks coins against the cost computed at the last refresh, then asks the server to
    /// resonate. On success it refreshes the top frame and plays the effect under the panel. The
    /// result is applied after 2.4 s and the effect is removed at 2.5 s, so the result appears just
    /// before the effect goes.
    /// </summary>
    private void OnResonanceButtonClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (GameApp.Instance.SelfData.SilverCoin >= _ResonanceMoney)
            {
                GameApp.Instance.MsgHandler.ResonateTotem(_infoCard.InfoID.ToString(), (ok, msg, isSave, skillID, skillLv) =>
                {
                    if (ok)
                    {
                        Main.Instance.topFrame.Refresh();
                        _resonanceSFX = NGUITools.AddChild(panel, Resources.Load("UILocal/SFX/Gem_sfx") as GameObject);
                        CDaemon.DelayCall(2.4f, () =>
                        {
                            // isSave means the server already kept the result, so the labels and
                            // the card are updated directly. Otherwise the content is hidden and a
                            // compare window opens with the card's current skill against the new
                            // one.
                            if (isSave)
                            {
                                SetResonanceInfo(skillID, skillLv);
                                _infoCard.TotemSkillID = skillID;
                                _infoCard.TotemSkillLv = skillLv;
                            }
                            else
                            {
                                content.gameObject.SetActive(false);
                                _gemResonanceWindow = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/GemResonanceWindow") as GameObject).GetComponent<GemResonanceWindow>();
                                _gemResonanceWindow.SetResonanceInfo(_infoCard.TotemSkillID, _infoCard.TotemSkillLv, skillID, skillLv);
                                _gemResonanceWindow.SetCost(_ResonanceMoney);
                                // The window's three buttons call back into this page. The new
                                // result is stored so the apply handler can write it to the card.
                                EventDelegate.Add(_gemResonanceWindow.ApplyButton.onClick, OnResonanceApplyClick);
                                EventDelegate.Add(_gemResonanceWindow.AgainButton.onClick, OnResonanceAgainClick);
                                EventDelegate.Add(_gemResonanceWindow.DropButton.onClick, OnResonanceDropClick);
                                _ResonatedNewID = skillID;
                                _ResonatedNewLevel = skillLv;
                            }
                        });
                        CDaemon.DelayCall(2.5f, () =>
                        {
                            Destroy(_resonanceSFX);
                            _resonanceSFX = null;
                        });
                    }
                    else
                    {
                        UIMessageBoxInfo mboxInfo=new UIMessageBoxInfo();
                        mboxInfo.title=CommonData.Instance.TranslatedString(5000031);
                        mboxInfo.infomation=CommonData.Instance.TranslatedString(5063517);
                        mboxInfo.okString=CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(mboxInfo, panel, new System.Action[] { null });
                    }
                });
            }
            else
            {
                UIMessageBoxInfo mboxInfor=new UIMessageBoxInfo();
                mboxInfor.title=CommonData.Instance.TranslatedString(5000031);
                mboxInfor.infomation=CommonData.Instance.TranslatedString(5000179);
                mboxInfor.okString=CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(mboxInfor,panel,new System.Action[] { null });

            }
            // The click is recorded whether or not a request was sent.
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.GemPage, UIButtonRecordTable.buttonName.ResonanceGem);
        }
    }
    /// <summary>
    /// Adds a new info popup under the panel on every click. The popup closes itself through its
    /// own OnCloseClick.
    /// </summary>
    private void OnDetailButtonClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameObject resonanceInfo = NGUITools.AddChild(panel, Resources.Load("UILocal/Prefabs/GemResonanceInfo") as GameObject);
            resonanceInfo.GetComponent<GemResonanceInfo>().SetCard(_infoCard);
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.GemPage, UIButtonRecordTable.buttonName.SeeResonanceDetail);
        }
    }

    /// <summary>
    /// Accepts the pending result with the server. On success it shows the content again, closes
    /// the compare window, and writes the stored id and level to the labels and the card. On
    /// failure the window stays open and a message box is shown.
    /// </summary>
    private void OnResonanceApplyClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            GameApp.Instance.MsgHandler.ResonateTotemReply(_infoCard.InfoID.ToString(), true, (ok, msg) =>
            {
                if (ok)
                {
                    content.gameObject.SetActive(true);
                    _gemResonanceWindow.OnCloseClick();
                    SetResonanceInfo(_ResonatedNewID, _ResonatedNewLevel);
                    _infoCard.TotemSkillID = _ResonatedNewID;
                    _infoCard.TotemSkillLv = _ResonatedNewLevel;
                }
                else
                {
                    UIMessageBoxInfo mboxInfo=new UIMessageBoxInfo();
                    mboxInfo.title=CommonData.Instance.TranslatedString(5000031);
                    mboxInfo.infomation=CommonData.Instance.TranslatedString(5063518);
                    mboxInfo.okString=CommonData.Instance.TranslatedString(5000014);
                    UIMessageBox.Show(mboxInfo, panel, new System.Action[] { null });
                }
            });
        }
    }
    /// <summary>
    /// Resonates again from the compare window, with the effect parented to that window. After 2.5
    /// s it removes the effect and refreshes the window's new side, while the old side still reads
    /// the card's saved skill. The card itself changes only on apply. This click is not recorded.
    /// </summary>
    private void OnResonanceAgainClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;
            Main.Instance.BtnClickCD();
            if (GameApp.Instance.SelfData.SilverCoin >= _ResonanceMoney)
            {
                GameApp.Instance.MsgHandler.ResonateTotem(_infoCard.InfoID.ToString(), (ok, msg, isSave, skillID, skillLv) =>
                {
                    if (ok)
                    {
                        Main.Instance.topFrame.Refresh();
                        _resonanceSFX = NGUITools.AddChild(_gemResonanceWindow.gameObject, Resources.Load("UILocal/SFX/Gem_sfx") as GameObject);
                        CDaemon.DelayCall(2.5f, () =>
                        {
                            Destroy(_resonanceSFX);
                            _resonanceSFX = null;
                            _gemResonanceWindow.SetResonanceInfo(_infoCard.TotemSkillID, _infoCard.TotemSkillLv, skillID, skillLv);
                            _ResonatedNewID = skillID;
                            _ResonatedNewLevel = skillLv;
                        });
                    }
                    else
                    {
                        UIMessageBoxInfo mboxInfo=new UIMessageBoxInfo();
                        mboxInfo.title=CommonData.Instance.TranslatedString(5000031);
                        mboxInfo.infomation=CommonData.Instance.TranslatedString(5063517);
                        mboxInfo.okString=CommonData.Instance.TranslatedString(5000014);
                        UIMessageBox.Show(mboxInfo, panel, new System.Action[] { null });
                    }
                });
            }
            else
            {
                UIMessageBoxInfo mboxInfor=new UIMessageBoxInfo();
                mboxInfor.title=CommonData.Instance.TranslatedString(5000031);
                mboxInfor.infomation=CommonData.Instance.TranslatedString(5000179);
                mboxInfor.okString=CommonData.Instance.TranslatedString(5000014);
                UIMessageBox.Show(mboxInfor, panel, new System.Action[] { null });

            }
        }
    }

    /// <summary>
    /// Declines the pending result with the server and brings the main content back (the drop
    /// button also closes the compare window itself). The card's skill stays as it was.
    /// </summary>
    private void OnResonanceDropClick()
    {
        if (!GameApp.Instance.SelfData.IsClickBtn)
        {
            GameApp.Instance.SelfData.IsClickBtn = true;

            Main.Instance.BtnClickCD();

            // No callback is passed, so the content is shown right away without waiting for the
            // server's answer.
            GameApp.Instance.MsgHandler.ResonateTotemReply(_infoCard.InfoID.ToString(), false);
            content.gameObject.SetActive(true);
        }
    }

    #endregion

    /// <summary>
    /// Makes the content invisible through alpha instead of deactivating it, so its objects and
    /// state stay intact while another page covers it. UnFakeHiding reverses this.
    /// </summary>
    private void FakeHiding()
    {
        content.GetComponent<UIPanel>().alpha = 0f;
    }

    private void UnFakeHiding()
    {
        content.GetComponent<UIPanel>().alpha = 1f;
    }

    private void CleanUp()
    { 
    }
}



/// <summary>
/// Popup that shows a card's resonance score and level and lists all six resonance skills from the
/// gem table. SetCard fills it.
/// </summary>
public class GemResonanceInfo : MonoBehaviour
{
    public UILabel ResonanceLevel;
    public UILabel ResonancePoint;
    public UILabel[] ResonanceSkillNames;
    public UILabel[] ResonanceSkillInfos;

    private Card _infoCard;

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void SetCard(Card infoCard)
    {
        _infoCard = infoCard;
        SetResonanceLevel();
        SetAllResonanceInfo();
    }

    /// <summary>
    /// The score here multiplies the step by the gem's full Level rather than Level − MinLevel.
    /// Level counting stops once it reaches 9, so a score past every threshold shows 9. Both texts
    /// are translated templates with "&lt;$t&gt;" replaced by the number.
    /// </summary>
    private void SetResonanceLevel()
    {
        int score = 0;
        for (int i = 0; i < 6; i++)
        {
            if (_infoCard.TotemList[i] != "0" && _infoCard.TotemList[i] != String.Empty)
            {
                Card infoCard = GameApp.Instance.SelfData.CardAlbum[_infoCard.TotemList[i]];
                int quality = infoCard.Info.Quality;
                int offset_level = infoCard.Level;
                score += CommonData.Instance.GameSettings.GemScore(quality)[0] + offset_level * CommonData.Instance.GameSettings.GemScore(quality)[1];
            }
        }
        int resonance_level = 0;
        while (resonance_level <= 8)
        {
            if (score >= CommonData.Instance.GameSettings.ResonanceScore(resonance_level))
                resonance_level++;
            else
                break;
        }
        ResonanceLevel.text = CommonData.Instance.TranslatedString(5063522).Replace("<$t>", resonance_level.ToString());
        ResonancePoint.text = CommonData.Instance.TranslatedString(5063523).Replace("<$t>", score.ToString());
    }

    /// <summary>
    /// The row is again InfoID / 100. Name keys are 700000000 + skill, and description keys are
    /// 700000000 + skill × 100; for example, skill 12 gives 700000012 and 700001200. Each name
    /// appends the range "1～10" after the level word.
    /// </summary>
    private void SetAllResonanceInfo()
    {
        int[] SkillName_int = new int[6];
        SkillName_int[0] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill1;
        SkillName_int[1] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill2;
        SkillName_int[2] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill3;
        SkillName_int[3] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill4;
        SkillName_int[4] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill5;
        SkillName_int[5] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill6;
        int[] SkillInfo_int = new int[6];
        SkillInfo_int[0] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill1 * 100;
        SkillInfo_int[1] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill2 * 100;
        SkillInfo_int[2] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill3 * 100;
        SkillInfo_int[3] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill4 * 100;
        SkillInfo_int[4] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill5 * 100;
        SkillInfo_int[5] = 700000000 + CommonData.Instance.GemTable.Data[_infoCard.InfoID / 100].Skill6 * 100;

        ResonanceSkillNames[0].text = CommonData.Instance.TranslatedString(SkillName_int[0]) + CommonData.Instance.TranslatedString(5000214) + "1～10";
        ResonanceSkillNames[1].text = CommonData.Instance.TranslatedString(SkillName_int[1]) + CommonData.Instance.TranslatedString(5000214) + "1～10";
        ResonanceSkillNames[2].text = CommonData.Instance.TranslatedString(SkillName_int[2]) + CommonData.Instance.TranslatedString(5000214) + "1～10";
        ResonanceSkillNames[3].text = CommonData.Instance.TranslatedString(SkillName_int[3]) + CommonData.Instance.TranslatedString(5000214) + "1～10";
        ResonanceSkillNames[4].text = CommonData.Instance.TranslatedString(SkillName_int[4]) + CommonData.Instance.TranslatedString(5000214) + "1～10";
        ResonanceSkillNames[5].text = CommonData.Instance.TranslatedString(SkillName_int[5]) + CommonData.Instance.TranslatedString(5000214) + "1～10";

        ResonanceSkillInfos[0].text = CommonData.Instance.TranslatedString(SkillInfo_int[0]);
        ResonanceSkillInfos[1].text = CommonData.Instance.TranslatedString(SkillInfo_int[1]);
        ResonanceSkillInfos[2].text = CommonData.Instance.TranslatedString(SkillInfo_int[2]);
        ResonanceSkillInfos[3].text = CommonData.Instance.TranslatedString(SkillInfo_int[3]);
        ResonanceSkillInfos[4].text = CommonData.Instance.TranslatedString(SkillInfo_int[4]);
        ResonanceSkillInfos[5].text = CommonData.Instance.TranslatedString(SkillInfo_int[5]);
    }


    /// <summary>
    /// Plays the cancel sound and shrinks the "Content" child to zero over 0.2 s. It then destroys
    /// the object at 0.22 s, after the tween ends. Invoke finds Leave by its name, so renaming
    /// Leave breaks the close.
    /// </summary>
    public void OnCloseClick()
    {
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        TweenScale.Begin(transform.FindChild("Content").gameObject, 0.2f, Vector3.zero);
        Invoke("Leave", 0.22f);
    }
    private void Leave()
    {
        Destroy(this.gameObject);
    }
}


/// <summary>
/// Compare window for a resonance result the server did not keep. It shows the old and new skill
/// and the cost, and its three buttons are bound by GemPage.
/// </summary>
public class GemResonanceWindow : MonoBehaviour
{
    public UIButton ApplyButton;
    public UIButton AgainButton;
    public UIButton DropButton;

    //old resonance info
    public UILabel OldSkillName;
    public UILabel OldSkillInfo;

    //new resonance info
    public UILabel NewSkillName;
    public UILabel NewSkillInfo;

    //need money
    public UILabel Cost; 

    /// <summary>
    /// Static, so it is shared by every window. It is called on close when set.
    /// </summary>
    private static System.Action Close;

    void Start()
    {
        // Moves the window onto the Default layer on its first frame.
        this.gameObject.layer = LayerMask.NameToLayer("Default");
    }

    void Update()
    {

    }

    /// <summary>
    /// Uses the same key scheme as GemPage.SetResonanceInfo: id alone for the name, and id × 100 +
    /// level for the description.
    /// </summary>
    public void SetResonanceInfo(int oldId,int oldLv,int newId,int newLv)
    {
        OldSkillName.text = CommonData.Instance.TranslatedString(700000000 + oldId) + CommonData.Instance.TranslatedString(5000214) + oldLv.ToString();
        OldSkillInfo.text = CommonData.Instance.TranslatedString(700000000 + oldId * 100 + oldLv);
        NewSkillName.text = CommonData.Instance.TranslatedString(700000000 + newId) + CommonData.Instance.TranslatedString(5000214) + newLv.ToString();
        NewSkillInfo.text = CommonData.Instance.TranslatedString(700000000 + newId * 100 + newLv);
    }

    public void SetCost(int money)
    {
        Cost.text = money.ToString();
    }

    /// <summary>
    /// Calls Close before the sound and the same 0.2 s shrink and 0.22 s destroy used by the info
    /// popup.
    /// </summary>
    public void OnCloseClick()
    {
        if (Close != null)
            Close();
        GameAudioManager.PlaySound(MainUIGeneral.SoundCancel);
        TweenScale.Begin(transform.FindChild("Content").gameObject, 0.2f, Vector3.zero);
        Invoke("Leave", 0.22f);
    }
    private void Leave()
    {
        Destroy(this.gameObject);
    }
}
