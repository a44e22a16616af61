/*
 * Shows the result of feeding a card. It works out the card's final level and its skill-slot-1
 * level up front, then animates the gain one level at a time. Show or Show_1 instantiate a prefab
 * and call Initialize. Initialize scales the exp by the ratio, builds finalCard, fills the widgets
 * and starts loading the effect assets. The load callback starts the card exp count, which loops
 * through ExpCount and SliderCountEnd via Invoke while advancing mainCard in place. The skill exp
 * count then runs the same way, and CountFinish jumps every widget straight to finalCard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//餵食經驗計算頁面
public class FeedCaculatePage : MonoBehaviour
{
  public delegate void CallBack();

  #region 常數
  /// <summary>
  /// String IDs for the first four stat labels, in the same order as totleProperties indices 0 to
  /// 3.
  /// </summary>
  private int [] propertyStrIDs = new int[] {5000122, 5000123, 5000124, 5000125};
  #endregion

  #region 儲存參數

  /// <summary>
  /// mainCard is advanced level by level during the animation; finalCard is the precomputed end
  /// state that CountFinish jumps to.
  /// </summary>
  private Game.Card mainCard;
  private Game.Card finalCard;

  private int expTotal;
  private int skExpTotal;

  private int skillLVGain;
  private float expRatio;
  private bool isSkillUp = false;
  private bool isExpCountFinish;
  /// <summary>
  /// Level label scale captured once in Initialize, so repeated level-up tweens always return to
  /// this size instead of compounding.
  /// </summary>
  private Vector3 labelBasicSize = new Vector3();

  /// <summary>
  /// Snapshot of the starting HP, skill point, attack, int and level, shown in properties_B as the
  /// before values while properties shows the current card.
  /// </summary>
  private int[] totleProperties = new int[5];
  #endregion

  #region 按鈕代理
  private UICountSlider countSlider;
  private UICountLabel countLabel;

  private UICountSlider countSkSlider;
  private UICountLabel countSkLabel;

  private CardButton cardButton;
  private GameObject screenBtn;
  #endregion
  
  #region Assets
  private ABAssetModel assetModel;

  private GameObject lvUpSFX;

  private GameObject skillUpSFX;
  #endregion

  #region 頁面UI
  private GameObject contents;
  private UIGeneralTopTitle topTitle;

  public UILabel titleLabel;

  public UIButton backBtn;
  public UIImageButton passBtn;
  public GameObject bigSkipBtn;
  public GameObject bigBackBtn;

  public UILabel cardName;
  public GameObject cardBtnPos;
  public UILabel cardRamainLabel;

  public UILabel lv;
  public UILabel lvValue;
  public UILabel exp;
  public UILabel expValue;
  public UILabel lastExp;
  public UILabel lastExpValue;
  public GameObject expBar;

  public GameObject skExpObj;
  public UILabel skExpLabel;
  public UILabel lastSkExp;
  public UILabel lastSkExpValue;
  public GameObject skExpBar;

  public List<UILabel> properties;
  public List<UILabel> properties_B;
  public List<SkillInfoBar> skillBar;
  public bool isShowLvUpPage = false;

  #endregion

  /// <summary>
  /// Show and Show_1 differ only in which prefab they instantiate; both place it and call
  /// Initialize.
  /// </summary>
  public static FeedCaculatePage Show(GameObject parent, Vector3 localPosition, Game.Card card, int exp, float expRatio, int skillLVGain, int skillExp, CallBack onBackFN)
  {
    FeedCaculatePage feedCaculatePage = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FeedCaculatePage") as GameObject).GetComponent<FeedCaculatePage>();
    feedCaculatePage.transform.localPosition = localPosition;
    feedCaculatePage.Initialize(card, exp, expRatio, skillLVGain, skillExp, onBackFN);
    return feedCaculatePage;
  }
  public static FeedCaculatePage Show_1(GameObject parent, Vector3 localPosition, Game.Card card, int exp, float expRatio, int skillLVGain, int skillExp, CallBack onBackFN)
  {
    FeedCaculatePage feedCaculatePage = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/FeedCaculatePage_1") as GameObject).GetComponent<FeedCaculatePage>();
    feedCaculatePage.transform.localPosition = localPosition;
    feedCaculatePage.Initialize(card, exp, expRatio, skillLVGain, skillExp, onBackFN);
    return feedCaculatePage;
  }

  void Start()
  {
  }
  CallBack OnBack;

  /// <summary>
  /// Entry point after instantiation. It must run before anything else here, because it fills every
  /// field the counting steps and OnDestroy rely on.
  /// </summary>
  public void Initialize(Game.Card card, int exp, float ratio, int skillLVGain, int skillExp, CallBack onBackFN)
  {
    mainCard = card;
    totleProperties[0] = mainCard.HealthPoint;
    totleProperties[1] = mainCard.SKillPoint;
    totleProperties[2] = mainCard.AttackValue;
    totleProperties[3] = mainCard.IntPoint;
    totleProperties[4] = mainCard.Level;
    // The int cast truncates: exp 301 at ratio 1.5 gives 451.5, stored as 451. Skill exp is scaled
    // the same way below.
    expTotal = (int)(exp * ratio); //這次餵食的總EXP=基本EXP*倍率
    expRatio = ratio;
    skExpTotal = (int)(skillExp * ratio);
    this.skillLVGain = skillLVGain;
    this.OnBack = onBackFN;

    // finalCard is computed before any animation, so skipping or finishing early can show the end
    // state at once.
    finalCard = GenerateFinialCard(mainCard, expTotal, skExpTotal);
    // Read here before any tween has touched the level label.
    labelBasicSize = lvValue.transform.localScale;
    SetupUIWidget(mainCard);

    List<string> assetPathList = new List<string>();
    assetPathList.Add("UILocal/SFX/level_up_ball");
    if(CommonData.lang == CommonData.Lang.EN) {
      assetPathList.Add("UILocal/SFX/ui_skill_up_en");
    } else {
      assetPathList.Add("UILocal/SFX/ui_skill_up");
    }

    ABAssetModel.Listener listener = new ABAssetModel.Listener();
    listener.onLoadComplete = LoadAssetFinish;

    assetModel = new ABAssetModel();
    // Counting starts only from LoadAssetFinish, since the level-up effect needs the loaded
    // level_up_ball asset.
    assetModel.InceptTask(assetPathList, listener, false);

  }
  
  void LoadAssetFinish(int index)
  {
    // A card already at max level skips the card exp animation but still goes through
    // ExpCountFinish, so skill exp can still be counted.
    if(mainCard.IsMaxLevel == false) {
      StartExpCount();
    } else { // 已經是最高等 ExpCount跳過
      ExpCountFinish();
    }
    
  }

  /// <summary>
  /// Simulates the gain on a copy. Example: ExpToNextLV 100 and exp 250 gives one level with 150
  /// left; if the next level needs 120, another level with 30 left; then Exp becomes 30. Any exp
  /// left at max level is dropped.
  /// </summary>
  Game.Card GenerateFinialCard(Game.Card mainCard, int exp, int skExp)
  {
    Game.Card finalCard = null;
    mainCard.CopyTo(ref finalCard);
    int totalExpTemp = exp;
    while(totalExpTemp > 0) {
      if(finalCard.IsMaxLevel) {
        break;
      }
      // Uses >= so an exact amount levels up and leaves Exp at 0.
      if((totalExpTemp - finalCard.ExpToNextLV) >= 0) {
        totalExpTemp -= finalCard.ExpToNextLV;
        finalCard.Level += 1;
        finalCard.Exp = 0;
      } else {
        finalCard.Exp += totalExpTemp;
        break;
      }
    }

    //sk advance
    int totalSkExpTemp = skExp;
    // Only skill slot 1 is advanced; the loop stops once that skill reaches its max level.
    int maxSkillLevel = finalCard.GetMaxSkillLevel(1);
    while(totalSkExpTemp > 0) {
      if(maxSkillLevel <= finalCard.GetSkillLevel(1)) { //滿等
        break;
      }
      int nextSkExp = finalCard.GetSkillExpToNextLV(1);
      // Strictly greater, so the equal case falls to the else branch. There, after adding the exp,
      // the check below levels the skill up when GetSkillExpToNextLV(1) reports zero or less.
      if((totalSkExpTemp - nextSkExp) > 0) {
        totalSkExpTemp -= nextSkExp;
        finalCard.SkillLevelList[1] += 1;
        finalCard.SkillExpList[1] = 0;
      } else {
        finalCard.SkillExpList[1] += totalSkExpTemp;
        if(finalCard.GetSkillExpToNextLV(1) <= 0) { //剛好滿足條件
          finalCard.SkillLevelList[1] += 1;
          finalCard.SkillExpList[1] = 0;
        }
        break;
      }
    }
    return finalCard;
  }

  #region SetupUIWidget

  /// <summary>
  /// Order matters: SetupCardButton creates cardButton before SetupCardData uses it, and
  /// SetupCounter must run before any count step.
  /// </summary>
  private void SetupUIWidget(Game.Card mainCard)
  {
    SetupTopBar();
    SetupAniTop();
    SetupCardButton();
    SetupCardData(mainCard);
    SetupCounter();
    SetupScreenButton();
    SetupLabelTweenAlpha();
  }

  /// <summary>
  /// Localises the buttons, wires clicks to OnBtnClick with double-click guards and sounds, binds
  /// Escape to the back button, and sets up the two large buttons.
  /// </summary>
  private void SetupTopBar()
  {
    titleLabel.text = CommonData.Instance.TranslatedString(5000171);
    backBtn.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000011);
    passBtn.gameObject.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5000183);
    backBtn.GetComponent<BoxCollider>().center = new Vector3(backBtn.GetComponent<BoxCollider>().center.x, backBtn.GetComponent<BoxCollider>().center.y, -10f);
    passBtn.GetComponent<BoxCollider>().center = new Vector3(passBtn.GetComponent<BoxCollider>().center.x, passBtn.GetComponent<BoxCollider>().center.y, -10f);
    // After 0.1 s, BtnPos slides the buttons 80 units down. CountFinish schedules it again if a
    // CancelInvoke removed it before it ran.
    Invoke("BtnPos", 0.1f);
    MainUIGeneral.AddUIButtonMessage(backBtn.gameObject, gameObject, "OnBtnClick", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddUIButtonMessage(passBtn.gameObject, gameObject, "OnBtnClick", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddDoubleClickPreventer(backBtn.gameObject);
    MainUIGeneral.AddDoubleClickPreventer(passBtn.gameObject);
    MainUIGeneral.AddUIButtonSoundPlayer(backBtn.gameObject, MainUIGeneral.SoundCancel);
    MainUIGeneral.AddUIButtonSoundPlayer(passBtn.gameObject, MainUIGeneral.SoundAgree);
    //add course
    MainUIGeneral.AddCourseButton(backBtn.gameObject, "FeedCaculatePage", "Back");
    MainUIGeneral.AddCourseButton(passBtn.gameObject, "FeedCaculatePage", "Pass");
    KeyBindButton key = backBtn.gameObject.AddComponent<KeyBindButton>();
    key.Initialize(gameObject, KeyCode.Escape);
    SetupBtn(bigBackBtn, "bigBackBtn");
    SetupBtn(bigSkipBtn, "bigSkipBtn");
  }
  private void SetupBtn(GameObject button, string courseNumber)
  {
    MainUIGeneral.AddUIButtonSoundPlayer(button, MainUIGeneral.SoundAgree);
    MainUIGeneral.AddCourseButton(button, "FeedCaculate", courseNumber);
    MainUIGeneral.AddUIButtonMessage(button, gameObject, "OnBarBtnClicked", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddDoubleClickPreventer(button);
  }
  /// <summary>
  /// The big back button leaves like the back button, but without advancing the course step. The
  /// big skip button only finishes counting and removes itself.
  /// </summary>
  private void OnBarBtnClicked(GameObject src)
  {
    if(src == bigBackBtn) {
      isShowLvUpPage = true;
      CountFinish();
      //leave animation
      this.PlayAnimation("leave");
      Destroy(bigBackBtn);
      Invoke("LeaveComplete", 0f);
    } else if(src == bigSkipBtn) {
      CountFinish();
      Destroy(bigSkipBtn);
    }
  }
  /// <summary>
  /// The anchor is disabled first so it does not keep resetting the position that the tween moves.
  /// </summary>
  private void BtnPos()
  {
    if(backBtn.gameObject.transform.GetComponent<UIAnchor>()) {
      backBtn.gameObject.transform.GetComponent<UIAnchor>().enabled = false;
      TweenPosition.Begin(backBtn.gameObject, 0.2f, new Vector3(backBtn.gameObject.transform.localPosition.x, backBtn.gameObject.transform.localPosition.y - 80f, backBtn.gameObject.transform.localPosition.z));
    }
    passBtn.gameObject.transform.GetComponent<UIAnchor>().enabled = false;
    TweenPosition.Begin(passBtn.gameObject, 0.2f, new Vector3(passBtn.gameObject.transform.localPosition.x, passBtn.gameObject.transform.localPosition.y - 80f, passBtn.gameObject.transform.localPosition.z));
  }
  private void SetupAniTop()
  {
    // contents is this page's own game object, used as the parent of the top title.
    contents = gameObject.transform.gameObject;
    topTitle = UIGeneralTopTitle.ShowTopTitle(contents, CommonData.Instance.TranslatedString(5003013), null, null, null, null, "kf_title_p25", true);
    topTitle.gameObject.name = "Ani_Top";
  }

  private void OnBtnBackPage(bool isLeft)
  {
    if(isLeft == true) {
      this.PlayAnimation("leave");
      Invoke("LeaveComplete", 0f);
    }
  }

  /// <summary>
  /// The card button sits in its own UIPanel at depth 1 and z -30, placed where cardBtnPos is. It
  /// is disabled, so it only shows the card.
  /// </summary>
  private void SetupCardButton()
  {
    GameObject cardFrame = NGUITools.AddChild(cardBtnPos.transform.parent.gameObject);
    UIPanel panel = cardFrame.AddComponent<UIPanel>();
    panel.depth = 1;
    cardFrame.transform.localPosition = new Vector3(0f, 0f, -30f);
    CardButton card = NGUITools.AddChild(cardFrame, Resources.Load("UILocal/Prefabs/CardButton") as GameObject).GetComponent<CardButton>();
    card.transform.localPosition = cardBtnPos.transform.localPosition;
    card.isEnabled = false;
    this.cardButton = card;
  }

  /// <summary>
  /// Fills every label from the given card. It is called with mainCard mid-animation and with
  /// finalCard at the end, while properties_B keeps showing the starting snapshot.
  /// </summary>
  private void SetupCardData(Game.Card card)
  {
    cardButton.ShowCardButton(card);
    cardButton.ShowNonLabelButton(card, string.Empty, false, 0);

    int[] expIDList = new int[] { 5000194, 5000195, 5000196 };
    Color[] expColorList = new Color[] { Color.white, Color.green, new Color(1f, 1f, 0f) };

    List<float> feedRatioList = CommonData.Instance.GameSettings.GetFeedCardRatio();
    // expRatio is expected to be one of the configured feed ratios; its position picks both the
    // bonus label text and its colour.
    int expRatioIndex = feedRatioList.IndexOf(expRatio);

    lv.text = CommonData.Instance.TranslatedString(5000173);
    exp.text = CommonData.Instance.TranslatedString(5000174);
    lastExp.text = string.Format(MainUIGeneral.FormatString(expIDList[expRatioIndex]), expRatio); 

    skExpLabel.text = CommonData.Instance.TranslatedString(5000174);
    lastSkExp.text = CommonData.Instance.TranslatedString(5000175);

    // Index 0 keeps the label's own colour, so the white entry is never applied.
    if(expRatioIndex > 0) {
      lastExp.color = expColorList[expRatioIndex];
    }
    lastExpValue.text = string.Empty;
    cardRamainLabel.text = string.Empty;

    cardName.text = card.Info.Name;
    lvValue.text = card.Level.ToString() + "/" + card.MaxLV.ToString();
    if(!card.IsMaxLevel) {
      expValue.text = card.Exp.ToString();
    } else {
      expValue.text = CommonData.Instance.CardLevelTable.RequiredExp(card.Level - 1, card.Info.m_ExpType).ToString();
    }

    if(expBar != null && expBar.GetComponent<UISlider>() != null) {
      if(!card.IsMaxLevel) {
        expBar.GetComponent<UISlider>().sliderValue = card.Exp / ((float)card.RequiredExp);
      } else {
        expBar.GetComponent<UISlider>().sliderValue = 1f;
      }
    }

    int[] pointList = new int[] {card.HealthPoint, card.SKillPoint, card.AttackValue, card.IntPoint, card.Level};
    
    // Indices 0 to 3 use formatted stat strings, index 4 shows the level as a plain number, and
    // any label past index 4 is left untouched.
    for(int i = 0;i < properties.Count;i++) {
      if(i < 4) { 
        properties_B[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), totleProperties[i]);
        properties[i].text = pointList[i].ToString();
      } else if(i == 4) {
        properties_B[i].text = totleProperties[i].ToString();
        properties[i].text = pointList[i].ToString();
      }
    }
  }

  /// <summary>
  /// Same as SetupCardData except it skips ShowNonLabelButton. It is used when the card exp count
  /// ends, before the skill count runs.
  /// </summary>
  private void SetupCardDataWithoutSkill(Game.Card card)
  {
    cardButton.ShowCardButton(card);

    int[] expIDList = new int[] { 5000194, 5000195, 5000196 };
    Color[] expColorList = new Color[] { Color.white, Color.green, new Color(1f, 1f, 0f) };

    List<float> feedRatioList = CommonData.Instance.GameSettings.GetFeedCardRatio();
    int expRatioIndex = feedRatioList.IndexOf(expRatio);

    lv.text = CommonData.Instance.TranslatedString(5000173);
    exp.text = CommonData.Instance.TranslatedString(5000174);
    lastExp.text = string.Format(MainUIGeneral.FormatString(expIDList[expRatioIndex]), expRatio);

    skExpLabel.text = CommonData.Instance.TranslatedString(5000174);
    lastSkExp.text = CommonData.Instance.TranslatedString(5000175);

    if(expRatioIndex > 0) {
      lastExp.color = expColorList[expRatioIndex];
    }
    lastExpValue.text = string.Empty;
    cardRamainLabel.text = string.Empty;

    cardName.text = card.Info.Name;
    lvValue.text = card.Level.ToString() + "/" + card.MaxLV.ToString();
    if(!card.IsMaxLevel) {
      expValue.text = card.Exp.ToString();
    } else {
      expValue.text = CommonData.Instance.CardLevelTable.RequiredExp(card.Level - 1, card.Info.m_ExpType).ToString();
    }

    if(expBar != null && expBar.GetComponent<UISlider>() != null) {
      if(!card.IsMaxLevel) {
        expBar.GetComponent<UISlider>().sliderValue = card.Exp / ((float)card.RequiredExp);
      } else {
        expBar.GetComponent<UISlider>().sliderValue = 1f;
      }
    }

    int[] pointList = new int[] {card.HealthPoint, card.SKillPoint, card.AttackValue, card.IntPoint, card.Level};
    
    for(int i = 0;i < properties.Count;i++) {
      if(i < 4) { 
        properties_B[i].text = string.Format(MainUIGeneral.FormatString(propertyStrIDs[i]), totleProperties[i]);
        properties[i].text = pointList[i].ToString();
      } else if(i == 4) {
        properties_B[i].text = totleProperties[i].ToString();
        properties[i].text = pointList[i].ToString();
      }
    }
  }

  /// <summary>
  /// Attaches the count animators to existing widgets; a missing widget leaves its counter field
  /// null.
  /// </summary>
  private void SetupCounter()
  {
    if(expBar != null) {
      countSlider = expBar.AddComponent<UICountSlider>();
    }
    if(expValue != null) {
      countLabel = expValue.gameObject.AddComponent<UICountLabel>();
    }
    //skill counter
    if(skExpBar != null) {
      countSkSlider = skExpBar.AddComponent<UICountSlider>();
    }
    if(lastSkExpValue != null) {
      countSkLabel = lastSkExpValue.gameObject.AddComponent<UICountLabel>();
    }
  }

  /// <summary>
  /// Replaces any previous fade with a ping-pong alpha tween to 0 every 0.3 s, so the bonus exp
  /// label keeps blinking.
  /// </summary>
  private void SetupLabelTweenAlpha()
  {
    TweenAlpha tweenAlpha = lastExp.gameObject.GetComponent<TweenAlpha>();
    if(tweenAlpha != null) {
      Destroy(tweenAlpha);
    }
    tweenAlpha = lastExp.gameObject.AddComponent<TweenAlpha>();
    tweenAlpha.style = UITweener.Style.PingPong;
    tweenAlpha.duration = 0.3f;
    tweenAlpha.to = 0f;
  }

  /// <summary>
  /// A bare child routed to OnBtnClick. Taps on it skip the current count stage, as chosen by
  /// isExpCountFinish.
  /// </summary>
  private void SetupScreenButton()
  {
    screenBtn = NGUITools.AddChild(gameObject);
    screenBtn.name = "ScreenButton";
    MainUIGeneral.AddUIButtonMessage(screenBtn, gameObject, "OnBtnClick", UIButtonMessage.Trigger.OnClick);
    MainUIGeneral.AddUIButtonSoundPlayer(screenBtn, MainUIGeneral.SoundAgree);
    MainUIGeneral.AddCourseButton(screenBtn, "FeedCaculatePage", "Screen");
  }
  #endregion

  #region 經驗計算動畫
  private void StartExpCount()
  {
    // totalExpTemp is the exp still to animate. It is a field, separate from the same-named local
    // in GenerateFinialCard.
    totalExpTemp = expTotal;
    isExpCountFinish = false;
    ExpCount();
  }

  private int totalExpTemp;

  /// <summary>
  /// One animation step. Example: Exp 40, RequiredExp 100, 150 left: ExpToNextLV is 60, so the bar
  /// fills 40 to 100, the level goes up and 90 is left. SliderCountEnd then decides whether another
  /// step follows.
  /// </summary>
  private void ExpCount()
  {
    // Read before mainCard changes, so the animation starts from the state before the level-up.
    int minNum = mainCard.Exp;
    int maxNum = mainCard.RequiredExp;

    if(totalExpTemp >= mainCard.ExpToNextLV) {
      totalExpTemp -= mainCard.ExpToNextLV;
      mainCard.Level += 1;
      mainCard.Exp = 0;
      countSlider.StartCountSlider(minNum, maxNum, maxNum, 0.4f, SliderCountEnd);
      countLabel.StartCountLabel(minNum, maxNum, 0.4f, null);
    } else {
      mainCard.Exp += totalExpTemp;
      totalExpTemp = 0;
      countSlider.StartCountSlider(minNum, mainCard.Exp, maxNum, 0.4f, SliderCountEnd);
      countLabel.StartCountLabel(minNum, mainCard.Exp, 0.4f, null);
    }
    GameAudioManager.PlaySound("Sound/UI/ui_exp", true);
  }
  #endregion

  #region 技能經驗計算動畫
  private void StartSkExpCount()
  {
    totalSkExpTemp = skExpTotal;
    SkExpCount();
  }
  private int totalSkExpTemp;

  /// <summary>
  /// Skill counterpart of ExpCount for slot 1. Unlike ExpCount it uses strict &gt;, so an exact
  /// amount goes to the else branch. The label counts down toward the exp still needed for the next
  /// level.
  /// </summary>
  private void SkExpCount()
  {
    int minNum = mainCard.GetSkillExp(1);
    int maxNum = mainCard.GetSkillRequiredExp(1);
    int nextLVExp = mainCard.GetSkillExpToNextLV(1);
    if(totalSkExpTemp > nextLVExp) {
      totalSkExpTemp -= nextLVExp;
      mainCard.SkillLevelList[1] += 1;
      mainCard.SkillExpList[1] = 0;
      countSkSlider.StartCountSlider(minNum, maxNum, maxNum, 0.4f, SkillSliderCountEnd);
      countSkLabel.StartCountLabel(nextLVExp, 0, 0.4f, null);
    } else {
      mainCard.SkillExpList[1] += totalSkExpTemp;
      totalSkExpTemp = 0;
      nextLVExp = mainCard.GetSkillExpToNextLV(1);
      
      countSkSlider.StartCountSlider(minNum, mainCard.SkillExpList[1], maxNum, 0.4f, SkillSliderCountEnd);
      countSkLabel.StartCountLabel(maxNum, nextLVExp, 0.4f, null);
    }
    GameAudioManager.PlaySound("Sound/UI/ui_exp", true);
  }
  #endregion

  /// <summary>
  /// Runs when a bar finishes. With exp left and room to level, it schedules the tween at 0 s, the
  /// label refresh at 0.2 s and the next ExpCount at 0.4 s. Otherwise it shows finalCard and plays
  /// the effect.
  /// </summary>
  void SliderCountEnd(UICountSlider uiCountSlider)
  {
    uiCountSlider.StopCountSlider(null);
    countLabel.StopCountLabel(null);
    GameAudioManager.StopSound();
    if(totalExpTemp > 0 && mainCard.IsMaxLevel == false) { //exp不夠 且還可以再levelup
      StartCoroutine(ScreenBtnDelay(0.5f));
      float stepTime = 0f;
      //滿格的時候 會有 0
      uiCountSlider.TargetSlider.GetComponent<UISlider>().sliderValue = 1f;
      if(!countLabel) {
        Debug.LogError("countLabel is null");
      } else if(!countLabel.TargetLabel) {
        Debug.LogError("countLabel.TargetLabel is null");
      } else if(!countLabel.TargetLabel.GetComponent<UILabel>()) {
        Debug.LogError("countLabel.TargetLabel.GetComponent<UILabel>() is null");
      } else {
        countLabel.TargetLabel.GetComponent<UILabel>().text = ((int)countLabel.MaxNum).ToString();
      }
      Invoke("PlayLVUpTween", stepTime);
      Invoke("RefreshLVUpData", stepTime + 0.2f);//播放lvup動畫一半時
      Invoke("ExpCount", stepTime + 0.4f);
    } else {//EXP計算結束
      StartCoroutine(ScreenBtnDelay(3f));
      SetupCardDataWithoutSkill(finalCard);
      PlayLVUpSFX();
      // 2.3 s matches the DestroyLVUpSFX delay, so the skill stage starts as the effect is
      // removed.
      Invoke("ExpCountFinish", 2.3f);
      Invoke("PlayUpSound", 1.3f);
    }
  }

  /// <summary>
  /// Same loop for skill exp, without the level tween. When nothing is left, or the skill is at max
  /// level, it finishes through SkillExpCountFinish.
  /// </summary>
  void SkillSliderCountEnd(UICountSlider uiCountSlider)
  {
    uiCountSlider.StopCountSlider(null);
    countSkLabel.StopCountLabel(null);
    GameAudioManager.StopSound();
    if(totalSkExpTemp > 0 
      && mainCard.GetMaxSkillLevel(1) > mainCard.GetSkillLevel(1)) { //exp不夠 且還可以再levelup
      StartCoroutine(ScreenBtnDelay(0.5f));
      float stepTime = 0f;
      //滿格的時候 會有 0
      uiCountSlider.TargetSlider.GetComponent<UISlider>().sliderValue = 1f;
      countSkLabel.TargetLabel.GetComponent<UILabel>().text = ((int)countSkLabel.MaxNum).ToString();

      Invoke("RefreshLVUpData", stepTime + 0.2f);//播放lvup動畫一半時
      Invoke("SkExpCount", stepTime + 0.4f);
    } else { //EXP計算結束
      SetupCardData(finalCard);
      SkillExpCountFinish();
    }
  }

  /// <summary>
  /// Sets isExpCountFinish so later screen taps skip the skill stage instead. Skill counting is
  /// skipped when there is no skill exp or the skill is already at max level.
  /// </summary>
  void ExpCountFinish()//第一次計算完成後才呼叫，計算技能
  {
    isExpCountFinish = true;
    if(skExpTotal == 0
      || mainCard.GetMaxSkillLevel(1) <= mainCard.GetSkillLevel(1)) {
      //不需要計算技能
      CountFinish();
    } else {
      StartSkExpCount();
    }       
  }

  void SkillExpCountFinish()//第二次計算完成後才呼叫
  {
    if(screenBtn != null) {
      Destroy(screenBtn);
    }
    SetupCardData(finalCard);
    CountFinish();
  }

  /// <summary>
  /// The back button advances the course step and leaves, the screen button skips the current
  /// stage, and any other sender, such as the pass button, jumps to the final result.
  /// </summary>
  private void OnBtnClick(GameObject go)
  {
    if(go == backBtn.gameObject) {
      CourseManager.Instance.NextStep(go.GetComponent<CourseButton>());
      isShowLvUpPage = true;
      CountFinish();
      //leave animation
      this.PlayAnimation("leave");
      Invoke("LeaveComplete", 0f);
    } else if(go == screenBtn) {
      if(!isExpCountFinish) {
        PassLevel();
      } else {
        PassSkillLevel();
      } 
    } else {
      this.CountFinish();
    }
  }

  private void PlayLVUpSFX()
  {
    lvUpSFX = NGUITools.AddChild(
      gameObject,
      assetModel.GetAsset("UILocal/SFX/level_up_ball") as GameObject);
    if(mainCard.Info.Type == Game.CardType.Equipment){
      lvUpSFX.transform.localPosition = new Vector3(0f, -24.6f, 0f); 
    } else {
      lvUpSFX.transform.localPosition = new Vector3(0f, -24.6f, 0f); 
    }
    GameAudioManager.PlaySound("Sound/UI/UI_sucking_card");

    // Removed after 2.3 s unless a skip or CountFinish destroys it sooner.
    Invoke("DestroyLVUpSFX", 2.3f);
  }

  private void DestroyLVUpSFX()
  {
    if(lvUpSFX != null) {
      Destroy(lvUpSFX);
    }
    lvUpSFX = null;
  }
  void PlayUpSound()
  {
    GameAudioManager.PlaySound("Sound/UI/UI_sucking_card_2");
  }

  /// <summary>
  /// Removes earlier scale tweens, then adds two: one grows the label to 2x over 0.2 s, the other
  /// shrinks it back after a 0.2 s delay.
  /// </summary>
  private void PlayLVUpTween()
  {
    float scale = 2;
    TweenScale[] components = lvValue.gameObject.GetComponents<TweenScale>();
    if(components != null) {
      foreach(TweenScale component in components) {
        Destroy(component);
      }
    }
    Vector3 normalScale = labelBasicSize;
    Vector3 biggerScale = normalScale * scale;
    TweenScale tweenScale = lvValue.gameObject.AddComponent<TweenScale>();
    tweenScale.from = biggerScale;
    tweenScale.to = normalScale;
    tweenScale.delay = 0.2f;
    tweenScale.duration = 0.2f;
    tweenScale.ResetToBeginning();
    tweenScale.Play(true);
    tweenScale = lvValue.gameObject.AddComponent<TweenScale>();
    tweenScale.from = normalScale;
    tweenScale.to = biggerScale;
    tweenScale.duration = 0.2f;
    tweenScale.ResetToBeginning();
    tweenScale.Play(true);
  }

  private void DestroySkillUpSFX()
  {
    if(skillUpSFX != null) {
      Destroy(skillUpSFX);
    }
    skillUpSFX = null;
  }

  /// <summary>
  /// Scheduled 0.2 s into the tween, so the new level appears while the label is at its largest.
  /// </summary>
  private void RefreshLVUpData()
  {
    SetupCardData(mainCard);
  }

  /// <summary>
  /// CancelInvoke drops any pending step, and the scale is reset because a cut-off tween can leave
  /// the label enlarged. Calling SliderCountEnd directly then either starts the next level at once
  /// or ends the count.
  /// </summary>
  private void PassLevel()
  {
    DestroyLVUpSFX();
    DestroySkillUpSFX();
    CancelInvoke();
    lvValue.transform.localScale = labelBasicSize;
    SliderCountEnd(countSlider);
  }

  private void PassSkillLevel()
  {
    if(screenBtn != null) {
      Destroy(screenBtn);
    }
    DestroyLVUpSFX();
    CancelInvoke();
    SkillSliderCountEnd(countSkSlider);
  }
  /// <summary>
  /// Blocks screen taps for sec seconds. If either component is missing nothing is disabled, but
  /// the wait still happens. Re-enabling is skipped if the button was destroyed in the meantime.
  /// </summary>
  IEnumerator ScreenBtnDelay(float sec)
  {
    if(screenBtn != null) {
      UIButtonMessage btnMSG = screenBtn.GetComponent<UIButtonMessage>();
      UIButtonSoundPlayer soundPlayer = screenBtn.GetComponent<UIButtonSoundPlayer>();
      if(btnMSG != null && soundPlayer != null) {
        btnMSG.enabled = false;
        soundPlayer.enabled = false;
      }
      yield return new WaitForSeconds(sec);
      if(screenBtn != null && btnMSG != null && soundPlayer != null) {
        btnMSG.enabled = true;
        soundPlayer.enabled = true;
      } 
    }
  }
  /// <summary>
  /// Jumps straight to the end state: removes effects and the screen button, cancels every pending
  /// Invoke, stops all four counters, shows finalCard and hides the pass button.
  /// </summary>
  void CountFinish()
  {
    DestroyLVUpSFX();
    DestroySkillUpSFX();
    if(screenBtn != null) {
      Destroy(screenBtn);
    }
    CancelInvoke();
    countSlider.StopCountSlider(null);
    countLabel.StopCountLabel(null);
    countSkSlider.StopCountSlider(null);
    countSkLabel.StopCountLabel(null);
    SetupCardData(finalCard);
    UIAnchor backAnchor = backBtn.gameObject.transform.GetComponent<UIAnchor>();
    // An anchor still enabled means the earlier BtnPos was cancelled before it ran, so it is
    // scheduled again.
    if(backAnchor != null && backAnchor.enabled) {
      Invoke("BtnPos", 0.1f);
    }
    NGUITools.SetActive(passBtn.gameObject, false);
  }

  /// <summary>
  /// Empty body, so the leave animation plays nothing and LeaveComplete follows right away through
  /// Invoke.
  /// </summary>
  private void PlayAnimation(string Name)
  {
  }

  /// <summary>
  /// Calls OnBack before destroying the page, so the callback runs while this object still exists.
  /// </summary>
  private void LeaveComplete()
  {
    if(OnBack != null) {
      OnBack();
    }
    Destroy(gameObject);
  }

  /// <summary>
  /// Releases the assets loaded in Initialize and then clears this object's references through
  /// MRelease.
  /// </summary>
  private void OnDestroy()
  {
    assetModel.ReleaseAssetMap();
    assetModel = null;
    MRelease.ClearAllObjectPoint(this);
  }
}
