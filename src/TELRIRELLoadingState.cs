/*
 * Runs the battle loading screen. It fills the loading page, loads the level's assets in two
 * asset-model tasks, builds the scene and the player, enemy and opponent characters, then hands
 * control to the main controller once the page is released. Awake wires the page widgets and the
 * first-task listener. The Start coroutine picks the scene, fills the two asset lists and starts
 * the first task; that task's completion starts the second, whose completion runs _loadScene,
 * which ends in _PreCreate or _LoadingCompleted. Update then waits for _bCompleted, a
 * mode-dependent delay and finished procedural materials, shows the PvP line-up and starts the
 * round. The fields _bCompleted, _bIsLoadingFinish, _IsLoadingPageClick and pvpReady carry this
 * order between callbacks, coroutines and Update.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;
using QualeZa.Extensions;

/// <summary>
/// Loads the battle scene and its assets while the loading screen is shown,
/// then places the characters and starts the battle.
/// </summary>
public class TELRIRELLoadingState : MonoBehaviour
{
    /// <summary>
    /// Main controller on the same GameObject, fetched in Awake. It supplies battle data, the asset
    /// model and scene lookups, and it receives every character this class creates, so this
    /// component must sit beside it.
    /// </summary>
    private TELRIRELMainController _pMainController = null;
    /// <summary>
    /// Test-mode component from the same GameObject. When its UseEditorSetting flag is set, its
    /// editor fields can replace the scene, round, cards and art-test setup.
    /// </summary>
    private TELRIRELTestMode _pTestMode = null;
	/// <summary>
	/// Joystick root found by name in Awake. It is hidden while loading and shown again at the end
	/// of _loadScene, and its JoystickUI child is handed to each playable character.
	/// </summary>
	private GameObject _goJoystic;
	private JoystickUI _pJoystic;
    /// <summary>
    /// Start always replaces this default with the level table's scene file or an editor override
    /// before any load. _loadScene may then drop its last character when no lightmap exists under
    /// the full name.
    /// </summary>
    private string _sSceneName = "k3_scene_001.prefab";

    /// <summary>
    /// First-phase asset list: the scene prefab, character models not already in _liPreload, and
    /// the quest sound. It is filtered of empty entries and de-duplicated when its task starts, and
    /// the same list is unloaded near the end of _loadScene.
    /// </summary>
    private List<string> _liNonCatchReload = new List<string>();
    /// <summary>
    /// Second-phase asset list: effects, sounds, icons, animations, enemy and drop assets. Its
    /// distinct non-empty count is also the main term in the progress bar's denominator.
    /// </summary>
    private List<string> _liPreload = new List<string>();
    /// <summary>
    /// Listener for the first task only. Its completion callback starts the second task with a
    /// fresh listener that reports progress.
    /// </summary>
    private ABAssetModel.Listener _pLoadingListener = new ABAssetModel.Listener();

    /// <summary>
    /// True from the start of the first task until its completion callback runs.
    /// </summary>
    private bool _bNonCatchLoading = false;
    /// <summary>
    /// Set by Update once the PvP line-up has been started, so the fade and the UI character
    /// coroutines run a single time.
    /// </summary>
    private bool _IsLoadModel = false;
	/// <summary>
	/// Setting this to true also calls FightingPrepareOK each time true is assigned.
	/// CheckMaterialLoaded guards its own write with the current value, so that path triggers it
	/// once.
	/// </summary>
	public bool BIsLoadingFinish
	{
		get { return _bIsLoadingFinish; }
		set 				
        {
            _bIsLoadingFinish = value;
            if (_bIsLoadingFinish)
            {
                //we open loading process here at here.
                FightingPrepareOK();
            }
        }
	}
	/// <summary>
	/// True once _LoadingCompleted has run, meaning the scene and all characters exist.
	/// </summary>
	public bool IsLoadSceneCompleted {
		get { return _bCompleted; }
	}
    
    private bool _bCompleted = false;
    //add for async load, musn't declare another variable for that!!!!
    private float asyncLoadTime = 0f;
    /// <summary>
    /// Reassigned in Awake by mode. Update uses it as the minimum wait before the page can close,
    /// and SetAmbientLight compares it directly against time since level load.
    /// </summary>
    float loadingDelayTime = 6f;//wait character done before start game.
    /// <summary>
    /// Player and opponent power for the PvP line-up. InitPVPPower picks the source for the current
    /// mode, and the values are shown on labels and copied into character attributes.
    /// </summary>
    int pvpPower = 0;
    int pvpOpponentPower = 0;

    #region Loading UI Object
    UISlider loadingSlider;
    UILabel continuLabel;
    UILabel PlayerNameLabel;
    UILabel PlayerCombatLabel;
    UILabel PlayerRankLabel;
    UILabel MateNameLabel;
    UILabel MateCombatLabel;
    UILabel MateRankLabel;
    
    /// <summary>
    /// UI line-up characters indexed [side, slot]: side 0 is the player, side 1 the opponent, and
    /// slot is the card index 0 to 2. The UICharacter.Create callbacks fill it, and Update or the
    /// real-time coroutine destroys the objects.
    /// </summary>
    GameObject[,] uiCharacters = new GameObject[2, 3];
    
    UILabel PlayerCardName_1;
    UILabel PlayerCardName_2;
    UILabel PlayerCardName_3;
    
    UILabel MateCardName_1;
    UILabel MateCardName_2;
    UILabel MateCardName_3;
    
    UILabel PlayerCardPower_1;
    UILabel PlayerCardPower_2;
    UILabel PlayerCardPower_3;

    UILabel MateCardPower_1;
    UILabel MateCardPower_2;
    UILabel MateCardPower_3;

	UILabel OpeningLabel;
	UITexture GoldTexture;
    UITexture LoadingTexture;
    UISprite PlayerCombatSprite;
    UISprite MateCombatSprite;
    UILabel LoadingTip;
    /// <summary>
    /// pvp UI character position offset.
    /// </summary>
    Vector3[,] positions = new Vector3[,]
    {
        {  
            new Vector3(-0.4f, 20, -0.3f), 
            new Vector3(-0.35f, 20, 0),
            new Vector3(-0.25f, 20, 0.3f)
        },
        {  
            new Vector3(0.4f, 20, -0.3f),
            new Vector3(0.35f, 20, 0),
            new Vector3(0.25f, 20, 0.3f)
        },
    };
    /// <summary>
    /// Yaw in degrees per [side, slot]. The PvP coroutines multiply it by up for side 0 and by down
    /// for side 1, so slot 0 turns +165 for the player and -165 for the opponent, mirroring the two
    /// rows.
    /// </summary>
    int[,] rotation = new int[,]
    {
        {165, 135, 135},   
        {165, 135, 135},
    };
    //time delay for pvp character stage.
    float[] stageTime = new float[]
    {
        1f,
        2.2f,
        3f,
    };

    /// <summary>
    /// Light object shown only with the hit-wood preview and hidden with the static loading
    /// picture.
    /// </summary>
    Transform LoadingLight;

    #endregion

    public int RotateAngle = 15;
    /// <summary>
    /// Running total of progress steps. It is reset before the first task and raised by both
    /// _onPreloadProgress overloads.
    /// </summary>
    int preloadCount = 0;
	bool _bIsLoadingFinish = false;
	/// <summary>
	/// Marks the loading page as released. It is set by a click, by Escort mode, or by pvpReady in
	/// real-time modes, and it gates the battle start in Update, the colour restore in
	/// SetAmbientLight and the delayed reveal of rank-battle allies.
	/// </summary>
	bool _IsLoadingPageClick = false;

    /// <summary>
    /// Card name colours indexed by the card's Info.Quality, so only qualities 0 to 5 have a
    /// colour.
    /// </summary>
    Color[] nameColors = new Color[]
    {
        new Color(1, 1, 1),
        new Color(0 , 230f / 255, 0),
        new Color(0 , 150f / 255, 1),
        new Color(210f / 255 , 0, 1),
        new Color(250f / 255 , 1, 0),
        new Color(1 , 180f / 255, 0),
    };
	
	/// <summary>
	/// Stopped and cleared at the start of _loadScene when it holds a sound.
	/// </summary>
	GameSound loadingSound = null;

    /// <summary>
    /// Coin effect created by CreateVSUI in MoneyMoney mode and destroyed by ChangeLoadPageClick.
    /// </summary>
    GameObject sfxObj;
    GameObject VS;

    /// <summary>
    /// When true, _onPreloadComplete sorts the second-phase list alphabetically before starting its
    /// task. Being static, the setting lasts across loading screens.
    /// </summary>
    public static bool bPreloadSort = false;
    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null outside the lifetime of a loading
    /// screen.
    /// </summary>
    public static TELRIRELLoadingState Instance {get; private set;}
    /// <summary>
    /// Hit-wood preview model and its camera. They exist only when GameSettings.LoadingStateModel
    /// is set and are destroyed in ExitLoadingPage.
    /// </summary>
    private GameObject Hit_Wood;
    private GameObject Hit_WoodCamera;
	
    private void Awake()
    {
        Instance = this;
        // If the resource or cache tables are not ready, loading is started here. Start then polls
        // CachedDataLoaded before reading any table.
        if (!CommonData.Instance.ResourceDataLoaded || !CommonData.Instance.CachedDataLoaded)
        {
            CommonData.Instance.OnLoadTableFinish = new CommonData.LoadTableCallBack(_OnLoadTableFinish);
            CommonData.Instance.OnLoadTableError = new CommonData.LoadTableCallBack(_OnLoadTableError);
            CommonData.Instance.LoadDataFromResource();
            CommonData.Instance.LoadDataFromCache();
        }

		_goJoystic = GameObject.Find("HUD_Joystick");
		// The joystick root must exist, because GetComponentInChildren is called on it directly.
		// Only the child component is null-checked.
		_pJoystic = _goJoystic.GetComponentInChildren<JoystickUI>();
		if(_pJoystic != null)
			_pJoystic.gameObject.SetActive(false);

        _pMainController = GetComponent<TELRIRELMainController>();
        _pTestMode = GetComponent<TELRIRELTestMode>();
        
        // Only errors and completion are hooked for the first task. Its progress is not shown on
        // the slider.
        _pLoadingListener.onLoadError = _onPreloadError;
        _pLoadingListener.onLoadComplete = _onPreloadComplete;

        // Every widget below is read from fixed indices of the page's WidgetsCollector (1 to 30,
        // with 8 and 11 not read here), so the collector's order in the prefab must match these
        // numbers.
        GameObject loadingUI = GameObject.Find("LoadingPage");

        KeyBindEmpty keyBindEmpty = loadingUI.AddComponent<KeyBindEmpty>();
        keyBindEmpty.Initialize(loadingUI, KeyCode.Escape);

        GameObject loadingSliderUI = loadingUI.GetComponent<WidgetsCollector>().collects[1] as GameObject;
        GameObject loadingSliderThumb = loadingUI.GetComponent<WidgetsCollector>().collects[2] as GameObject;
        UILabel titleLabel = ((loadingUI.GetComponent<WidgetsCollector>().collects[3]) as GameObject).GetComponent<UILabel>();
        UILabel detailLabel = ((loadingUI.GetComponent<WidgetsCollector>().collects[4]) as GameObject).GetComponent<UILabel>();
        continuLabel = ((loadingUI.GetComponent<WidgetsCollector>().collects[5]) as GameObject).GetComponent<UILabel>();
        PlayerNameLabel = ((loadingUI.GetComponent<WidgetsCollector>().collects[6]) as GameObject).GetComponent<UILabel>();
        PlayerCombatLabel = ((loadingUI.GetComponent<WidgetsCollector>().collects[7]) as GameObject).GetComponent<UILabel>();
        MateNameLabel = ((loadingUI.GetComponent<WidgetsCollector>().collects[9]) as GameObject).GetComponent<UILabel>();
        MateCombatLabel = ((loadingUI.GetComponent<WidgetsCollector>().collects[10]) as GameObject).GetComponent<UILabel>();
		LoadingTexture = (loadingUI.GetComponent<WidgetsCollector>().collects[12] as GameObject).GetComponent<UITexture>();
        LoadingLight = (loadingUI.GetComponent<WidgetsCollector>().collects[13] as GameObject).transform;

        PlayerCardName_1 = ((loadingUI.GetComponent<WidgetsCollector>().collects[14]) as GameObject).GetComponent<UILabel>();
        PlayerCardName_2 = ((loadingUI.GetComponent<WidgetsCollector>().collects[15]) as GameObject).GetComponent<UILabel>();
        PlayerCardName_3 = ((loadingUI.GetComponent<WidgetsCollector>().collects[16]) as GameObject).GetComponent<UILabel>();

        MateCardName_1 = ((loadingUI.GetComponent<WidgetsCollector>().collects[17]) as GameObject).GetComponent<UILabel>();
        MateCardName_2 = ((loadingUI.GetComponent<WidgetsCollector>().collects[18]) as GameObject).GetComponent<UILabel>();
        MateCardName_3 = ((loadingUI.GetComponent<WidgetsCollector>().collects[19]) as GameObject).GetComponent<UILabel>();

        GoldTexture = (loadingUI.GetComponent<WidgetsCollector>().collects[20] as GameObject).GetComponent<UITexture>();
        OpeningLabel = (loadingUI.GetComponent<WidgetsCollector>().collects[21] as GameObject).GetComponent<UILabel>();

        PlayerCombatSprite = (loadingUI.GetComponent<WidgetsCollector>().collects[22] as GameObject).GetComponent<UISprite>();
        MateCombatSprite = (loadingUI.GetComponent<WidgetsCollector>().collects[23] as GameObject).GetComponent<UISprite>();
        LoadingTip = (loadingUI.GetComponent<WidgetsCollector>().collects[24] as GameObject).GetComponent<UILabel>();

        PlayerCardPower_1 = ((loadingUI.GetComponent<WidgetsCollector>().collects[25]) as GameObject).GetComponent<UILabel>();
        PlayerCardPower_2 = ((loadingUI.GetComponent<WidgetsCollector>().collects[26]) as GameObject).GetComponent<UILabel>();
        PlayerCardPower_3 = ((loadingUI.GetComponent<WidgetsCollector>().collects[27]) as GameObject).GetComponent<UILabel>();

        MateCardPower_1 = ((loadingUI.GetComponent<WidgetsCollector>().collects[28]) as GameObject).GetComponent<UILabel>();
        MateCardPower_2 = ((loadingUI.GetComponent<WidgetsCollector>().collects[29]) as GameObject).GetComponent<UILabel>();
        MateCardPower_3 = ((loadingUI.GetComponent<WidgetsCollector>().collects[30]) as GameObject).GetComponent<UILabel>();
        
        
        // Each PvP mode listed replaces the loading tip with translated text 8503005.
        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime || Pvp.IsCrossPvp)
        {
            LoadingTip.text = CommonData.Instance.TranslatedString(8503005);
        }

        // The tip is sized to 70% of the UI width. For a 1280-unit-wide UI this gives 896.
        LoadingTip.width = (int)(GetUIScreenSize().x * 0.7f);

        loadingSlider = loadingSliderUI.GetComponent<UISlider>();
        // The progress bar sprites are shown only for async loading outside PvP and tutorial. In
        // that case the continue label is hidden until FightingPrepareOK shows it.
        if (GameSettings.AsyncLoad && !Pvp.active && !_pMainController.IsTutorialMode)
        {
            loadingSliderUI.transform.FindChild("Background").GetComponent<UISprite>().enabled = true;
            loadingSliderUI.transform.FindChild("Foreground").GetComponent<UISprite>().enabled = true;
            continuLabel.enabled = false;
        }

        asyncLoadTime = 0;

		GoldTexture.mainTexture = null;

        // Stored in the info field and null when the level ID has no table entry. That null case
        // falls back to the plain "Loading..." text and leaves the title and detail labels
        // unchanged.
        info = CommonData.Instance.LevelTable.Data.ContainsKey(_pMainController.BattleData.LevelID) ?
            CommonData.Instance.LevelTable.Data[_pMainController.BattleData.LevelID] : null;

        // In MoneyMoney or main-controller PvP the continue label gets text 5070029. Otherwise it
        // gets text 5002116 when the level is known.
        if (Pvp.IsMoneyMoney || TELRIRELMainController.pvp)
        {
            continuLabel.text = MainUIGeneral.FormatString(5070029);
        }
        else
        {
            continuLabel.text = info != null ? MainUIGeneral.FormatString(5002116) : "Loading...";
        }

		if (info != null)
        {
            titleLabel.text = MainUIGeneral.FormatString(info.Name);
            detailLabel.text = MainUIGeneral.FormatString(info.m_DescriptionID);
        }

        CharacterMaker.CleanEventCache();	// 確保上一場戰鬥的圈圈狀態不會讓本來應該出現的圈圈沒有出現。
        // Two presentations: a live hit-wood model with its own camera, or a static picture sized
        // to the screen.
        if (GameSettings.LoadingStateModel)
        {
			Hit_Wood = Instantiate(Resources.Load("Model/hit_wood")) as GameObject;
			Hit_WoodCamera = Instantiate(Resources.Load("UILocal/Prefabs/Hit_WoodCamera")) as GameObject;

			List<string> liCards = new List<string>();
			List<string> liPreload = new List<string>();
			// InitHitWoodCharacter fills liCards through ref. PreloadAnimation then turns those
			// cards into animation asset paths in liPreload, which the main controller records as
			// hit-wood assets.
			Hit_Wood.AddComponent<CharacterMaker>().InitHitWoodCharacter(ref liCards);
			_pMainController.PreloadAnimation(liPreload, liCards);
		    _pMainController.RecordLoadHitWoodAsset(liPreload);

			// Puts the model and all of its children, inactive ones included, on the Ragdoll
			// layer.
			Hit_Wood.layer = LayerMask.NameToLayer("Ragdoll");	
			foreach (Transform tra in Hit_Wood.GetComponentsInChildren<Transform>(true))
				tra.gameObject.layer = Hit_Wood.layer;

            // The model and its camera are placed together near height 20 with fixed angles, so
            // the camera frames the model.
            Hit_Wood.transform.localEulerAngles = new Vector3(0, 221.5f, 0);
            Hit_Wood.transform.localPosition = new Vector3(0, 20, -0.2f);
            Hit_WoodCamera.transform.localEulerAngles = new Vector3(0, 0, 0);
            Hit_WoodCamera.transform.localPosition = new Vector3(-0.1f, 19.97f, -0.3f);

			if (LoadingTexture)
				LoadingTexture.enabled = false;

            if (LoadingLight)
                LoadingLight.gameObject.SetActive(true);

			if (OpeningLabel)
				OpeningLabel.text = string.Empty;
        }
        else
        {
			// Static picture path. The built-in texture is loaded first and replaced by
			// CommonData.LoadingTexture when one is set.
			if (LoadingTexture != null)
            {
                LoadingTexture.mainTexture = Resources.Load("Texture/LoadingTexture/LoadingTex") as Texture2D;
				
                if (CommonData.LoadingTexture != null)
                    LoadingTexture.mainTexture = CommonData.LoadingTexture;

                // The picture is fitted to the UI size at a fixed aspect of 1.775. At 1280x720
                // (ratio 1.778) height wins, giving 1278x720. At 1024x768 (ratio 1.333) width
                // wins, giving 1024x576.
                float flTextureRatio = 1.775f;
			   
                UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
                // Scale from screen pixels to UI units. An activeHeight of 720 on a
                // 1080-pixel-high screen gives 0.667, so 1920x1080 becomes 1280x720.
                float flMaxOrthographicSize = root.activeHeight / (float)Screen.height;
				Vector2 vtMatchSize = new Vector2(Mathf.Ceil(Screen.width * flMaxOrthographicSize), Mathf.Ceil(Screen.height * flMaxOrthographicSize));
				float flMatchWidthHeightRatio = vtMatchSize.x / vtMatchSize.y;

                if (flMatchWidthHeightRatio > flTextureRatio)
                {
                    LoadingTexture.width = (int)(vtMatchSize.y * flTextureRatio);
                    LoadingTexture.height = (int)vtMatchSize.y; 
                }
                else
                {
                    LoadingTexture.width = (int)vtMatchSize.x; 
                    LoadingTexture.height = (int)(vtMatchSize.x / flTextureRatio);
                }
            }
            
            if (LoadingLight)
                LoadingLight.gameObject.SetActive(false);
			
            // In tutorial mode, levels 100001, 100003 and 100002 each choose their own opening
            // text. Any other tutorial level gets an empty string.
            if (_pMainController.IsTutorialMode && OpeningLabel != null)
            {
                string _text = string.Empty;
                if (_pMainController.BattleData.LevelID == 100001)
	                _text = CommonData.Instance.TranslatedString(5070034);
	            else if (_pMainController.BattleData.LevelID == 100003)
	                _text = CommonData.Instance.TranslatedString(5070035);
	            else if (_pMainController.BattleData.LevelID == 100002)
	                _text = CommonData.Instance.TranslatedString(5070036);
                OpeningLabel.text = _text;
                OpeningLabel.color = Color.white;
            }
            else if (OpeningLabel != null)
            {
                OpeningLabel.text = string.Empty;
            }
        }
        
        // Name and power labels start empty and are hidden; the PvP coroutines fill them later.
        PlayerNameLabel.text = string.Empty;
        PlayerCombatLabel.text = string.Empty;
        MateNameLabel.text = string.Empty;
        MateCombatLabel.text = string.Empty;
        PlayerCombatSprite.enabled = false;
        MateCombatSprite.enabled = false;
        // Any existing alpha tween is replaced by a fresh one that ping-pongs between full alpha
        // and 0.3 every 0.5 seconds, so the label blinks.
        TweenAlpha TA = continuLabel.gameObject.GetComponent<TweenAlpha>();
        if (TA != null)
            Destroy(TA);
        TA = continuLabel.gameObject.AddComponent<TweenAlpha>();
        TA.style = UITweener.Style.PingPong;
        TA.duration= 0.5f; 
        TA.to = 0.3f;
        TA.ResetToBeginning();
        TA.Play(true);
        
        // Clicks anywhere on the loading page call OnLoadingPageClick on this object, and repeated
        // fast clicks are filtered.
        MainUIGeneral.AddUIButtonMessage(loadingUI, gameObject, "OnLoadingPageClick", UIButtonMessage.Trigger.OnClick);
        MainUIGeneral.AddDoubleClickPreventer(loadingUI);

        loadingSlider.sliderValue = 0;
        // The first matching mode wins: MoneyMoney waits 8 s, Escort 0 s, any other PvP 7 s,
        // tutorial 0 s and everything else 0.5 s.
        loadingDelayTime = 
            Pvp.IsMoneyMoney ? 8f : 
            Pvp.IsEscort ? 0f :
            Pvp.active ? 7f : 
            _pMainController.IsTutorialMode ? 0.0f : 0.5f;
        // Add slider thumb extra to generate the progress effect.
        UISliderThumbExtra usteProgress = loadingSliderThumb.AddComponent<UISliderThumbExtra>();
        // The extra thumb component follows the slider to show progress.
        usteProgress.Initialize(loadingSlider, new Vector2(1, 0));
        
        // The quality-change event re-runs the material swaps for the scene objects. OnDestroy
        // removes this handler.
        GameApp.onQualityChange += onQualityChange;
        SwitchMaterial.Localize();
    }

    /// <summary>
    /// Returns the UI size in UI units using the root above the HUD camera. With activeHeight 720
    /// on a 1920x1080 screen the scale is 720/1080, giving (1280, 720). Mathf.Ceil rounds any
    /// fractional size up.
    /// </summary>
    public Vector2 GetUIScreenSize()
    {
        UIRoot root = _pMainController.UIHUDCamera.gameObject.transform.parent.GetComponent<UIRoot>();
        float flMaxOrthographicSize = root.activeHeight / (float)Screen.height;
		Vector2 vtMatchSize = new Vector2(Mathf.Ceil(Screen.width * flMaxOrthographicSize), Mathf.Ceil(Screen.height * flMaxOrthographicSize));
        return vtMatchSize;
    }

    /// <summary>
    /// Line-up used when the main controller is in PvP but Pvp.IsRealTime is false. It shows both
    /// teams, waits for the opponent when needed, plays attack poses for six seconds, then sets
    /// pvpReady and removes the line-up.
    /// </summary>
    IEnumerator ShowRealTimePvpUICharacters()
    {
        // A separate camera at height 25 draws the line-up. It hides the GUI layer and uses depth
        // 3.
        pvpUICharacterCamera = Instantiate(Resources.Load("UILocal/Prefabs/PvpCamera"), Vector3.up * 25, Quaternion.identity) as GameObject;
        pvpUICharacterCamera.GetComponentInChildren<Camera>().LayerCullingHide("GUI");
        pvpUICharacterCamera.GetComponentInChildren<Camera>().depth = 3;
        // The player name shifts 70 units right here; the opponent name shifts 70 left further
        // down.
        PlayerCardName_1.transform.localPosition += Vector3.right * 70;
		PlayerCardName_1.text = string.Format("[37FF39]{0}[-]", _pMainController.BattleData.playerName);


        Card card = null;

        for (int i = 0; i < 2; i++)
        {
            // In PvP the opponent row is built only after RealTimePvp.opponentEntered turns true,
            // checked once per frame.
            if (i == 1 && TELRIRELMainController.pvp)
                while (!RealTimePvp.opponentEntered)
                    yield return null;
            
            for (int j = 0; j < 3; j++)
            {
                // Slot j of row 0 comes from the player's battle data and slot j of row 1 from the
                // opponent's.
                card = i == 0 ? _pMainController.BattleData.Characters[j] : _pMainController.pvpBattleData.Characters[j];

                if (card != null)
                {
                    UICharacter.Create(card.InfoID, new AnimationHandler.AnimeID[]
					        {
					        	AnimationHandler.AnimeID.WAIT,
					        	AnimationHandler.AnimeID.IN,
                                AnimationHandler.AnimeID.ATTACK_01,
                                AnimationHandler.AnimeID.ATTACK_02
					        },
						    (uiCharacter) =>
                            {
                                uiCharacters[i, j] = uiCharacter.gameObject;
                                uiCharacter.transform.localPosition = positions[i, j] + 5 * Vector3.up;
                                // Row 0 turns to yaw -270 and row 1 to +270, so the two rows face
                                // each other across x.
                                uiCharacter.transform.localEulerAngles = 270 * (i == 0 ? (Vector3.down) : (Vector3.up));
                                uiCharacter.transform.parent = pvpUICharacterCamera.transform;
                                // Outside PvP every character shows at once. In PvP only the
                                // server's own row shows now; the rest appear in the loop below.
                                uiCharacter.gameObject.SetActive(!TELRIRELMainController.pvp || Network.isServer && i == 0);

                                if (uiCharacter.gameObject.activeSelf)
                                    uiCharacter.Action("DidInStage", true);
                            },
                            false);
                }
            }
        }

        MateCardName_1.transform.localPosition += Vector3.left * 70;
        MateCardName_1.text = string.Format("[FF0000]{0}[-]", _pMainController.pvpBattleData.playerName);
        continuLabel.text = string.Empty;

        // Second pass over both rows: any character still hidden is shown and staged, then each
        // starts attack 2 after its in-stage pose length plus a random 0 to 1 second.
        GameObject[,] characterObjs = uiCharacters;
        int rowCount = characterObjs.GetLength(0);
        int columnCount = characterObjs.GetLength(1);

        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columnCount; j++)
            {
                GameObject uiCharacterObj = characterObjs[i, j];
                if (uiCharacterObj)
                {
                    UICharacter uiCharacter = uiCharacterObj.GetComponent<UICharacter>();
                    if (!uiCharacterObj.activeSelf)
                    {
                        uiCharacterObj.SetActive(true);
                        uiCharacter.Action("DidInStage", true);
                    }

                    uiCharacter.Attack(2, uiCharacterObj.GetComponentInChildren<CharAnimation>().GetInStagePoseLength() + UnityEngine.Random.Range(0f, 1f));
                }
            }
        }


        // The line-up plays for a fixed 6 seconds before pvpReady lets Update release the page.
        yield return new WaitForSeconds(6);

        pvpReady = true;

        Destroy(pvpUICharacterCamera);
        GameObject[,] charactersToDestroy = uiCharacters;
        int delRowCount = charactersToDestroy.GetLength(0);
        int delColumnCount = charactersToDestroy.GetLength(1);

        for (int i = 0; i < delRowCount; i++)
        {
            for (int j = 0; j < delColumnCount; j++)
            {
                GameObject uiCharacter = charactersToDestroy[i, j];
                Destroy(uiCharacter);
            }
        }
    }

    /// <summary>
    /// Camera holding the line-up. Both PvP paths set it, and CreateVSUI parents the VS sign to it.
    /// </summary>
    GameObject pvpUICharacterCamera;
    /// <summary>
    /// Set by the line-up coroutines. Update copies it into _IsLoadingPageClick for main-controller
    /// PvP, real-time and cross PvP, so a click alone cannot release the page there.
    /// </summary>
    public bool pvpReady = false;
    GameObject uiCharacterCamera;
    Camera pvpCamera;
    /// <summary>
    /// Same calculation as GetUIScreenSize, but it reads the root named "UI Root (2D)".
    /// </summary>
    Vector2 GetGameScreenSize()
    {
        UIRoot root = GameObject.Find("UI Root (2D)").GetComponent<UIRoot>();
        float flMaxOrthographicSize = root.activeHeight / (float)Screen.height;
		Vector2 vtMatchSize = new Vector2(Mathf.Ceil(Screen.width * flMaxOrthographicSize), Mathf.Ceil(Screen.height * flMaxOrthographicSize));
        return vtMatchSize;
    }

    // Load and actor's name should rander at first and second and third quarter of screen's width.
    float SetRoleNamePos(int idx, bool isLeft)
    {
        // Name x position for slot idx. Each half of the screen, less 80-unit margins, is split
        // into thirds. With a 1280-wide UI, fWidth = 640 - 160 = 480, giving 106.7, 266.7 and
        // 426.7 for idx 0, 1 and 2, negated on the left side.
        float fWidthSpace = 80f; //Side's space.
        float fWidth = GetGameScreenSize().x / 2 - 2 * fWidthSpace;
        float fNamePos = fWidthSpace / 3 + (1 / 6f + idx / 3f) * fWidth;
        return isLeft ? -fNamePos : fNamePos;
    }

    // Load person positions, should on the center of each part of the screen sapce.
    Vector3 SetRolePos(int idx, bool isLeft)
    {
        // World position for line-up slot idx. flWidthUI is the view width at the far plane (tan
        // of half the vertical field of view times far times two times the aspect ratio). Depth is
        // 7/12, 9/12 or 11/12 of far for idx 0, 1 or 2. The side offset is depth times
        // (W/2)(3-idx)/4/far. With fov 60, far 12 and 16:9, idx 0 sits 7 ahead and 5.38 to the
        // side.
        float fDistance1 = pvpCamera.farClipPlane;

        float flWidthUI = Mathf.Tan((pvpCamera.fieldOfView / 180) * Mathf.PI / 2) * fDistance1 * 2 * Screen.width / Screen.height;
        float fAlpha = Mathf.Atan((flWidthUI / 2) * (3 - idx) / 4 / fDistance1);
        float fDistance = fDistance1 * 5 / 12f + fDistance1 * (idx + 1) / 6;
        return isLeft ?
            new Vector3(
                (pvpCamera.transform.position).x - fDistance * Mathf.Tan(fAlpha),
                20,
                pvpCamera.transform.position.z + fDistance) :
            new Vector3(
                (pvpCamera.transform.position).x + fDistance * Mathf.Tan(fAlpha),
                20, pvpCamera.transform.position.z + fDistance);
    }

    /// <summary>
    /// Builds the player's half of the non-real-time PvP line-up after wt seconds. It creates the
    /// line-up camera, the power labels and the player row; LoadPvpCharacter builds the opponent
    /// row on the same camera.
    /// </summary>
    IEnumerator ShowPvpUICharacters(float wt)
    {
        yield return new WaitForSeconds(wt);
        uiCharacterCamera = Instantiate(Resources.Load("UILocal/Prefabs/PvpCamera")) as GameObject;
        pvpUICharacterCamera = uiCharacterCamera;
        uiCharacterCamera.transform.localPosition = new Vector3(0f, 20, 0);
        // The camera is taken from index 0 of the prefab's WidgetsCollector. SetRolePos reads its
        // field of view and far plane.
        pvpCamera = (uiCharacterCamera.GetComponent<WidgetsCollector>().collects[0] as GameObject).GetComponent<Camera>();

        // In MoneyMoney mode the line-up camera renders every layer.
        if (Pvp.IsMoneyMoney)
        { 
            pvpCamera.cullingMask = -1;
        }

        PlayerCombatLabel.text = pvpPower.ToString();
        PlayerCombatSprite.enabled = true;
        MateCombatSprite.enabled = true;

		// The power icon sprite name ends in tw, cn or en depending on the game language.
		string iconStr = "kf_n1_t018_" + (CommonData.lang == CommonData.Lang.TW ? "tw" : CommonData.lang == CommonData.Lang.CN ? "cn" : "en");
        PlayerCombatSprite.spriteName = iconStr;
        MateCombatSprite.spriteName = iconStr;

        Card card = null;

        GameObject loadingUI = GameObject.Find("LoadingPage");

        //init player's card name & power.
        if (_pMainController.BattleData.Characters[0] != null)
        {
            // Card 0 takes the outermost name slot (2) and card 2 the innermost (0), matching
            // SetRolePos where a higher idx is deeper and nearer the centre. The name colour
            // follows card quality.
            PlayerCardName_1.text = _pMainController.BattleData.Characters[0].Info.Name;
            PlayerCardName_1.color = nameColors[_pMainController.BattleData.Characters[0].Info.Quality];
            PlayerCardName_1.transform.localPosition = new Vector3(SetRoleNamePos(2, true), PlayerCardName_1.transform.localPosition.y, PlayerCardName_1.transform.localPosition.z);
            PlayerCardPower_1.text = GetCardPower(_pMainController.BattleData.Characters[0], _pMainController.BattleData.MilitarySaintLevel);
        }
        if (_pMainController.BattleData.Characters[1] != null)
        {
            PlayerCardName_2.text = _pMainController.BattleData.Characters[1].Info.Name;
            PlayerCardName_2.color = nameColors[_pMainController.BattleData.Characters[1].Info.Quality];
            PlayerCardName_2.transform.localPosition = new Vector3(SetRoleNamePos(1, true), PlayerCardName_2.transform.localPosition.y, PlayerCardName_2.transform.localPosition.z);
            PlayerCardPower_2.text = GetCardPower(_pMainController.BattleData.Characters[1], _pMainController.BattleData.MilitarySaintLevel);
        }
        if (_pMainController.BattleData.Characters[2] != null)
        {
            PlayerCardName_3.text = _pMainController.BattleData.Characters[2].Info.Name;
            PlayerCardName_3.color = nameColors[_pMainController.BattleData.Characters[2].Info.Quality];
            PlayerCardName_3.transform.localPosition = new Vector3(SetRoleNamePos(0, true), PlayerCardName_3.transform.localPosition.y, PlayerCardName_3.transform.localPosition.z);
            PlayerCardPower_3.text = GetCardPower(_pMainController.BattleData.Characters[2], _pMainController.BattleData.MilitarySaintLevel);
        }
        continuLabel.text = string.Empty;

        // Only row 0 is built here. The loop yields one frame after each slot, so creation spreads
        // over three frames.
        for (int i = 0; i < 1; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                card = _pMainController.BattleData.Characters[j];

                if (card != null)
                {
                    UICharacter.Create(card.InfoID, new AnimationHandler.AnimeID[]
						        {
						        	AnimationHandler.AnimeID.WAIT,
						        	AnimationHandler.AnimeID.IN
						        },
							    (uiCharacter) =>
                                {
                                    // The slot offset is set first, then overwritten by the world
                                    // position from SetRolePos. The character is moved to the
                                    // Default layer and kept hidden.
                                    uiCharacters[i, j] = uiCharacter.gameObject;
                                    uiCharacters[i, j].transform.localPosition = positions[i, j];
                                    uiCharacters[i, j].transform.position = SetRolePos(j, true);
                                    uiCharacters[i, j].transform.localEulerAngles = rotation[i, j] * (i == 0 ? (Vector3.up) : (Vector3.down));
                                    uiCharacter.gameObject.SetActive(false);

                                    uiCharacter.transform.parent = uiCharacterCamera.transform;
                                    foreach (Transform trans in uiCharacter.gameObject.GetComponentsInChildren<Transform>())
                                        trans.gameObject.layer = LayerMask.NameToLayer("Default");
                                    // The characters appear and pose after stageTime[j] seconds:
                                    // 1, 2.2 and 3 s for slots 0, 1 and 2, so they enter one after
                                    // another.
                                    CDaemon.DelayCall(stageTime[j], () =>
                                    {
                                        uiCharacter.gameObject.SetActive(true);
                                        uiCharacter.Pose(false, true, true);
                                    });
                                },
                            false);
                }
                yield return null;
            }
        }
    }
    /// <summary>
    /// Builds the opponent's half of the line-up after wt seconds. It needs uiCharacterCamera to
    /// have already been created by ShowPvpUICharacters.
    /// </summary>
    IEnumerator LoadPvpCharacter(float wt)
    {
        yield return new WaitForSeconds(wt);
        Card card = null;
        pvpUICharacterCamera = uiCharacterCamera;
        uiCharacterCamera.transform.localPosition = new Vector3(0f, 20, 0);

        // The opponent power and card labels mirror the player's, using the right-hand name
        // positions and the opponent's saint level.
        MateCombatLabel.text = pvpOpponentPower.ToString();
        //init opponent's card name & power.
        if (_pMainController.pvpBattleData.Characters[0] != null)
        {
            MateCardName_1.text = _pMainController.pvpBattleData.Characters[0].Info.Name;
            MateCardName_1.color = nameColors[_pMainController.pvpBattleData.Characters[0].Info.Quality];
            MateCardName_1.transform.localPosition = new Vector3(SetRoleNamePos(2, false), MateCardName_1.transform.localPosition.y, MateCardName_1.transform.localPosition.z);
            MateCardPower_1.text = GetCardPower(_pMainController.pvpBattleData.Characters[0], _pMainController.pvpBattleData.MilitarySaintLevel);
        }
        if (_pMainController.pvpBattleData.Characters[1] != null)
        {
            MateCardName_2.text = _pMainController.pvpBattleData.Characters[1].Info.Name;
            MateCardName_2.color = nameColors[_pMainController.pvpBattleData.Characters[1].Info.Quality];
            MateCardName_2.transform.localPosition = new Vector3(SetRoleNamePos(1, false), MateCardName_2.transform.localPosition.y, MateCardName_2.transform.localPosition.z);
            MateCardPower_2.text = GetCardPower(_pMainController.pvpBattleData.Characters[1], _pMainController.pvpBattleData.MilitarySaintLevel);
        }
        if (_pMainController.pvpBattleData.Characters[2] != null)
        {
            MateCardName_3.text = _pMainController.pvpBattleData.Characters[2].Info.Name;
            MateCardName_3.color = nameColors[_pMainController.pvpBattleData.Characters[2].Info.Quality];
            MateCardName_3.transform.localPosition = new Vector3(SetRoleNamePos(0, false), MateCardName_3.transform.localPosition.y, MateCardName_3.transform.localPosition.z);
            MateCardPower_3.text = GetCardPower(_pMainController.pvpBattleData.Characters[2], _pMainController.pvpBattleData.MilitarySaintLevel);
        }

        // Only row 1 is built. Each slot is placed by SetRolePos on the right side and revealed
        // after its stageTime delay.
        for (int i = 1; i < 2; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                card = _pMainController.pvpBattleData.Characters[j];

                if (card != null)
                {
                    Debug.Log("UICharacter create");
                    UICharacter.Create(card.InfoID, new AnimationHandler.AnimeID[]
						        {
						        	AnimationHandler.AnimeID.WAIT,
						        	AnimationHandler.AnimeID.IN
						        },
							    (uiCharacter) =>
                                {
                                    uiCharacters[i, j] = uiCharacter.gameObject;
                                    uiCharacters[i, j].transform.localPosition = positions[i, j];
                                    uiCharacters[i, j].transform.position = SetRolePos(j, false);
                                    uiCharacters[i, j].transform.localEulerAngles = rotation[i, j] * (i == 0 ? (Vector3.up) : (Vector3.down));

                                    uiCharacter.gameObject.SetActive(false);

                                    uiCharacter.transform.parent = uiCharacterCamera.transform;
                                    foreach (Transform trans in uiCharacter.gameObject.GetComponentsInChildren<Transform>())
                                        trans.gameObject.layer = LayerMask.NameToLayer("Default");

                                    CDaemon.DelayCall(stageTime[j], () =>
                                    {
                                        uiCharacter.gameObject.SetActive(true);
                                        uiCharacter.Pose(false, true, true);
                                    });
                                },
                            false);
                }
                yield return null;
            }
        }

        //add this for debug timing.
        uiCharacterCamera.transform.position = new Vector3(0f, 100f, 0);
        // For real-time or cross PvP without wifi, pvpReady stays false for 6 seconds and then
        // turns true, which releases the page through Update.
        if ((Pvp.IsRealTime || Pvp.IsCrossPvp) && !Pvp.IsUsingWifi)
        {
            pvpReady = false;
            yield return new WaitForSeconds(6f);
            pvpReady = true;
        }
    }

    Game.LevelInfo info = null;
    private void delHUD_AVG()
    {
        Game.LevelInfo info = CommonData.Instance.LevelTable.FindLevelInfo(_pMainController.BattleData.LevelID);
        bool bHide = true;
        foreach (Game.RoundInfo round in info.m_Rounds)
        {
            if (round.m_AVG != 0)
            {
                bHide = false;
                break;
            }
        }
        if(info.m_NextState == 4)
        {
            bHide = false;
        }
    }

    /// <summary>
    /// Removes the MoneyMoney coin effect. Outside async loading it also marks the page as
    /// released.
    /// </summary>
    void ChangeLoadPageClick()
    {
        if (sfxObj != null)
            Destroy(sfxObj);

        if (!GameSettings.AsyncLoad)
            _IsLoadingPageClick = true;
    }

    /// <summary>
    /// After 30 frames, adds the VS sign under the line-up camera at small scale on the Character
    /// layer. In MoneyMoney mode it also adds the coin effect, plays a sound and calls ShowGold one
    /// second later.
    /// </summary>
    void CreateVSUI()
    {
        CDaemon.CallAfterFrames(30, () =>
        {
            VS = NGUITools.AddChild(pvpUICharacterCamera, Resources.Load("UILocal/Prefabs/VS") as GameObject);
            VS.transform.localPosition = Vector3.up * 0.15f;
            VS.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            VS.layer = LayerMask.NameToLayer("Character");
            foreach (Transform tra in VS.GetComponentsInChildren<Transform>(true))
                tra.gameObject.layer = VS.layer;

            if (Pvp.IsMoneyMoney)
            {
                sfxObj = NGUITools.AddChild(_pMainController.UIHUDCamera.gameObject, Resources.Load("UILocal/SFX/coin_gamble_2") as GameObject);
                sfxObj.transform.localPosition = new Vector3(0, 0, -670);
                GameSoundManager.Instance.PlayOneShot("Sound/UI/Challengeop", Vector3.zero);
                Invoke("ShowGold", 1f);
            }
        });
    }

    /// <summary>
    /// Picks the gold texture from the button name stored in BountyChallengePage.CBNumber. Any name
    /// other than the first two gets the same texture as "prePaidGiftBtn_2".
    /// </summary>
    void ShowGold()
    {
        if (BountyChallengePage.CBNumber == "prePaidGiftBtn_0")
            GoldTexture.mainTexture = Resources.Load("Texture/UI/kf_n1_pt004") as Texture;
        else if (BountyChallengePage.CBNumber == "prePaidGiftBtn_1")
            GoldTexture.mainTexture = Resources.Load("Texture/UI/kf_n1_pt005") as Texture;
        else if (BountyChallengePage.CBNumber == "prePaidGiftBtn_2")
            GoldTexture.mainTexture = Resources.Load("Texture/UI/kf_n1_pt006") as Texture;
        else
            GoldTexture.mainTexture = Resources.Load("Texture/UI/kf_n1_pt006") as Texture;
    }

    /// <summary>
    /// Runs every frame after loading to present the PvP line-up and to release the page. It stops
    /// itself by disabling the component, either after starting the battle or after the rank-battle
    /// timeout.
    /// </summary>
    void Update()
    {
        if (_bCompleted && !_IsLoadModel)
        {
            // Escort mode skips the fade and the line-up. The fade-out callback swaps in the PvP
            // loading picture when one exists.
            if (Pvp.active || TELRIRELMainController.pvp)
            {
                if (!Pvp.IsEscort)
                {
                    CameraFadeInOut.Instance.FadeOut(() =>
                    {
                        if (LoadingTexture != null && CommonData.LoadingTexturePVP != null)
                            LoadingTexture.mainTexture = CommonData.LoadingTexturePVP;
                    });
                    CameraFadeInOut.Instance.FadeIn(null);

                    // Main-controller PvP outside real-time mode uses the shared line-up
                    // coroutine. Every other PvP case builds both halves with the two stage
                    // coroutines, started in the same frame.
                    if (TELRIRELMainController.pvp && !Pvp.IsRealTime)
                    {
                        StartCoroutine(ShowRealTimePvpUICharacters());
                    }
                    else
                    {
                        StartCoroutine(ShowPvpUICharacters(0f));
                        StartCoroutine(LoadPvpCharacter(0f));
                    }
                    CreateVSUI();
                    _IsLoadModel = true;
                }
            }
        }

        if (_bCompleted)
        {
            // No wait applies when the main controller is in PvP and either not real-time or
            // real-time over wifi. Otherwise the mode delay from Awake applies. For a normal level
            // that is 0.5 s after level load.
            float delayTime = TELRIRELMainController.pvp && (!Pvp.IsRealTime || Pvp.IsRealTime && Pvp.IsUsingWifi) ? 0f : loadingDelayTime;
            // CheckMaterialLoaded runs only after the delay has passed. Its first true result also
            // finishes the loading page through BIsLoadingFinish.
            if (Time.timeSinceLevelLoad - asyncLoadTime > delayTime && CheckMaterialLoaded())
            {
                if (Pvp.IsEscort)
                {
                    _IsLoadingPageClick = true;
                }
                else if (PvpRankBattle.active && !Pvp.IsRealTime)
                {
                    // In rank battle outside real-time mode, if 60 s or more have passed since
                    // PvpRankBattle.startRoundTime (and demo mode is off), a message box offers to
                    // quit, the page is destroyed and this component stops without starting the
                    // battle.
                    if (Time.realtimeSinceStartup - PvpRankBattle.startRoundTime >= 60f && !GameSettings.IsDemoMode)
                    {
                        UIMessageBox.Show(
                            GameObject.Find("HUD_Screen").GetComponent<UIPanel>(),
                            CommonData.Text(5000031),
                            CommonData.Text(5000288),
                            CommonData.Text(5000014),
                            () => { _pMainController.QuitFighting(false); });
                        enabled = false;
                        Destroy(GameObject.Find("LoadingPage"));
                        return;
                    }
                }
                else if (TELRIRELMainController.pvp || Pvp.IsRealTime || Pvp.IsCrossPvp)
                {
                    // These modes ignore clicks and wait for the line-up coroutine to set
                    // pvpReady.
                    _IsLoadingPageClick = pvpReady;
                }

                // Release path: the line-up is removed, the round starts (after 2 s for OneByOne,
                // MoneyMoney and real-time, at once for Expedition, Escort and cross PvP), the
                // joystick returns and the main controller changes state.
                if (_IsLoadingPageClick)
                {
                    Destroy(uiCharacterCamera);
                    foreach (GameObject uiCharacterObj in uiCharacters)
                        Destroy(uiCharacterObj);

                    if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
                    {
                        CDaemon.DelayCall(2f, () =>
                        {
                            _pMainController.StartPVPRound();
                        });
                    }
                    else if (Pvp.IsExpedition || Pvp.IsEscort || Pvp.IsCrossPvp)
                    {
                        _pMainController.StartExpedition();
                    }

                    if (_pJoystic != null)
                        _pJoystic.gameObject.SetActive(true);

                    delHUD_AVG();

                    if (BeCoverManager.Instance)
                    {
                        // The main character is registered with the cover manager when that
                        // manager exists.
                        BeCoverManager.Instance.register(_pMainController.MainPC.GetComponent<BeCoverDisplay>());
                        BeCoverManager.Instance.turnOn();
                    }

                    // Outside the editor and demo mode, the loading picture is dropped and
                    // released.
                    if (!Application.isEditor && !GameSettings.IsDemoMode)
                    {
                        if (LoadingTexture)
                            LoadingTexture.mainTexture = null;
                        CommonData.ReleaseLoadingTexture();
                    }

                    _pMainController.ChangeState();
                    enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns a power label only in OneByOne mode: translated text 5000261 followed by the card's
    /// total power, computed with the card alone as its team. Every other mode returns an empty
    /// string.
    /// </summary>
    string GetCardPower(Card target, int saintlevel)
    {
        string combat = string.Empty;
        if (Pvp.IsOneByOne)
        {
            var attCardList = new List<Card>();
            attCardList.Add(target);
            combat = CommonData.Instance.TranslatedString(5000261)+ FightingFormula.GetCardPower(target, attCardList,saintlevel,true).TotalPower.ToString();
        }
        return combat;
    }

    /// <summary>
    /// Unhooks the quality-change handler, clears the preload list, releases object references held
    /// for this component and clears Instance.
    /// </summary>
    void OnDestroy()
    {
        GameApp.onQualityChange -= onQualityChange;
        _liPreload.Clear();
        MRelease.ClearAllObjectPoint(this);
        Instance = null;
    }
    
    void _OnLoadTableFinish()
    {
    }
    
    void _OnLoadTableError()
    {
    }
    
    /// <summary>
    /// Use this delegate function for loading the level asynchronously.
    /// </summary>
    IEnumerator Start()
    {
        // Start runs as a coroutine. It polls every 0.2 s until the cached tables are loaded,
        // which Awake may have just requested.
        while (!CommonData.Instance.CachedDataLoaded)
        {
            yield return new WaitForSeconds(0.2f);
        }

		if (_goJoystic)
			_goJoystic.SetActive(false);

        //use first level when can't find data.
        if (!CommonData.Instance.LevelTable.Data.ContainsKey(_pMainController.BattleData.LevelID))
        {
            // When the level ID is missing from the table, the first entry the table enumerates
            // becomes the level, and its scene file is used unless an editor scene name is set.
            foreach (var level_info in CommonData.Instance.LevelTable.Data.Values)
            {
                _pMainController.SetLevelID(level_info.m_ID);
                if (_pTestMode.UseEditorSetting)
                {
                    _sSceneName = string.IsNullOrEmpty(_pTestMode.edSceneFileName) ? level_info.m_SceneFile : _pTestMode.edSceneFileName;
                }
                else
                {
                    _sSceneName = level_info.m_SceneFile;
                }
                break;
            }
        }
        else
        {
            LevelInfo info = CommonData.Instance.LevelTable.Data[_pMainController.BattleData.LevelID];
            // The editor scene replaces the level's scene only when editor settings are on, a
            // scene name is given, no level was assigned and multiplayer is off.
            _sSceneName = _pTestMode.UseEditorSetting && !string.IsNullOrEmpty(_pTestMode.edSceneFileName) &&
            TELRIRELMainController.assignedLevelID == 0 && !TELRIRELMainController.multiplayer ? _pTestMode.edSceneFileName : info.m_SceneFile;

        }

        // When LightProbesHack reports it is loading a level, this coroutine ends and none of the
        // loading below happens.
        if (LightProbesHack.LoadLevelIfNeeded(_sSceneName))
            yield break;

        // The round ID is built from the level and the editor round, or round 1 otherwise.
        if (_pTestMode.UseEditorSetting)
            _pMainController.Round = RoundInfo.MakeID(_pMainController.BattleData.LevelID, _pTestMode.edRound);
        else
            _pMainController.Round =  RoundInfo.MakeID(_pMainController.BattleData.LevelID,1);
           
        // The dark mask is hidden for the art test, for scenes with no render-table entry, and for
        // scenes whose entry has _iDayOrNight 0. Otherwise fog, ambient light and the scene's
        // time, condition and location come from the table.
        if (_pTestMode.UseEditorSetting && _pTestMode.edArtTest)
        {
            GameObject dark_mask = GameObject.Find("Dark Mask");
            if (dark_mask) dark_mask.SetActive(false);
        }
        else if (CommonData.Instance.ScenerenderTable.Data.ContainsKey(_sSceneName))
        {
            SceneRenderEntry renderSetting = CommonData.Instance.ScenerenderTable.Data[_sSceneName];

            _pMainController.SceneDayTime = renderSetting._iDayOrNight;
            _pMainController.SceneCondition = renderSetting._iCondition;
            _pMainController.SceneLocation = renderSetting._iLocation;

            RenderSettings.fog = renderSetting._iFog > 0;
            RenderSettings.fogColor = renderSetting._cFogColor;
            RenderSettings.fogMode = (FogMode)renderSetting._iFogMode;
            RenderSettings.fogDensity = renderSetting._fFogDensity;
            RenderSettings.fogStartDistance = renderSetting._fFogStart;
            RenderSettings.fogEndDistance = renderSetting._fFogEnd;
            RenderSettings.ambientLight = renderSetting._cAmbientLight;

            if (renderSetting._iDayOrNight == 0)
            {
                GameObject dark_mask = GameObject.Find("Dark Mask");
                if (dark_mask) dark_mask.SetActive(false);
            }
        }
        else
        {
            GameObject dark_mask = GameObject.Find("Dark Mask");
            if (dark_mask) dark_mask.SetActive(false);
        }
        
        // The scene prefab goes into the first-phase list under the "Scene/" path.
        _liPreload.Clear();
        _liNonCatchReload.Add("Scene/" + _sSceneName);
        

        // In low-memory mode these shared effects, sounds and music are not preloaded.
        if (!GameSettings.LowMemoryMode)
        {
            _liPreload.Add("SFX/block");
            _liPreload.Add("SFX/shield_break");
            _liPreload.Add("SFX/daze_new");
            _liPreload.Add("SFX/sfx_skill_star");
            _liPreload.Add("SFX/sfx_direction_circle");

            _liPreload.Add("Sound/UI/UI_getcard");
            _liPreload.Add("Sound/UI/UI_BossF");

            _liPreload.Add("Sound/SE/K3_supercombo");
            _liPreload.Add("Sound/SE/Shield_break");
            _liPreload.Add("Sound/SE/def02");
            _liPreload.Add("Sound/SE/doge_01_nd");
            _liPreload.Add("Sound/SE/doge_03_nd");            
            _liPreload.Add("Sound/SE/SE_gold");
            _liPreload.Add("Sound/SE/SE_fight");
            _liPreload.Add("Sound/SE/battle_cry");
            _liPreload.Add("Sound/SE/battle_cry_2");
            _liPreload.Add("Sound/SE/battle_cry_3");

            if (_pMainController.IsMovieMode)
                _liPreload.Add("Sound/bgm/op_swirl");

            // The quest sound goes into the first phase, so it is loaded before the second phase
            // starts. FightingPrepareOK plays it.
            _liNonCatchReload.Add(MainUIGeneral.SoundQuest);

            _liPreload.Add("Sound/bgm/bgm_lose");
            _liPreload.Add("Sound/bgm/bgm_win");

            _liPreload.Add("UILocal/SFX/buff_board");
            // The skill text effect uses the TW variant only for the TW language and the CN
            // variant for any other.
            _liPreload.Add("UILocal/SFX/Skill_text_" + (CommonData.lang == CommonData.Lang.TW ? "TW" : "CN"));

            _liPreload.Add("Treasure/mcoin01");

            _liPreload.Add("SFX/ShaderSetPass");
        }

        // Drop boxes, enemy data, and both sides' characters add their assets here. The opponent's
        // battle data may be null, which _PreloadPC skips.
        _pMainController.PreloadDropBox(_liPreload);
        _pMainController.MakeAllEnemyDataList(ref _liPreload);
        _PreloadPC(_pMainController.BattleData);
        _PreloadPC(_pMainController.pvpBattleData);
        _bNonCatchLoading = true;
        _pMainController.GenerateEnemiesInfoMap();

        //Destroy textures which is unneccessary for fighting scene.
        if (GameSettings.LowMemoryMode)
        {
            // Removes every entry containing "SFX/" or "Sound/", including ones added by the calls
            // above. i-- re-checks the index after RemoveAt: with [A, SFX/x, SFX/y, B], removing
            // index 1 shifts SFX/y into it, and the next pass removes it too.
            for (int i = 0; i < _liPreload.Count;i++)
                if(_liPreload[i].Contains("SFX/")|| _liPreload[i].Contains("Sound/"))
                {
                    _liPreload.RemoveAt(i);
                    i--;
                }
        }

        // Powers are fixed before loading starts, so _loadScene can copy them into character
        // attributes.
        InitPVPPower();

        preloadCount = 0;
        loadingSlider.sliderValue = 0;
        // The field is replaced by its non-empty, distinct form and passed as the first task.
        // Completion runs _onPreloadComplete, which starts the second phase.
        _pMainController.AssetModelObj.InceptTask(
            _liNonCatchReload = _liNonCatchReload.Where(s => { return !string.IsNullOrEmpty(s); }).Distinct().ToList(),
            _pLoadingListener,
            false
            );
    }
    
    /// <summary>
    /// Copies expedition state from the cross-scene float list. Indices 0 to 2 are character
    /// states, and 3 to 6 are equipment states stored as fractions and scaled by 100, so 0.5
    /// becomes 50. Each maximum is set equal to the restored value.
    /// </summary>
    void ResetExpeditionCardState()
    {
        if (Pvp.IsExpedition)
        {
            var cardGroup = CrossSceneDataModel.Instance.objectTable["ExpeditionCardInfoList"] as List<float>;
            for (int i = 0; i < 3; ++i)
            {
                if (_pMainController.BattleData.Characters[i] != null)
                {
                    _pMainController.BattleData.Characters[i].State = (int)cardGroup[i];
                    _pMainController.BattleData.Characters[i].MaxState = _pMainController.BattleData.Characters[i].State;
                }
            }
            
            for (int i = 0; i < 4; ++i)
            {
                if (_pMainController.BattleData.Equipments[i] != null)
                {
                    _pMainController.BattleData.Equipments[i].State = (int)(cardGroup[i+3] * 100);
                    _pMainController.BattleData.Equipments[i].MaxState = _pMainController.BattleData.Equipments[i].State;
                }
            }

        }
    }
    /// <summary>
    /// Chooses the player's and opponent's PvP power by mode. MoneyMoney uses the money-group power
    /// and the bounty page's battle power, and Expedition uses its own power. Elsewhere the
    /// opponent's power is used when an opponent exists, otherwise Pvp.power.
    /// </summary>
    void InitPVPPower()
    {
        if (Pvp.IsArena || Pvp.IsRankBattle1 || Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime || Pvp.IsCrossPvp)
        {
            if (Pvp.IsMoneyMoney)
            {
                pvpPower = Pvp.MoneyGroupPower;
            }
            else
            {
                // Cross PvP also sets the formula's saint level from the player data before the
                // power is read.
                if(Pvp.IsCrossPvp)
                    FightingFormula.SanitLevel = PlayerData.Instance.MilitarySaintLevel;
                pvpPower = Pvp.power;
            }
        }
        else if (Pvp.IsExpedition)
        {
             pvpPower = Pvp.Expeditionpower;
        }

        if (Pvp.IsExpedition)
        {
            pvpOpponentPower = Pvp.opponent != null ? Pvp.power : Pvp.Expeditionpower;
        }
        else if (Pvp.IsMoneyMoney)
        {
            pvpOpponentPower = BountyChallengePage.BattlePower;
        } else
        {
            pvpOpponentPower = Pvp.opponent != null ? Pvp.opponent.power : Pvp.power;
        }
    }
    
    private void _onPreloadError(int index, string error)
    {
        Debug.LogError(string.Format("Loading State Preload Error: {0}, {1}", _liPreload[index], error));
    }
    
    /// <summary>
    /// First phase done: second-phase task is started with a listener that reports progress and
    /// runs _loadScene on completion. The index argument is not used.
    /// </summary>
    private void _onPreloadComplete(int index)
    {
        if (_bNonCatchLoading)
        {
            _bNonCatchLoading = false;
        }

        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadError = _onPreloadError;
        listener.onLoadProgress = _onPreloadProgress;
        listener.onLoadComplete = _onPreloadFightinObjsComplete;

        if (bPreloadSort)
        {
            _liPreload.Sort();
        }

        // Like the first phase, the list is reduced to distinct non-empty paths. That reduced list
        // is the one later used by progress counting and _PreCreateSFX.
        _pMainController.AssetModelObj.InceptTask(
            _liPreload = _liPreload.Where(s => { return !string.IsNullOrEmpty(s); }).Distinct().ToList(),
            listener,
            true
            );
    }				

    /// <summary>
    /// Per-asset progress: each call adds one step. The slider shows steps over distinct non-empty
    /// paths plus a pre-create budget (10 without pre-creation). With 90 paths, 90 calls give 90 /
    /// 100 = 0.9.
    /// </summary>
    private void _onPreloadProgress(int index, float progress)
    {
        float precreatecount = GameSettings.PreCreate ? GameSettings.AsyncLoadCount * 3 + _pMainController.PreCreateEnemiesCount() : 10;
        preloadCount += 1;
		HashSet<string> sliderSet = new HashSet<string>(_liPreload);
		sliderSet.Remove(string.Empty);
		loadingSlider.sliderValue = preloadCount / (sliderSet.Count + precreatecount);
    }
    /// <summary>
    /// Bulk progress: adds count steps at once, with the same denominator. Pre-creation uses it so
    /// the bar can reach the end after all assets are loaded.
    /// </summary>
    private void _onPreloadProgress(int count)
    {
        float precreatecount = GameSettings.PreCreate ? GameSettings.AsyncLoadCount * 3 + _pMainController.PreCreateEnemiesCount() : 10;
        preloadCount += count;
        HashSet<string> sliderSet = new HashSet<string>(_liPreload);
        sliderSet.Remove(string.Empty);
        loadingSlider.sliderValue = preloadCount / (sliderSet.Count + precreatecount);
    }
    
    private void _onPreloadFightinObjsComplete(int index)
    {
        _loadScene(index);
    }
    
    /// <summary>
    /// This method is called when Finish Task above and start to load a scene in this Method
    /// </summary>
    /// <param name="index"></param>
    private void _loadScene(int index)
    {
        // Builds the level once all assets are loaded. It creates the scene and lighting, every
        // player slot, enemies, PvP opponents and movie actors, then sets up the HUD, scene
        // objects and materials, and ends in pre-creation or completion.
        if (GameSettings.LowMemoryMode)
        {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        if (loadingSound != null)
		{
			loadingSound.Stop();
			loadingSound = null;
		}

        GameObject currentLevelObj = null;
        
        // Art test with an editor building scene: that object is instantiated instead, plus an
        // additive Unity scene when a name is given. In that case lighting is not set up here.
        if (_pTestMode.UseEditorSetting && _pTestMode.edArtTest && _pTestMode.edArtBuildingScene != null)
        {
            currentLevelObj = Instantiate(_pTestMode.edArtBuildingScene) as GameObject;
            if (_pTestMode.sSceneName != string.Empty)
            {
                Application.LoadLevelAdditive(_pTestMode.sSceneName);
            }
        }
        else
        {
            if (currentLevelObj == null)
            {
                currentLevelObj = Instantiate(_pMainController.AssetModelObj.GetAsset(_sSceneName)) as GameObject;
            }
            currentLevelObj.name = _sSceneName;

            if (!GameSettings.DisableLightMap)
            {
                // If no lightmap exists under the full scene name, the last character is dropped.
                // The shortened name is kept in _sSceneName, so the probe and skybox lookups and
                // later scene-name comparisons use it.
                if (Resources.Load("Scene/" + _sSceneName + "/LightmapFar-0") == null && !string.IsNullOrEmpty(_sSceneName))
                {
                    _sSceneName = _sSceneName.Remove(_sSceneName.Length - 1);
                }
                LightmapData[] _maps = new LightmapData[1];
                _maps[0] = new LightmapData();
                _maps[0].lightmapFar = Resources.Load("Scene/" + _sSceneName + "/LightmapFar-0") as Texture2D;
                
                if (_maps[0].lightmapFar != null)
                {
                    LightmapSettings.lightmaps = _maps;
                }
                LightProbes _probes = Resources.Load("Scene/" + _sSceneName + "/LightProbes") as LightProbes;
                // Light probes apply only when found and when Application.HasProLicense reports
                // true.
                if (_probes != null && Application.HasProLicense())
                {
                    LightmapSettings.lightProbes = _probes;
                }
                // Skybox
                Material _skyMaterial = Resources.Load(string.Format("Scene/{0}/Skybox", _sSceneName), typeof(Material)) as Material;
                // A scene skybox replaces or adds the Skybox on the main camera, through material
                // rather than sharedMaterial.
                if (_skyMaterial && Camera.main)
                {
                    Skybox _skybox = Camera.main.gameObject.GetComponent<Skybox>();
                    _skybox = _skybox != null ? _skybox : Camera.main.gameObject.AddComponent<Skybox>();
                    //not using sharedMaterial cause will change editor's material
                    _skybox.material = _skyMaterial;
                }
            }

            // Neutral fog and ambient colours are held until the page is released.
            StartCoroutine(SetAmbientLight());
        }
        
        currentLevelObj.tag = "scene";
        _pMainController.InitScene(currentLevelObj);
        
        // In the art test with an additive scene, the instantiated building is hidden after
        // InitScene.
        if (_pTestMode.UseEditorSetting && _pTestMode.edArtTest && _pTestMode.sSceneName != string.Empty)
            currentLevelObj.SetActive(false);
        
        //Pathfinder
        GameObject pathFinder = GameObject.FindGameObjectWithTag("PathFinder");
        // The path finder is found by tag. Enemies and scene objects created below receive it.
        if (pathFinder)
            _pMainController.PathFinder = pathFinder.GetComponent<PathFinder>();
        //SceneObject
        if (!_pMainController.IsTutorialMode)
        {
            _pMainController.RemoveDeadSObj();
        }
        
        //edit assetmodel can use correct table data
        if (_pTestMode.UseEditorSetting || _pTestMode.TestMode)
            for (int i = 0; i != 4; ++i)
            {
                // Editor or test settings replace character and equipment slots 0 to 3 with
                // default cards for each non-zero ID.
                if (_pTestMode.edCharacterCard[i] > 0)
                    _pMainController.BattleData.Characters[i] = MainUIGeneral.GenerateDefaultCard(_pTestMode.edCharacterCard[i], false);
                if (_pTestMode.edEquipCard[i] > 0)
                    _pMainController.BattleData.Equipments[i] = MainUIGeneral.GenerateDefaultCard(_pTestMode.edEquipCard[i], false);
            }

        //PC
        string reference = CommonData.Instance.LevelTable.Data[_pMainController.BattleData.LevelID].m_PCStartPos.ToString();
        // The start point is looked up by the level's m_PCStartPos value, and its height is raised
        // to at least 0.1.
        Vector3 PCStartPos = _pMainController.FindScenePosition(reference);

		if (PCStartPos.y < 0.1f)
		{
			PCStartPos = new Vector3(PCStartPos.x, 0.1f, PCStartPos.z);
		}
			
        // Per-slot flag: true creates a playable character, false a friend helper. Arena: slot 0
        // only. Cross PvP: six slots. Other PvP and multiplayer: three. Otherwise four, with slot
        // 3 as the helper.
        bool[] loadPcBoo = Pvp.IsArena ? new bool[] { true, false, false } : Pvp.active ? Pvp.IsCrossPvp ? new [] { true, true, true, true , true , true } : new bool[] { true, true, true } : TELRIRELMainController.multiplayer ? new bool[] { true, true, true } : new bool[] { true, true, true, false };
        // Highest slot index to create, matching the length of loadPcBoo above.
        int safeIndex = Pvp.IsArena ? 2 : Pvp.active ? Pvp.IsCrossPvp ? 5 : 2 : TELRIRELMainController.multiplayer ? 2 : 3;

        #region Player PCS
        // Default AI ID 90101. The chain below picks a per-mode ID, and Expedition slots other
        // than 0 use 90106.
        int playerEnemyAI = 90101;
        int husterEnemyAI = 90106;

        if (Pvp.IsOneByOne)
            playerEnemyAI = 90102;
        else if (Pvp.IsExpedition || Pvp.IsCrossPvp)
            playerEnemyAI = 90103;
        else if (Pvp.IsMoneyMoney)
            playerEnemyAI = 90104;
        else if (Pvp.IsRealTime)
            playerEnemyAI = 90105;
        else if (Pvp.IsEscort)
            playerEnemyAI = 90103;
        
        // Slots are created from the highest index down, so slot 0, the leader, is created last.
        // Movie mode skips this loop and builds its own actors later.
        for (int i = safeIndex; i >= 0; i--)
        {
            if (_pMainController.BattleData.Characters[i] != null && !_pMainController.IsMovieMode)
            {
                CardInfo ci = _pMainController.BattleData.Characters[i].Info;
                Object modelPrefab = _pMainController.AssetModelObj.GetAsset(ci.Appearance.ModelName);
                // A missing model falls back to the ghost model rather than failing.
                if (!modelPrefab)
                {
                    Debug.Log(string.Format("ModelName \"{0}\" not found. (CardInfoID: {1}), use ghost.", ci.Appearance.ModelName, ci.ID));
                    modelPrefab = Resources.Load("Model/n_001_1g");
                }
                GameObject pc = Instantiate(modelPrefab) as GameObject;
                pc.SetActive(true);
                pc.name = ci.Appearance.ModelName;

                CharacterMaker cm = pc.AddComponent<CharacterMaker>();
                if (loadPcBoo[i])
                {
                    int enemyAI = Pvp.IsExpedition && i != 0 ? husterEnemyAI : playerEnemyAI;
                    cm.InitPC(_pMainController.BattleData, i, false, enemyAI);
                    pc.GetComponent<CharController>().SetJoystic(_pJoystic);
                    // The Z-direction lock applies only when the scene name is exactly
                    // "scene_022_1" or "scene_022_2".
                    pc.GetComponent<CharController>().bLockZDirection = (_sSceneName == "scene_022_1" || _sSceneName == "scene_022_2");
                }
                else
                {
                    // Helper slots are built as friend characters using the helper's name from the
                    // battle data.
                    cm.InitFriendPC(_pMainController.BattleData, i, 0.2f, _pMainController.BattleData.helperInfo.Name);
                }
                //rank battle char attribute.
                pc.GetComponent<CharacterAttribute>()._iPvpPower = pvpPower;
				
				// Every slot starts at the level start point. The branches below may move it to a
				// mode-specific scene point.
				pc.transform.position = PCStartPos;
				pc.GetComponent<CharAnimation>().InitPos(PCStartPos);
                // In cross PvP, slots 3 to 5 become alternate players 0 to 2.
                if (i >= 3 && Pvp.IsCrossPvp)
                    _pMainController.SetAlterPlayer(i - 3, pc);
                else
                    _pMainController.SetPlayer(i, pc);

                // Rank battle uses scene points 202 plus the slot index. Other PvP uses 501 plus
                // the slot index together with a facing. Main-controller PvP mirrors the x offset:
                // the server spawns at +offset facing -x and the client at -offset facing +x.
                if (Pvp.IsRankBattle1)
                {
                    pc.transform.position = _pMainController.FindScenePosition((202 + i).ToString());
                    pc.GetComponent<CharAnimation>().InitPos(pc.transform.position);
                }
                else if(Pvp.active)
                {
                    pc.transform.position = _pMainController.FindScenePosition((501 + i).ToString());
                    pc.GetComponent<CharAnimation>().InitPos(pc.transform.position);
                    pc.GetComponent<CharController>().CharLookTo(_pMainController.ComputerSetRotation((501 + i).ToString()));
                } else if (TELRIRELMainController.pvp)
                {
                    pc.transform.position = new Vector3(((Network.isServer ? 1 : -1))*RealTimePvp.characterBornOffsetX, PCStartPos.y, PCStartPos.z);
                    pc.transform.forward = Vector3.right * (Network.isServer ? -1 : 1);
                }
                    

                if (i == 0)
                {
                    // The leader becomes the camera's follow target. Some modes then disable
                    // following and fix the camera; any exception from this is logged without
                    // stopping the load.
                    try
                    {
                        Camera.main.GetComponent<SmoothFollow>().Target = pc.GetComponent<CharAnimation>().APControl;

						if (Pvp.IsMoneyMoney)
						{
							Camera.main.GetComponent<SmoothFollow>().enabled = false;
							Camera.main.gameObject.transform.localPosition = new Vector3(0, 0.5f, 1.4f);
							Camera.main.gameObject.transform.eulerAngles = new Vector3(3, 180, 0);
						}
						else if (Pvp.IsOneByOne)
						{
							Camera.main.GetComponent<SmoothFollow>().enabled = false;
							Camera.main.gameObject.transform.localPosition = new Vector3(0, 0.5f, 1.85f);
							Camera.main.gameObject.transform.eulerAngles = new Vector3(3, 180, 0);
						}
                        else if (Pvp.IsRealTime)
                        {
                            Camera.main.GetComponent<SmoothFollow>().enabled = false;
                            Camera.main.gameObject.transform.localPosition = new Vector3(0, 0.5f, 1.85f);  
                            Camera.main.gameObject.transform.eulerAngles = new Vector3(3, 180, 0);
                        }
                        else if (Pvp.IsExpedition || Pvp.IsCrossPvp)
						{
							Camera.main.GetComponent<SmoothFollow>().enabled = false;
							Camera.main.gameObject.transform.localPosition = new Vector3(0.55f, 0.465f, 2f);
							Camera.main.gameObject.transform.eulerAngles = new Vector3(3, 180, 0);
						}
                    }
                    catch (System.Exception e) { Debug.LogError(e.Message); }
                    // Outside PvP the leader starts with the configured leader SP.
                    if (!Pvp.active)
                        pc.GetComponent<CharacterAttribute>().SP = GameSettings.Instance.LeaderSPGive;
                    // In these modes the leader's AI is disabled and the leader is hidden one
                    // frame later; the round start shows it again.
                    if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
                    {
                        CDaemon.CallAfterOneFrame(() =>
                        {
                            pc.GetComponent<NPCAI>().enabled = false;
                            pc.SetActive(false);
                        });

                    }
                    //change leader camp and monsterid.
                    if (Pvp.IsCrossPvp)
                        pc.GetComponent<CharacterAttribute>()._iMonserID = 9999911 + i;
                }
                else if (loadPcBoo[i] && !Pvp.active)
                {
                    // Non-leader playable slots outside PvP lose their attack collider and
                    // controller and are hidden one frame later.
                    pc.GetComponent<CharAnimation>().EnableAPCollider(false);
                    pc.GetComponent<CharacterController>().enabled = false;
                    CDaemon.CallAfterOneFrame(
                        () => { pc.SetActive(false); }
                    );
                }
                //rank battle friend npc ai • mirror opponent ai.
                else if (Pvp.active)
                {
                    // PvP allies are hidden one frame later. Modes outside the listed ones reveal
                    // each ally 1 s after the page is released, with an in-stage message. The
                    // listed modes turn allies into paused friend NPCs, and Escort keeps them
                    // visible and active.
                    CDaemon.CallAfterOneFrame(() =>
                    {
                        pc.SetActive(false);
                    });
                    if (!Pvp.IsOneByOne && !Pvp.IsMoneyMoney && !Pvp.IsExpedition && !Pvp.IsRealTime && !Pvp.IsEscort && !Pvp.IsCrossPvp)
                        CDaemon.UntilCall(() => { return _IsLoadingPageClick; },
                                () =>
                                {
                                    CDaemon.DelayCall(1f, () =>
                                    {
                                        pc.SetActive(true);
                                        pc.SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
                                    });
                                });
                    else
                        CDaemon.CallAfterOneFrame(() =>
                        {
                            if (Pvp.IsEscort)
                            {
                                pc.SendMessage("DidInStage", SendMessageOptions.DontRequireReceiver);
                                pc.SetActive(Pvp.IsEscort);
                            }
                            pc.GetComponent<CharacterAttribute>().charType = CharacterAttribute.CharType.Friend;
                            pc.GetComponent<CharController>().enabled = false;



                            NPCAI ai = pc.GetComponent<NPCAI>();

                            bool bEnable = Pvp.IsEscort ? true : false;
                            pc.GetComponent<NPCController>().enabled = bEnable;
                            ai.enabled = bEnable;
                            pc.GetComponent<NPCAI>().SetPause(Pvp.IsEscort ? false : true);

                            if (pc.GetComponentInChildren<HUDHPBar>() != null && pc.GetComponentInChildren<HUDHPBar>().m_pMark != null)
                            {
                                pc.GetComponentInChildren<HUDHPBar>().m_pMark.transform.GetChild(0).gameObject.SetActive(false);
                            }
                            
                            if(pc.GetComponent<CharAnimation>().MarkEarth != null)
                            {          
                                pc.GetComponent<CharAnimation>().MarkEarth.SetActive(false);

                            }
                        });
                    //change leader camp and monsterid.
                    if (Pvp.IsCrossPvp)
                        pc.GetComponent<CharacterAttribute>()._iMonserID = 9999911 + i;
                }
                else
                {
                    // A remaining helper slot is placed 0.3 behind and 0.3 to the left of the
                    // start point and loses its attack collider.
                    pc.transform.position -= pc.transform.forward * 0.3f + pc.transform.right * 0.3f;
                    pc.GetComponent<CharAnimation>().RemoveAPCollider();
                }
            }
        }
        #endregion
        
        #region EnemyPC
        // Enemies come from the level's actor group. A group with no table entry creates none.
        int enemyId = CommonData.Instance.LevelTable.Data[_pMainController.BattleData.LevelID].m_ActorGroupID;
        List<EnemyInfo> list = CommonData.Instance.EnemyTable.Data.ContainsKey(enemyId) ?
                CommonData.Instance.EnemyTable.Data[enemyId] : null;
        if (list != null)
        {
            foreach (EnemyInfo e in list)
            {
                if (e != null)
                {
                    // A missing monster model falls back to the ghost model, as for players.
                    MonsterInfo m = CommonData.Instance.MonsterTable.Data[e.m_MonsterID];
                    var modelPrefab = _pMainController.AssetModelObj.GetAsset(m.m_ModelName);
                    if (modelPrefab == null)
                    {
                        Debug.Log(string.Format("ModelName \"{0}\" not found. (CardInfoID: {1}), use ghost.", m.m_ModelName, e.m_MonsterID));
                        modelPrefab = Resources.Load("Model/n_001_1g");
                    }
                    GameObject actor = Instantiate(modelPrefab) as GameObject;
                    if (actor != null)
                    {
                        actor.SetActive(true);
                        CharacterMaker cm = actor.AddComponent<CharacterMaker>();
                        // Scene-object type 0 creates a monster and 1 a scene object; type 2 is
                        // destroyed and skipped.
                        if (e.m_SceneObjType == 0)
                        {
                            cm.InitMonster(e.m_MonsterID, e.m_AI, e.m_Boss, false, _pMainController.PathFinder, 1, e.m_Name_UIContentID, false, e.m_HpBar_Level);
                        }
                        else if (e.m_SceneObjType == 1)
                        {
                            cm.InitSceneObj(e.m_MonsterID, 1, true, false, _pMainController.PathFinder);
                        }
                        else if (e.m_SceneObjType == 2)
                        {
                            Destroy(actor);
							continue;
                        }

                        // Each actor is placed for round 1, turned by its table facing, added to
                        // the controller's targets and hidden one frame later.
                        actor.transform.position = _pMainController.ComputerMonsterPosition(e, 1);
                        actor.transform.Rotate(0, e.m_Face, 0);
                        if (actor.GetComponent<CharAnimation>())
                        {
                            actor.GetComponent<CharAnimation>().InitPos(actor.transform.position);
                        }
                        _pMainController.ActorTargets.Add(actor);
                        CDaemon.CallAfterOneFrame(() =>
                            {
                                actor.SetActive(false);
                            });
                    }
                }
            }
        }
        #endregion
        #region PvP Opponent
        // Actors are initialised after the enemies are created and before the PvP opponents.
        _pMainController.InitActors();

        BattleInputData battleData = _pMainController.pvpBattleData;

        List<Card> attackCards = new List<Card>();
        List<Card> defendCards = new List<Card>();
        float PowerCompensation = 1;
        // With compensation enabled in OneByOne or cross PvP, a factor is computed from both teams
        // and saint levels and passed to each opponent. Otherwise the factor is 1.
        if ((Pvp.IsOneByOne || Pvp.IsCrossPvp) && CommonData.Instance.GameSettings.PVPPowerCompensate == 1)
        {
            for (int i = 0; i < _pMainController.BattleData.Characters.Length; ++i)
            {
                attackCards.Add(_pMainController.BattleData.Characters[i]);
            }
            for (int i = 0; i < battleData.Characters.Length; ++i)
            {
                defendCards.Add(battleData.Characters[i]);
            }
            PowerCompensation = FightingFormula.PowerCompensation(defendCards, attackCards, battleData.MilitarySaintLevel, _pMainController.BattleData.MilitarySaintLevel);
            
        }

        //EnemyCardPVP
        if (battleData != null && Pvp.active && !Pvp.IsUsingWifi)
        {
            // Opponents fill 3 slots, or 6 in cross PvP. They use scene points 504 plus the slot
            // index, and none are created over wifi.
            int length = Pvp.IsCrossPvp ? 6 : 3;
            for (int i = 0; i < length; i++)
            {
                if (battleData.Characters[i] != null)
                {
					Vector3 pos = _pMainController.ComputerSetPosition((504 + i).ToString());
					Vector3 dir = _pMainController.ComputerSetRotation((504 + i).ToString());
					CharacterMaker.Create(battleData.Characters[i].InfoID, _pMainController.AssetModelObj, cm =>
					{
				        //get current enemyai id
                        EnemyInfo enemyInfo = null;
                        // The enemy AI is looked up for the current round using the monster ID of
                        // the group ID plus the slot. Any lookup failure is swallowed, leaving AI
                        // 19992 as the fallback.
                        try
                        {
                            int enemyGroupId = CommonData.Instance.RoundTable.Data[_pMainController.Round].m_EnemyGroupID;
                            enemyInfo = CommonData.Instance.EnemyTable.Data[enemyGroupId].Find(enemy => enemy.m_MonsterID == enemyGroupId + i);
                        } catch
                        {
                            //enemyInfo not found with a invalid round;
                        }
						
						cm.InitRobotPC(battleData, i, true, 2, Pvp.opponent != null ? Pvp.opponent.name : null, enemyInfo != null ? enemyInfo.m_AI : 19992, 1, 0, -1, PowerCompensation);
                        GameObject opponent = null;
                        // In cross PvP, slots 3 to 5 become alternate opponents 0 to 2.
                        if(i >= 3&& Pvp.IsCrossPvp)
					        opponent = _pMainController.pvpAlterOpponents[i - 3] = cm.gameObject;
                        else
                            opponent = _pMainController.pvpOpponents[i] = cm.gameObject;
                        
                        // Expedition carries opponent HP at list index slot+7. A non-negative
                        // value is applied as damage of MaxHP minus that value, so 600 left of
                        // 1000 gives 400 damage.
                        if (Pvp.IsExpedition && !GameSettings.IsDemoMode)
                        {
                            var cardGroup = CrossSceneDataModel.Instance.objectTable["ExpeditionCardInfoList"] as List<float>;
                            if (cardGroup[i + 7] >= 0)
                            {
                                CDamageInfo damageInfo = new CDamageInfo();
                                damageInfo.m_DamageLevel = CDamageInfo.DamageLevel.NONE;
                                damageInfo.m_iValue = opponent.GetComponent<CharacterAttribute>().MaxHP - (int)cardGroup[i + 7];
                                opponent.SendMessage("OnApplyDamage", damageInfo);
                            }
                        }
                        //PVP same monster.
                        opponent.GetComponent<CharacterAttribute>()._iMonserID = 9999901 + i;
						// Opponents share monster IDs 9999901 plus the slot. They are placed and
						// turned toward their scene direction.
						opponent.GetComponent<CharAnimation>().InitPos (pos);
						opponent.GetComponent<NPCController>().CharLookTo (dir);
                        // Real-time and cross PvP opponents use the special AI flag.
                        opponent.GetComponent<NPCAI>().IsSpecialAI = (Pvp.IsRealTime || Pvp.IsCrossPvp);
                        if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime || Pvp.IsCrossPvp)
                        {
                            opponent.GetComponent<CharacterAttribute>()._iPvpPower = pvpOpponentPower;
                        }
                        
                        // Outside Escort, opponents are hidden one frame later, until the round
                        // starts.
                        if (!Pvp.IsEscort)
                        {
                            CDaemon.CallAfterOneFrame(() =>
                            {
                                opponent.SetActive(false);
                            });
                        }
					});
                }
            }
        }
        #endregion
		
        #region MovieMode
        // Movie mode builds scripted teams for levels 100001 and 100003, each with its own card
        // IDs, AI IDs, scene points and camera position. Any other level creates no actors and
        // places the camera at the origin of its parent.
        if (_pMainController.IsMovieMode)
        {
            Vector3 cameraPos = new Vector3();

            List<int> team1CardInfoIds;
            List<int> team2CardInfoIds;
            List<int> team1AI;
            List<int> team2AI;
            List<int> pos1;
            List<int> pos2;

            if (_pMainController.BattleData.LevelID == 100001)
            {
                team1CardInfoIds = new List<int> { 117301 };    // 愛蜜里
                team2CardInfoIds = new List<int> { 117402 };    // 艾普西隆
                team1AI = new List<int> { 90002 };
                team2AI = new List<int> { 90001 };
                pos1 = new List<int> { 202 };
                pos2 = new List<int> { 203 };
                cameraPos = new Vector3(-0.1f, 0.5f, 1.9f);
            }
            else if (_pMainController.BattleData.LevelID == 100003)
            {
                team1CardInfoIds = new List<int> { 118000 };                            // 艾薩克
                team2CardInfoIds = new List<int> { 117700, 117800, 117900 };            // 蓋茲、柏拉圖、史賓諾沙
                team1AI = new List<int> { 90003 };
                team2AI = new List<int> { 90006, 90004, 90005 };
                pos1 = new List<int> { 202 };
                pos2 = new List<int> { 203, 204, 205 };
                cameraPos = new Vector3(0.17f, 0.49f, 3.04f);
            }
            else
            {
                team1CardInfoIds = new List<int>();
                team2CardInfoIds = new List<int>();
                team1AI = new List<int>();
                team2AI = new List<int>();
                pos1 = new List<int>();
                pos2 = new List<int>();
            }

            // Side man done, init camera.
            Camera.main.GetComponent<SmoothFollow>().enabled = false;
            Camera.main.gameObject.transform.localPosition = cameraPos;
            Camera.main.gameObject.transform.eulerAngles = new Vector3(3, 180, 0);

            // Team 1's first actor becomes player 0. Every movie actor is paused, has its AI and
            // controller disabled, is marked for stage show with skill SP flags, and loses its HP
            // bar one frame later.
            for (int i = 0; i < team1CardInfoIds.Count; ++i)
            {
                int cardInfoId = team1CardInfoIds[i];
                CharacterMaker.Create(cardInfoId, _pMainController.AssetModelObj, cm =>
                {
                    if (cm)
                    {
                        cm.InitRobotPC(cardInfoId, false, string.Empty, team1AI[i], 1, 0);

                        GameObject go = cm.gameObject;
                        go.GetComponent<CharAnimation>().InitAPCollider();

                        if (i == 0)
                        {
                            _pMainController.SetPlayer(0, go);
                        }
                        _pMainController.movieTeam1.Add(go);

                        go.GetComponent<NPCAI>().SetPause(true);
                        go.GetComponent<CharAnimation>().InitPos(_pMainController.ComputerSetPosition(pos1[i].ToString()));
                        go.GetComponent<NPCController>().CharLookTo(_pMainController.ComputerSetRotation(pos1[i].ToString()));
                        go.GetComponent<NPCAI>().enabled = false;
                        go.GetComponent<NPCController>().enabled = false;
                        go.GetComponent<CharacterAttribute>().IsStageShow = true;
                        go.GetComponent<CharacterAttribute>().charType = CharacterAttribute.CharType.Friend;
                        go.GetComponent<CharacterAttribute>()._bSkillSP = go.GetComponent<CharacterAttribute>()._bFeverSkillSP = true;
                        CDaemon.CallAfterOneFrame(() =>
                        {
                            Destroy(go.GetComponent<HealthController>()._HUDHPBar);
                        });
                    }
                }, null);
            }

            // Team 2 is built like team 1 but flagged as the enemy side, and none of its actors
            // become the player.
            for (int i = 0; i < team2CardInfoIds.Count; ++i)
            {
                int cardInfoId = team2CardInfoIds[i];
                CharacterMaker.Create(cardInfoId, _pMainController.AssetModelObj, cm =>
                {
                    if (cm)
                    {
                        cm.InitRobotPC(cardInfoId, true, string.Empty, team2AI[i], 1, 0);

                        GameObject go = cm.gameObject;
                        go.GetComponent<CharAnimation>().InitAPCollider();

                        _pMainController.movieTeam2.Add(go);

                        go.GetComponent<NPCAI>().SetPause(true);
                        go.GetComponent<CharAnimation>().InitPos(_pMainController.ComputerSetPosition(pos2[i].ToString()));
                        go.GetComponent<NPCController>().CharLookTo(_pMainController.ComputerSetRotation(pos2[i].ToString()));
                        go.GetComponent<NPCAI>().enabled = false;
                        go.GetComponent<NPCController>().enabled = false;
                        go.GetComponent<CharacterAttribute>().IsStageShow = true;
                        go.GetComponent<CharacterAttribute>()._bSkillSP = go.GetComponent<CharacterAttribute>()._bFeverSkillSP = true;
                        CDaemon.CallAfterOneFrame(() =>
                        {
                            Destroy(go.GetComponent<HealthController>()._HUDHPBar);
                        });
                    }
                }, null);
            }
        }
        #endregion
        
        // HUD slots 0 to 2 show the player's cards and slots 3 to 5 the opponent's. Empty cards
        // clear their slot. HP and SP details are shown for the leader in the listed PvP modes,
        // and for every opponent in Expedition and cross PvP.
        HUDPlayerState sState = null;
        GameObject HUD_PlayerStats = GameObject.Find("HUD_PlayerStats");
        if (HUD_PlayerStats) sState = HUD_PlayerStats.GetComponent<HUDPlayerState>();
        
        if (sState)
        {
            for (int i = 0; i < 3; i++)
            {
                if (_pMainController.BattleData.Characters[i] != null)
                {
					sState.ShowCharState(true, ABAssetModel.MergePath("Texture/Icon/", _pMainController.BattleData.Characters[i].Info.Appearance.HUDHeadIcon),
                                      _pMainController.BattleData.Characters[i].Info.Camp,
                                      _pMainController.BattleData.Characters[i].Info.QualityValue, i);
                    if (Pvp.IsOneByOne || Pvp.IsRealTime)
                    {
                        sState.ShowHpSpInfo(i == 0, i);
                    }
                    else if (Pvp.IsMoneyMoney)
                    {
                        sState.ShowHpSpInfo(i == 0, i);
                    }
                }
                else
                    sState.ShowCharState(false, string.Empty, Campaign.NOCAMP,
                                      0, i);

                if (Pvp.active)
                {
                    if (_pMainController.pvpBattleData.Characters[i] != null && !Pvp.IsEscort)
                    {
						sState.ShowCharState(true, ABAssetModel.MergePath("Texture/Icon/", _pMainController.pvpBattleData.Characters[i].Info.Appearance.HUDHeadIcon),
                                          _pMainController.pvpBattleData.Characters[i].Info.Camp,
                                          _pMainController.pvpBattleData.Characters[i].Info.QualityValue, i + 3);
                        sState.ShowHpSpInfo(i == 0 || Pvp.IsExpedition  || Pvp.IsCrossPvp, i + 3);
                    }
                    else
                        sState.ShowCharState(false, string.Empty, Campaign.NOCAMP,
                                          0, i + 3);
                }
            }
        }
        
        //Cross PVP 6 character
        if(Pvp.IsCrossPvp)
        {
            // Cross PvP shows card slots 3 to 5 of both teams on the alternate HUD at positions 0
            // to 2. The final flag separates the player side from the opponent side.
            HUDAlterPlayerStates sAlterState=null;
            GameObject HUD_AlterPlayerStates = GameObject.Find("HUD_AlterPlayerStates");
            if (HUD_AlterPlayerStates) sAlterState = HUD_AlterPlayerStates.GetComponent<HUDAlterPlayerStates>();
            for (int i = 3; i < 6; i++)
            {
                if (_pMainController.BattleData.Characters[i] != null)
                    sAlterState.ShowCharState(true, ABAssetModel.MergePath("Texture/Icon/", _pMainController.BattleData.Characters[i].Info.Appearance.HUDHeadIcon),
                                      _pMainController.BattleData.Characters[i].Info.Camp,
                                      _pMainController.BattleData.Characters[i].Info.QualityValue, i - 3,true);
                if (Pvp.active)
                {
                    if (_pMainController.pvpBattleData.Characters[i] != null)
                        sAlterState.ShowCharState(true, ABAssetModel.MergePath("Texture/Icon/", _pMainController.pvpBattleData.Characters[i].Info.Appearance.HUDHeadIcon),
                                          _pMainController.pvpBattleData.Characters[i].Info.Camp,
                                          _pMainController.pvpBattleData.Characters[i].Info.QualityValue, i - 3,false);
                }
            }
            
        }
        
        HUDGamepadButton ctrlBtn = null;
        GameObject HUD_GamePadButton = GameObject.Find("HUD_GamePadButton");
        if (HUD_GamePadButton) ctrlBtn = HUD_GamePadButton.GetComponent<HUDGamepadButton>();
        
        // The helper icon in slot 3 is shown outside cross PvP, and the dodge effect follows the
        // main character.
        if (ctrlBtn && _pMainController.BattleData.Characters[3] != null&&!Pvp.IsCrossPvp)
			ctrlBtn.ShowFriendIcon(ABAssetModel.MergePath("Texture/Icon/", _pMainController.BattleData.Characters[3].Info.Appearance.HUDHeadIcon),
                               _pMainController.BattleData.Characters[3].Info.QualityValue, _pMainController.BattleData.Characters[3].Info.Camp);

        if (ctrlBtn)
            ctrlBtn.SetDodgeSFXTarget(_pMainController.MainPC.GetComponent<CharAnimation>());
        
        if (_goJoystic)
			_goJoystic.SetActive(true);
        
        // First-phase assets are released once the scene and characters have been instantiated.
        _pMainController.AssetModelObj.UnloadAsset(_liNonCatchReload, true);
        //Use some prefab for sace damageboard preload.
        DamageBoardManager.Instance.PreloadDamageBoard(30);
        // Tutorial mode records the current step as "Battle_" followed by the level ID.
        if(_pMainController.IsTutorialMode)
        {
            CourseManager.Step = "Battle_" + _pMainController.BattleData.LevelID.ToString();
        }

        // Destructible scene meshes are either combined into skinned meshes, or swapped,
        // material-grouped and repaired by the three steps below.
        if (GameSettings.CombineMeshToSkinned)
        {
            GameObject des = GameObject.Find("KF_Destroy") ?? 
                             GameObject.Find("KF_Desotroy");
            if (des != null)
                CombineMesh.CombineMeshToSkinned(des);
        }
        else
        {
            LowEndDestroyObjReplace();
            
            SceneMaterialCombine();

            RepairBrokenObj();
        }

        // Pre-creation ends in _LoadingCompleted through its coroutine. Otherwise loading
        // completes here.
        if (GameSettings.PreCreate)
        {
            _PreCreate();
        }
        else
        {
            _LoadingCompleted();
        }
    }

    /// <summary>
    /// Marks loading as complete, which Update waits for. In async PvP it records the finish time
    /// as the baseline for the wait.
    /// </summary>
    void _LoadingCompleted() 
    {
        if (GameSettings.LowMemoryMode)
        {
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        _bCompleted = true;
        if (GameSettings.AsyncLoad && Pvp.active)
            asyncLoadTime = Time.timeSinceLevelLoad;
    }
    /// <summary>
    /// On low-end settings, swaps each "sobj" for its "SceneDestroy/&lt;name&gt;_l" prefab, copying
    /// parent and transform. DestroyImmediate removes the original at once, so RepairBrokenObj's
    /// tag search finds only the replacements.
    /// </summary>
    void LowEndDestroyObjReplace()
    {
        if (!GameApp.lowEnd&&GameApp.lowEndMode<2) 
            return;
        GameObject[] _objs = GameObject.FindGameObjectsWithTag("sobj");

        Object prefab_n = null;
        GameObject _destroyed = null;

        for (int i = 0; i < _objs.Length; i++)
        {
            prefab_n = Resources.Load("SceneDestroy/" + _objs[i].name + "_l");
            if (prefab_n == null)
                continue;
            _destroyed = Instantiate(prefab_n) as GameObject;

            if (_objs[i].transform.parent != null)
            {
                _destroyed.transform.parent = _objs[i].transform.parent;
            }
            _destroyed.transform.position = _objs[i].transform.position;
            _destroyed.transform.rotation = _objs[i].transform.rotation;
            _destroyed.transform.localScale = _objs[i].transform.localScale;

            _destroyed.tag = "sobj";
            _destroyed.name = _objs[i].name;
            DestroyImmediate(_objs[i]);
        }
    }

    /// <summary>
    /// Groups renderers under the parent of the destructible root by material name, split into
    /// lightmapped and unlit groups. The first renderer of each group gets a copy of its material
    /// and the others share that copy, so later shader and colour changes happen once per group.
    /// Shadows are turned off for all of them.
    /// </summary>
    void SceneMaterialCombine()
    {
        GameObject dest =GameObject.Find("KF_Destroy");
        if(!dest)
            dest = GameObject.Find("KF_Desotroy");
        if (dest)
        {
            MeshRenderer[] fragmentMRs = dest.transform.parent.GetComponentsInChildren<MeshRenderer>();
            string materialName;
            bool isStatic;
            foreach (MeshRenderer mr in fragmentMRs)
            {
                if (!mr.sharedMaterial)
                    continue;
                materialName = mr.sharedMaterial.name;
                isStatic = (mr.lightmapIndex != -1);
                if (isStatic)
                {
                    if (!sobjStaticRenderers.ContainsKey(materialName))
                    {
                        sobjStaticRenderers[materialName] = new List<MeshRenderer>();
                        mr.sharedMaterial = new Material(mr.sharedMaterial); // separate materials
                    }
                    else
                    {
                        mr.sharedMaterial = sobjStaticRenderers[materialName][0].sharedMaterial;
                    }
                    sobjStaticRenderers[materialName].Add(mr);
                }
                else
                {
                    if (!sobjDynamicRenderers.ContainsKey(materialName))
                    {
                        sobjDynamicRenderers[materialName] = new List<MeshRenderer>();
                        mr.sharedMaterial = new Material(mr.sharedMaterial); // separate materials
                    }
                    else
                    {
                        mr.sharedMaterial = sobjDynamicRenderers[materialName][0].sharedMaterial;
                    }
                    sobjDynamicRenderers[materialName].Add(mr);

                }
				mr.castShadows = mr.receiveShadows = false;
			}

			// Low-end settings run both group updates. Otherwise only the dynamic groups are
			// updated here.
			if (GameApp.lowEnd || GameApp.lowEndMode > 1)
			{
				onQualityChange(true);
			}
			else
			{
				CombineDynamicMaterial(true);
			}
		}
    }

	/// <summary>
	/// Material groups keyed by material name. Entry 0 of each list owns the shared material copy.
	/// </summary>
	public Dictionary<string, List<MeshRenderer>> sobjStaticRenderers = new Dictionary<string, List<MeshRenderer>>();
	public Dictionary<string, List<MeshRenderer>> sobjDynamicRenderers = new Dictionary<string, List<MeshRenderer>>();

	/// <summary>
	/// Quality-change handler that re-applies both group updates. It is subscribed in Awake.
	/// </summary>
	void onQualityChange(bool lowEnd)
	{
		CombineStaticMaterial(lowEnd);
		CombineDynamicMaterial(lowEnd);
	}

	/// <summary>
	/// For each static group, switches the toon shader. With lowEnd, materials on "Toon/Lighted
	/// Bumped Outline" move to "Toon/Toon", and without it the reverse. It sets _LightColor to
	/// black and turns light probes off for lowEnd.
	/// </summary>
	void CombineStaticMaterial(bool lowEnd)
	{
		string toonShaderName = lowEnd ? "Toon/Lighted Bumped Outline" : "Toon/Toon";
		Shader toonShader = Shader.Find(lowEnd ? "Toon/Toon" : "Toon/Lighted Bumped Outline");

		foreach (List<MeshRenderer> mrs in sobjStaticRenderers.Values)
		{
			if (mrs[0].sharedMaterial.shader.name == toonShaderName)
			{
				mrs[0].sharedMaterial.shader = toonShader;
			}

			mrs[0].sharedMaterial.SetColor("_LightColor", Color.black);
			foreach (MeshRenderer mr in mrs)	
			{
				mr.useLightProbes = !lowEnd;
			}
		}
	}

	/// <summary>
	/// Dynamic groups get the same shader switch and probe setting as static ones, but _LightColor
	/// is taken from the light probes sampled at the first renderer's position.
	/// </summary>
	void CombineDynamicMaterial(bool lowEnd)
	{
		string toonShaderName = lowEnd ? "Toon/Lighted Bumped Outline" : "Toon/Toon";
		Shader toonShader = Shader.Find(lowEnd ? "Toon/Toon" : "Toon/Lighted Bumped Outline");

		foreach (List<MeshRenderer> mrs in sobjDynamicRenderers.Values)
		{
			if (mrs[0].sharedMaterial.shader.name == toonShaderName)
			{
				mrs[0].sharedMaterial.shader = toonShader;
			}

			Vector3 up = LightProbeUtil.SampleLightProbesUp(mrs[0].transform.position, mrs[0]);
			mrs[0].sharedMaterial.SetColor("_LightColor", new Color(up.x, up.y, up.z, 1));
			foreach (MeshRenderer mr in mrs)
			{
				mr.useLightProbes = !lowEnd;
			}
		}
	}

    /// <summary>
    /// For each "sobj": with an intact "_n" prefab, the object's own renderers are hidden, the
    /// prefab is attached at identity local transform and InitIntactRenderer is sent. Without one,
    /// and off low-end, "Toon/Toon" shared materials switch to the outline shader and probes are
    /// enabled.
    /// </summary>
    void RepairBrokenObj()
    {
		string toonShaderName = "Toon/Toon";
		Shader shader = Shader.Find("Toon/Lighted Bumped Outline");

        GameObject[] _objs = GameObject.FindGameObjectsWithTag("sobj");

        Object prefab_n = null;
        GameObject _intactObj = null;

        for (int i = 0; i < _objs.Length; i++)
        {
            prefab_n = Resources.Load("SceneDestroy/" + _objs[i].name + "_n");

            Renderer[] renderers = _objs[i].GetComponentsInChildren<Renderer>();

            if (prefab_n == null)
            {
                // Let the undestroyed meshes look nice.
                if (GameApp.lowEnd || GameApp.lowEndMode > 1)
                {
                    continue;
                }

                for (int j = 0; j < renderers.Length; ++j)
                { 
                    for (int k = 0; k < renderers[j].sharedMaterials.Length; ++k)
                    {
                        if (renderers[j].sharedMaterials[k].shader.name == toonShaderName)
                        {
                            renderers[j].sharedMaterials[k].shader = shader;
                        }
                    }

                    renderers[j].useLightProbes = true;
                }
                
                continue;
            }
            _intactObj = Instantiate(prefab_n) as GameObject;

            for (int j = 0; j < renderers.Length; j++)
            {
                renderers[j].enabled = false;
            }

            _intactObj.transform.parent = _objs[i].transform;
            _intactObj.transform.localPosition = Vector3.zero;
            _intactObj.transform.localEulerAngles = new Vector3(0, 0, 0);
            _intactObj.transform.localScale = Vector3.one;

            _objs[i].SendMessage("InitIntactRenderer",SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Pre-creates enemies with progress reporting, then continues with the coroutine below.
    /// </summary>
    void _PreCreate()
    {
        StartCoroutine(_pMainController.PreCreateEnemies(_onPreloadProgress, () => {
            StartCoroutine(_PreCreateCoroutine());
        }));
    }
    /// <summary>
    /// Two bulk progress steps of AsyncLoadCount each, around the SFX pre-creation, one frame
    /// apart, before loading is marked complete.
    /// </summary>
    IEnumerator _PreCreateCoroutine()
    {
        _onPreloadProgress(GameSettings.AsyncLoadCount);

        _PreCreateSFX();

        yield return null;

        _onPreloadProgress(GameSettings.AsyncLoadCount);

        yield return null;

        _LoadingCompleted();
    }

    /// <summary>
    /// Instantiates each loaded "SFX/" or "Treasure/" asset once under a temporary pool. The pool
    /// is destroyed one frame later.
    /// </summary>
    void _PreCreateSFX()
    {
        GameObject sfxPool = new GameObject("SFXPool");
        for (int i = 0; i < _liPreload.Count; i++)
        {
            if (_liPreload[i].Contains("SFX/")||_liPreload[i].Contains("Treasure/"))
            {
                Object preNode = _pMainController.AssetModelObj.GetAsset(_liPreload[i]);
                if (preNode == null)
                    continue;
                GameObject _preObj = Instantiate(preNode) as GameObject;
                if (_preObj != null)
                    _preObj.transform.parent = sfxPool.transform;
            }
        }
        CDaemon.CallAfterOneFrame(() =>
        {
            Destroy(sfxPool);
        });
    }

    /// <summary>
    /// Adds one side's character assets to the preload lists. Movie mode and null data are skipped,
    /// as are empty slots and cards missing from the table. Models go to the first phase unless
    /// already in _liPreload.
    /// </summary>
    void _PreloadPC(BattleInputData battleData)
    {
        if (_pMainController.IsMovieMode)
            return;

        if (battleData == null)
            return;

        for (int i = 0; i != battleData.Characters.Length; ++i)
        {
            if (battleData.Characters[i] == null)
                continue;
            
            int _CardInfoID = battleData.Characters[i].InfoID;

            if (!CommonData.Instance.CardInfoTable.Data.ContainsKey(_CardInfoID))
            {
                Debug.Log("Load PC Failed!! CardID = " + _CardInfoID);
                continue;
            }

            CardInfo cardInfo = CommonData.Instance.CardInfoTable.Data[_CardInfoID];
            List<string> pe_list = CommonData.Instance.PoseTable.GetPoseList(cardInfo.Appearance.MotionID);
            
            if (!_liPreload.Contains(ABAssetModel.MergePath("Model/", cardInfo.Appearance.ModelName)))
                _liNonCatchReload.Add(ABAssetModel.MergePath("Model/", cardInfo.Appearance.ModelName));



            // The icon and the pose animations for the card's motion go to the second phase.
            _liPreload.Add(ABAssetModel.MergePath("Texture/Icon/", cardInfo.Appearance.HUDHeadIcon));
            
            _pMainController.PreloadAnimation(_liPreload, pe_list);
            
			// Skill slots 0 and 2 are scanned. Buff, debuff, DOT and summon functions add their
			// effect path, and summons also preload the summoned enemy from parameter[1].
			Game.SkillLvInfo skillLvInfo = battleData.Characters[i].GetSkillLevelInfo(0);

            if (skillLvInfo != null)
            {
                for (int j = 0; j < skillLvInfo.m_Function.Length; j++)
                {
                    if (skillLvInfo.m_Function[j].IsBuffSkill() || skillLvInfo.m_Function[j].IsDeBuffSkill()
                        || skillLvInfo.m_Function[j].IsDOTSkill() || skillLvInfo.m_Function[j].IsSummonSkill())
                    {
                        _liPreload.Add(ABAssetModel.MergePath("SFX/", skillLvInfo.m_Function[j].sParameter));
                    }

                    if (skillLvInfo.m_Function[j].IsSummonSkill())
                    {
						_pMainController._PreloadOneEnemy(_liPreload, skillLvInfo.m_Function[j].parameter[1]);
                    }
                }
            }
            
            skillLvInfo = battleData.Characters[i].GetSkillLevelInfo(2);
            
            if (skillLvInfo != null)
            {
                for (int j = 0; j < skillLvInfo.m_Function.Length; j++)
                {
                    if (skillLvInfo.m_Function[j].IsBuffSkill() || skillLvInfo.m_Function[j].IsDeBuffSkill()
                        || skillLvInfo.m_Function[j].IsDOTSkill() || skillLvInfo.m_Function[j].IsSummonSkill())
                    {
                        _liPreload.Add(ABAssetModel.MergePath("SFX/", skillLvInfo.m_Function[j].sParameter));
                    }
                    
                    if (skillLvInfo.m_Function[j].IsSummonSkill())
                    {
						_pMainController._PreloadOneEnemy(_liPreload, skillLvInfo.m_Function[j].parameter[1]);
                    }
                }
            }
            // Talk Show
            List<string> _talkList = CommonData.Instance.TalkShowTable.GetSound(_CardInfoID, TalkShow.Type.StartRound);
            // Voice lines for round start, round end and skill talk shows are preloaded under
            // "Sound/voice/".
            _talkList.AddRange(CommonData.Instance.TalkShowTable.GetSound(_CardInfoID, TalkShow.Type.EndRound));
            _talkList.AddRange(CommonData.Instance.TalkShowTable.GetSound(_CardInfoID, TalkShow.Type.Skill));
            foreach (string _itemSound in _talkList)
            {
                _liPreload.Add(ABAssetModel.MergePath("Sound/voice/", _itemSound));
            }
        }
    }

    /// <summary>
    /// Creates a level-1 card with a new GUID, zero experience, skill levels 0 and 1 reset and both
    /// flags cleared. The card is added to the player's data along with a card group that holds
    /// only its ID.
    /// </summary>
    Card _CreateNewCard(int card_id)
    {
        CreateCardInfo _info = new CreateCardInfo();
        int _exp = 0;
        bool _valuable = false;
        bool _newgot = false;
        
        _info.CardID = System.Guid.NewGuid().ToString();
        _info.InfoID = card_id;
        _info.Level = 1;
        _exp = 0;
        _valuable = false;
        _newgot = false;

        Card _card = CommonData.Instance.CardInfoTable.CreateCard(_info);
        
        if (_card != null)
        {
            _card.Exp = _exp;
            _card.SkillLevelList[0] = 0;
            _card.SkillLevelList[1] = 0;
            _card.Valuable = _valuable;
            _card.NewGot = _newgot;
        }

        List<string> _group = new List<string>();
        _group.Add(_card.ID);
        GameApp.Instance.SelfData.CardGroupList.Add(_group);
        
        GameApp.Instance.SelfData.AddCard(_card);

        return _card;
    }
    /// <summary>
    /// Attaches the "SFX/buff01" effect to a character: to a bone when the effect has
    /// AttachBonePosition, otherwise to the character's APControl at its position and facing. A
    /// partner buff controller is added in both cases.
    /// </summary>
    void AddPatnerSFX(GameObject pc)
    {
        if (pc == null)
            return;
        GameObject fx = _pMainController.AssetModelObj.GetAsset("SFX/buff01") as GameObject;
        if (fx)
        {
            GameObject go = Instantiate(fx) as GameObject;
            AttachBonePosition abp = go.GetComponent<AttachBonePosition>();
            if (abp)
            {
                abp.Target = pc;
                abp.Attach();
                abp.ResetRotation();
            }
            else
            {
                go.transform.position = pc.transform.position;
                go.transform.forward = pc.transform.forward;
                go.transform.parent = pc.GetComponent<CharAnimation>().APControl;
            }
            go.AddComponent<PartnerBuffController>().Init(_pMainController);
        }
    }
    /// <summary>
    /// Returns false while any procedural material in the scene is still processing. On the first
    /// true result it finishes the page through BIsLoadingFinish and performs an automatic click
    /// when SkipFightingLoadingBtn is set, then clears that setting.
    /// </summary>
    bool CheckMaterialLoaded()
    {
        Renderer[] renderers = _pMainController.Scene.GetComponentsInChildren<Renderer>();
        foreach (Renderer item in renderers)
        {
            if (item.sharedMaterials == null)
            {
                continue;
            }
            foreach (var mat in item.sharedMaterials)
            {
                ProceduralMaterial procedural = mat as ProceduralMaterial;
                if (procedural != null && procedural.isProcessing)
                {
                    return false;
                }
            }
        }
        if (!BIsLoadingFinish)
        {
            BIsLoadingFinish = true;
            if (GameSettings.SkipFightingLoadingBtn)
                OnLoadingPageClick(null);
            GameSettings.SkipFightingLoadingBtn = false;
        }
        return true;
    }
    
    
    // UI Button event.
    void OnLoadingPageClick(GameObject go)
    {
        // Clicks are ignored until loading has finished, and only the first click counts.
        if (!_bIsLoadingFinish)
        {
            return;
        }
        
        if (_IsLoadingPageClick)
        {
            return;
        }

        _IsLoadingPageClick = true;

        // Outside main-controller PvP, the click fades out and then leaves the page. In PvP only
        // the flag is set, and Update still waits for pvpReady.
        if (!TELRIRELMainController.pvp)
        {
            CameraFadeInOut.Instance.FadeOut(() =>
            {
                ExitLoadingPage();
            });
        }
    }
    
    /// <summary>
    /// Removes the hit-wood preview and fades the camera back in.
    /// </summary>
    void ExitLoadingPage()
    {
		if (Hit_Wood != null)
        	Destroy(Hit_Wood);
		if (Hit_WoodCamera != null)
        	Destroy(Hit_WoodCamera);

		CameraFadeInOut.Instance.FadeIn(null);
        _IsLoadingPageClick = true;
        
    }

	/// <summary>
	/// Hides and drops the progress slider and shows the continue text except in rank battle and
	/// main-controller PvP. It then plays the quest sound unless low-memory mode is on.
	/// </summary>
	void FightingPrepareOK()
	{
		if (loadingSlider != null)
		{
			NGUITools.SetActive(loadingSlider.gameObject, false);
			loadingSlider = null;
		}

		if (continuLabel != null && !PvpRankBattle.active && !TELRIRELMainController.pvp)
		{
			continuLabel.text = MainUIGeneral.FormatString(5002115);
			NGUITools.SetActive(continuLabel.gameObject, true);
			continuLabel = null;
		}
		
		if (!GameSettings.LowMemoryMode)
			GameSoundManager.Instance.PlayUISE(_pMainController.AssetModelObj.GetAsset(MainUIGeneral.SoundQuest) as AudioClip, false);
	}
    /// <summary>
    /// Holds neutral fog and ambient colours while the page is up: grey fog, with 0.7 grey ambient
    /// in PvP and white otherwise. The values in effect before that, which Start may have set from
    /// the render table, are restored once the page is released and time since level load exceeds
    /// loadingDelayTime.
    /// </summary>
    IEnumerator SetAmbientLight()
    {
        Color defaultFogColor = Color.gray;
        Color defaultAmbientLight = (Pvp.active || TELRIRELMainController.pvp) ? new Color(0.7f, 0.7f, 0.7f, 1) : Color.white;

        Color orgFogColor = RenderSettings.fogColor;
        Color orgAmbientLight = RenderSettings.ambientLight;

        SceneSettings sceneSettings = SceneSettings.Instance;
        if (sceneSettings)
        {
            sceneSettings.fogColor = defaultFogColor;
            sceneSettings.ambientLight = defaultAmbientLight;
        }
        RenderSettings.fogColor = defaultFogColor;
        RenderSettings.ambientLight = defaultAmbientLight;

        while (!_IsLoadingPageClick || (Time.timeSinceLevelLoad <= loadingDelayTime))
        {
            yield return null;
        }

        if (sceneSettings)
        {
            sceneSettings.fogColor = orgFogColor;
            sceneSettings.ambientLight = orgAmbientLight;
        }
        RenderSettings.fogColor = orgFogColor;
        RenderSettings.ambientLight = orgAmbientLight;
    }
}
