/*
 * Runs a step-by-step guided training over the UI. Clickable elements implementing CourseComponent
 * register into a map by ID. Each step record from the training table decides which elements are
 * enabled, which one is marked and which dialog shows. When the active component calls NextStep or
 * a hook fires, PlayerTrainingNextStep moves to the next record, refreshes buttons, draws the
 * dialog and marker, may add a skip button, and saves progress to account-prefixed PlayerPrefs
 * keys so ContinuPlayerTraining can resume. Ending or skipping reports the group's lessons
 * complete, removes the panel and re-enables course buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Game;

public class CourseManager : MonoBehaviour
{
    /// <summary>
    /// Contract for UI elements the training can lock or unlock: ID is the key matched against the
    /// step records' button lists, Enable toggles interaction, and Target is the object a marker
    /// points at.
    /// </summary>
    public interface CourseComponent
    {
        string ID { get; }
        void Enable(bool enable);
        GameObject Target { get; }
    }

    /// <summary>
    /// Public static flag; NextStep resets it to false each time it is called.
    /// </summary>
    public static bool change = false;
	
    /// <summary>
    /// Single live manager; set in Start by the first instance and cleared in OnDestroy only if it
    /// is still that instance.
    /// </summary>
    static CourseManager _instance;
    /// <summary>
    /// Registered components keyed by ID; the first one registered for an ID keeps the slot, and an
    /// entry is removed only by that same object.
    /// </summary>
    Dictionary<string, CourseComponent> ccMap = new Dictionary<string, CourseComponent>();
    /// <summary>
    /// Skip button for the current step; it is destroyed at the start of every advance and may be
    /// recreated for the new step.
    /// </summary>
    GameObject skipBtn;

    /// <summary>
    /// Static, so the console handler is attached once per process even if several managers run
    /// Awake.
    /// </summary>
    static bool commandRegisted = false;

    /// <summary>
    /// True from TrainingPrepare until the end or skip work runs; it gates NextStep, the two hook
    /// methods and RegisterComponent's step styling.
    /// </summary>
    bool _trainingEnable;
    /// <summary>
    /// Set by ContinuPlayerTraining so the next advance shows the preloaded stepData instead of
    /// moving past it; that advance clears it again.
    /// </summary>
    bool _trainingBack;
    /// <summary>
    /// Reset to -1 before the first advance, so it reads 0 on the first step; incremented on each
    /// advance.
    /// </summary>
    int step;
    /// <summary>
    /// Current step record; null before training starts and after it ends, which makes the next
    /// advance begin at startStep.
    /// </summary>
    public PlayerTrainingData stepData;
    GameObject trainingPanel;
    TrainingAVGManager avgManager;
    TrainingMarkManager markManager;
    /// <summary>
    /// Written by the TrainingData property, whose getter reloads it from the table on every read,
    /// so a value assigned through the setter is replaced by the next get.
    /// </summary>
    static Dictionary<string, PlayerTrainingData> _TrainingData;

    void Awake()
    {
        // Register command handler.
        if(!commandRegisted)
        {
            commandRegisted = true;
            CommandLine.commandHandler += CommandHandler;
        }
    }
    /// <summary>
    /// Skip button handler: marks each lesson of the current step's group as done locally, then
    /// lets the instance report them and tear training down. Group is resolved from the saved Step,
    /// so that step must still be stored when the button is clicked.
    /// </summary>
    public static void SkipTraining()
    {
        Debug.Log("[ Group ] : " + Group);
        var lessonIds = CommonData.Instance.LessonTable[Group].Select(lesson => lesson.id).ToList();
        for (int i = 0; i < lessonIds.Count; i++)
        {           
            Game.PlayerData.Instance.lesson[lessonIds[i]] = 1;
        }
        _instance.EndSkipTraining();
    }

    /// <summary>
    /// Console hook: the first word is matched case-insensitively, arguments keep their case, and
    /// it returns true for any recognized command and false for anything else.
    /// </summary>
    public static bool CommandHandler(string[] command)
    {
        switch (command[0].ToLower())
        {
            case "?":
                CommandLine.Help("oldbird | ob", "I am an old bird. Don't bother me.");
                CommandLine.Help("rookie", "I am a rookie. Please tell me what to do.");
                CommandLine.Help("step", "Set the step of the course manager.");
                CommandLine.Help("train | tr", "Start the lesson by ID.");
                CommandLine.Help("cardpose", "Switch static or dynamic post for card.");
                break;

            // Marks every lesson in the table complete locally, not only the current group as
            // SkipTraining does, clears the saved step and then quits the fight or reloads the
            // scene, as EndSkipTrainingWork does.
            case "oldbird":
            case "ob":
                foreach (var l in CommonData.Instance.LessonTable.list)
                {
                    Game.PlayerData.Instance.lesson[l.id] = 1;
                }
                Step = string.Empty;
                PlayerPrefs.Save();
                if (TELRIRELMainController.Instance)
                {
                    TELRIRELMainController.Instance.QuitFighting(false);
                }
                else
                {
                    Application.LoadLevel(Application.loadedLevel);
                }
                Debug.Log("<size=20><b>\nYou're not a rookie anymore!!!\n</b></size>");
                break;

            case "rookie":
                // Wipes every PlayerPrefs key, not only the training ones, then loads the first
                // scene.
                PlayerPrefs.DeleteAll();
                PlayerPrefs.Save();
                Application.LoadLevel(0);
                break;

            // With an argument, overwrites the saved step without checking it against the table;
            // the current value is printed in both cases.
            case "step":
                // Set step.
                if (command.Length > 1)
                {
                    Step = command[1];
                    PlayerPrefs.Save();
                }
                Debug.Log("CourseManager.Step = \"" + Step + "\"");
                break;

            // An argument goes through StartLesson, which checks that the ID exists; with no
            // argument, training resumes from the saved step's back step.
            case "train":
            case "tr":
                // Enter the training with start step
                if (command.Length > 1)
                {
                    StartLesson(command[1]);
                }
                else if (!string.IsNullOrEmpty(Step))
                {
                    // Continue ?
                    Instance.ContinuPlayerTraining(true);
                }
                Debug.Log("CourseManager.Step = \"" + Step + "\"");
                break;

            case "cardpose":
            case "cp":
                // Flips the shared card pose setting and logs the new mode.
                GameSettings.CardPose = !GameSettings.CardPose;
                Debug.Log(GameSettings.CardPose ? "Static Pose." : "Dynamic Pose.");
                break;

            default:
                return false;
        }

        return true;
    }

    /// <summary>
    /// The singleton is claimed in Start, not Awake. A duplicate removes only this component with
    /// Destroy(this), leaving its GameObject in place.
    /// </summary>
    void Start()
    {
        if (_instance != null)
        {
            Destroy(this);
        }
        else
        {
            _instance = this;
        }
    }

    public static CourseManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Stores the component unless its ID is already taken. During training it then applies the
    /// current step's enable state and marker to the passed component, even when that component was
    /// not stored.
    /// </summary>
    public void RegisterComponent(CourseComponent cc)
    {
        if (ccMap.ContainsKey(cc.ID))
        {
        }
        else
        {
            ccMap[cc.ID] = cc;
        }

        if (TrainingEnable)
        {
            CourseButtonEnable(cc);
            CourseButtonMark(cc);
        }
    }

    /// <summary>
    /// Removes the entry only if it holds the same object, so a duplicate that never got the slot
    /// cannot evict the stored one.
    /// </summary>
    public void RemoveComponent(CourseComponent cc)
    {
        if (ccMap.ContainsKey(cc.ID) && ccMap[cc.ID] == cc)
        {
            ccMap.Remove(cc.ID);
        }
    }

    public bool TrainingEnable
    {
        get
        {
            return _trainingEnable;
        }
    }

    /// <summary>
    /// Called by a component when it is used. It advances only while training is on and the
    /// caller's ID equals the step's active button; uses of other components are ignored.
    /// </summary>
    public void NextStep(CourseComponent caller)
    {
        change = false;
        if (TrainingEnable)
        {
            // The component is the current step.
            if (caller.ID == stepData.ActiveventBtn)
            {
                // Update step.
                PlayerTrainingNextStep();
            }
        }
    }

    /// <summary>
    /// Step records keyed by step name; each record links to its successor through m_NextStep.
    /// </summary>
    public static Dictionary<string, PlayerTrainingData> TrainingData
    {
        get
        {
            _TrainingData = CommonData.Instance.PlayertrainingDataTable.Data;
            return _TrainingData;
        }
        set
        {
            _TrainingData = value;
        }
    }
    
    public static string StartStep
    {
        get
        {
            return startStep;
        }
    }
    /// <summary>
    /// PlayerPrefs key, prefixed with the account ID when GameApp exists and left unprefixed
    /// otherwise.
    /// </summary>
    public static string TrainingBattleKey
    {
        get
        {
            return GameApp.Instance != null ? GameApp.Instance.SelfData.AccountID + "TrainingBattleIndex" : "TrainingBattleIndex";
        }
    }
    /// <summary>
    /// Substring test on the saved step; for example, the default startStep value matches, while
    /// testStartStep does not.
    /// </summary>
    public static bool IsBattleStep
    {
        get
        {
            return Step.Contains("Battle_");
        }
    }
    public bool CheckTrainingBattleIndex(int index)
    {
        return true;
			
    }


    /// <summary>
    /// Reads 0 when no value has been stored under the key.
    /// </summary>
    public static int TrainingBattleIndex
    {
        get
        {
            return PlayerPrefs.HasKey(TrainingBattleKey) ? PlayerPrefs.GetInt(TrainingBattleKey) : 0;
        }
        set
        {
            PlayerPrefs.SetInt(TrainingBattleKey, value);
        }
    }
    public static bool skipTraning = false;

    /// <summary>
    /// False when there is no manager, so callers need no null check.
    /// </summary>
    public static bool IsTraining
    {
        get { return CourseManager.Instance != null ? CourseManager.Instance.TrainingEnable : false; }
    }
    /// <summary>
    /// Saved current step name, stored under the account ID plus a suffix; both read and write need
    /// GameApp.Instance. The empty string means no step: assigning it deletes the key, and a
    /// missing key reads back as empty.
    /// </summary>
    public static string Step
    {
        get
        {
            return PlayerPrefs.HasKey(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingStep") ? PlayerPrefs.GetString(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingStep") : string.Empty;
        }
        set
        {
            if (value == string.Empty)
            {
                PlayerPrefs.DeleteKey(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingStep");
            }
            else
            {
                PlayerPrefs.SetString(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingStep", value);
            }
        }
    }
    /// <summary>
    /// This property, Group and ModifyItemsName all look up the saved Step's record and fall back
    /// to empty or false when the step is not in the table.
    /// </summary>
    public static string BackStep
    {
        get
        {
            return TrainingData.ContainsKey(Step) ? TrainingData[Step].m_BackStep : string.Empty;
        }
    }
    public static string Group
    {
        get
        {
            return TrainingData.ContainsKey(Step) ? TrainingData[Step].group : string.Empty;
        }
    }
    public static bool ModifyItemsName
    {
        get
        {
            return TrainingData.ContainsKey(Step) && TrainingData[Step].m_modifyItemsName;
        }
    }
    /// <summary>
    /// Instance alias for the static Step; both use the same storage.
    /// </summary>
    public string StepRecord
    {
        get
        {
            return Step;
        }
        set
        {
            Step = value;
        }
    }
    /// <summary>
    /// -1 means none: setting it deletes the key, and a missing key reads back as -1.
    /// </summary>
    public static int MainStepIndex
    {
        get
        {
            return PlayerPrefs.HasKey(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingMainStep") ? PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingMainStep") : -1;
        }
        set
        {
            if (value == -1)
            {
                PlayerPrefs.DeleteKey(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingMainStep");
            }
            else
            {
                PlayerPrefs.SetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingMainStep", value);
            }
        }
    }
    /// <summary>
    /// Album card count saved by RecordStepProcess, using the same -1 convention as MainStepIndex.
    /// </summary>
    public int StepCardCount
    {
        get
        {
            return PlayerPrefs.HasKey(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingStepCardNum") ? PlayerPrefs.GetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingStepCardNum") : -1;
        }
        set
        {
            if (value == -1)
            {
                PlayerPrefs.DeleteKey(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingStepCardNum");
            }
            else
            {
                PlayerPrefs.SetInt(Game.GameApp.Instance.SelfData.AccountID.ToString() + "TrainingStepCardNum", value);
            }
        }
    }
    
    /// <summary>
    /// Entry step for StartTestPlayerTraining, which copies it into the static startStep; that
    /// value stays changed for later runs.
    /// </summary>
    private string testStartStep = "Step1_1";
    /// <summary>
    /// Step loaded when an advance happens with no current stepData.
    /// </summary>
    private static string startStep = "Battle_100001";

    public void StartTestPlayerTraining()
    {
        startStep = testStartStep;
        StartPlayerTraining();
    }

    /// <summary>
    /// Creates or reuses the panel and both manager objects, then starts stepping. The dialog
    /// manager receives the distinct icons along the chain from stepData through m_NextStep. The
    /// loop stops at an empty or unknown name or a repeated step, so a cyclic chain ends. Example:
    /// A→B→A with icons X and X collects steps [A, B] and icons [X]. With no stepData, both lists
    /// stay empty.
    /// </summary>
    public void StartPlayerTraining()
    {
        // The static skip flag blocks every start path, including the test start and the continue
        // path.
        if (skipTraning == true)
        {
            return;
        }
        Main.Instance.CardSort = SortType.Rank;

        TweenPosition.Begin(Main.Instance.topFrame.BtnBackGround, 0.15F, Vector3.zero);

        //Flow Chart參數預設
        SetupTrainingPanel();

        // The manager prefabs are instantiated from Resources once and reused on later runs.
        if (!avgManager)
            avgManager = (Instantiate(Resources.Load("UILocal/Prefabs/TrainingAVGManager")) as GameObject).GetComponent<TrainingAVGManager>();

        List<string> imageArray = new List<string>();
        List<string> imageResArray = new List<string>();
        string tmpStep = (stepData == null) ? string.Empty : stepData.m_Step;
        if ("Battle_100002" == tmpStep)
        {
            UIButtonRecordTable.Instance.sendRecord(UIButtonRecordTable.pageName.NewBieControl, UIButtonRecordTable.buttonName.enterNewbieStep_15, true);
        }
        while (!String.IsNullOrEmpty(tmpStep) && TrainingData.ContainsKey(tmpStep) && !imageArray.Contains(tmpStep))
        {
            if (!imageResArray.Contains(TrainingData[tmpStep].m_Icon))
            {
                imageResArray.Add(TrainingData[tmpStep].m_Icon);
            }
            imageArray.Add(tmpStep);
            tmpStep = TrainingData[tmpStep].m_NextStep;
        }
        avgManager.Initialize(trainingPanel, imageResArray);

        if (!markManager)
            markManager = (Instantiate(Resources.Load("UILocal/Prefabs/TrainingMarkManager")) as GameObject).GetComponent<TrainingMarkManager>();

        markManager.Initialize(trainingPanel, false);

        // Must come after both managers are initialized, because the first advance draws the
        // dialog and the marker.
        TrainingPrepare();
    }
    /// <summary>
    /// Creates the panel once under the root panel at the bottom panel's world position, then
    /// lowers its local z by 51. It is reused until end work destroys it.
    /// </summary>
    void SetupTrainingPanel()
    {
        if (trainingPanel == null)
        {
            trainingPanel = NGUITools.AddChild(Main.Instance.rootPanel.gameObject);
            trainingPanel.name = "TrainingAVGPanel";
            Vector3 pos = Main.Instance.GetBottomPanelPostion();
            trainingPanel.transform.position = pos;
            pos = trainingPanel.transform.localPosition;
            pos.z -= 51;
            trainingPanel.transform.localPosition = pos;
            trainingPanel.AddComponent<UIPanel>();
        }
    }
    /// <summary>
    /// step starts at -1 because the advance increments it before doing anything else.
    /// </summary>
    void TrainingPrepare()
    {
        _trainingEnable = true;
        step = -1;
        PlayerTrainingNextStep();
    }
    /// <summary>
    /// Enables the component only if its ID is in the step's EnableBtns; a null list disables every
    /// component.
    /// </summary>
    void CourseButtonEnable(CourseComponent cc)
    {
        if (stepData.EnableBtns != null && stepData.EnableBtns.Contains(cc.ID))
        {
            cc.Enable(true);
        }
        else
        {
            cc.Enable(false);
        }
    }
    /// <summary>
    /// Shows the step's marker when this component's ID is listed, so a marked button that
    /// registers late still gets its marker. The marker always targets the first listed ID, not
    /// necessarily this component.
    /// </summary>
    void CourseButtonMark(CourseComponent cc)
    {
        if (stepData.m_MarkBtns.Contains(cc.ID))
        {
            
            EnableCourseButtonMark();
            
        }
    }
    /// <summary>
    /// The target is null when the first marked ID is not registered, and markManager receives null
    /// in that case.
    /// </summary>
    void EnableCourseButtonMark()
    {
        GameObject obj = ccMap.ContainsKey(stepData.m_MarkBtns[0]) ? ccMap[stepData.m_MarkBtns[0]].Target : null;
        markManager.DisplayTrainingMark(stepData.m_MarkType, obj, stepData.m_vMarkShift, stepData.m_MarkLabel);
    }
    /// <summary>
    /// Central advance. It proceeds while there is no record yet or the record names a next step;
    /// an empty m_NextStep ends training and clears the saved step. In a back continuation, the
    /// preloaded stepData is shown as it is.
    /// </summary>
    void PlayerTrainingNextStep()
    {
        step++;
        // hide skip-button
        if (skipBtn != null)
        {
            Destroy(skipBtn);
            skipBtn = null;
        }

        if (stepData == null || stepData.m_NextStep != string.Empty)
        {
            if (!_trainingBack)
            {
                string nextStep = stepData != null ? stepData.m_NextStep : startStep;
                // Indexing throws KeyNotFoundException if the next step name is not in the table.
                stepData = TrainingData[nextStep];
                
            }
            else
            {
                _trainingBack = false;
            }
            UpdateCCMapButtons();
            DisplayTrainingAVG();
            // The marker is drawn now only if its type is NonDisplay or its first button is
            // already registered; otherwise RegisterComponent draws it when that button arrives.
            // m_MarkBtns needs an entry unless the type is NonDisplay, because [0] is read.
            if (stepData.m_MarkType == TrainingMarkManager.MarkTpye.NonDisplay || ccMap.ContainsKey(stepData.m_MarkBtns[0]))
            {
                EnableCourseButtonMark();
            }
            if (Main.Instance != null)
            {
                Vector3 skipBtnLocation;
                // Down markers put the skip button in the top-left corner; Top and every other
                // type put it top-right, 80 units in from the side and 50 from the top. Example: a
                // 1280x720 screen with Down gives (-560, 310, -600).
                if (stepData.m_MarkType == TrainingMarkManager.MarkTpye.Down)
                {
                    skipBtnLocation = new Vector3(-Main.Instance.GetGameeScreenSize().x / 2f + 80, Main.Instance.GetGameeScreenSize().y / 2f - 50, -600);
                }
                else if (stepData.m_MarkType == TrainingMarkManager.MarkTpye.Top)
                {
                    skipBtnLocation = new Vector3(Main.Instance.GetGameeScreenSize().x / 2f - 80, Main.Instance.GetGameeScreenSize().y / 2f - 50, -600);
                }
                else
                {
                    skipBtnLocation = new Vector3(Main.Instance.GetGameeScreenSize().x / 2f - 80, Main.Instance.GetGameeScreenSize().y / 2f - 50, -600);
                }
                // The skip button is only added when this setting is 0.
                if (CommonData.Instance.GameSettings.SkipTraning == 0)
                {
                    // add skip-button
                    skipBtn = NGUITools.AddChild(Main.Instance.topFrame.contents, Resources.Load("UILocal/Prefabs/CourseSkipBtn") as GameObject);
                    skipBtn.transform.localPosition = skipBtnLocation;
                    skipBtn.GetComponentInChildren<UILabel>().text = CommonData.Instance.TranslatedString(5040149);
					// The layer is set on the button and on every child, including inactive ones,
					// so all of them share it.
					skipBtn.layer = LayerMask.NameToLayer ("Default");
					foreach(Transform child in skipBtn.GetComponentsInChildren<Transform>(true))
					{
						child.gameObject.layer = skipBtn.layer;
					}
                    var skipBtnUIButton = skipBtn.GetComponent<UIButton>();
                    // Clearing first removes any prefab click handler, leaving SkipTraining as the
                    // only click action.
                    skipBtnUIButton.onClick.Clear();
                    EventDelegate.Add(skipBtnUIButton.onClick, SkipTraining);
                    MainUIGeneral.AddUIButtonSoundPlayer(skipBtn, MainUIGeneral.SoundAgree);
                }
            }
            // Progress is saved after the UI is set up, so a resume reopens at this step.
            RecordStepProcess(stepData.m_Step);
            // Special event 10 switches the pages to the battle page.
            if (stepData.m_specialEvent == 10)
            {
                SpecialPush();
            }
        }
        else
        {
            // End must be called before the record is cleared, because EndPlayerTraining reads
            // Group from the saved Step.
            EndPlayerTraining();
            RecordStepProcess(string.Empty);
        }
    }

    /// <summary>
    /// Pops the page stack down to index 0 and pushes the battle page, setting the page-change flag
    /// first.
    /// </summary>
    public void SpecialPush()
    {
        Main.Instance.isAVGBattleChangePage = true;
        Main.Instance.PageManager.PopPagesTo(0);
        Main.Instance.PageManager.PushPage("BattlePage");
    }

    /// <summary>
    /// This hook and NextStepForSendMessage advance whenever training is on, without the caller
    /// check that NextStep makes.
    /// </summary>
    public void NextStepForAnimationFinish()
    {
        if (TrainingEnable)
        {
            PlayerTrainingNextStep();
        }
    }
    public void NextStepForSendMessage()
    {
        if (TrainingEnable)
        {
            PlayerTrainingNextStep();
        }
    }
    /// <summary>
    /// Disables the first collider under the panel, then reports the group's lessons through
    /// MessageHandler.CompleteLesson and finishes in the callback whatever ok is. With no lessons,
    /// it finishes at once.
    /// </summary>
    public void EndSkipTraining()
    {
        if (trainingPanel.GetComponentInChildren<BoxCollider>() != null)
        {
            trainingPanel.GetComponentInChildren<BoxCollider>().enabled = false;
        }
        var lessonIds = CommonData.Instance.LessonTable[Group].Select(lesson => lesson.id).ToList();
        if (lessonIds.Count > 0)
        {
            // Complete lesson.
            MessageHandler.CompleteLesson(lessonIds, (bool ok, string msg) =>
            {
                EndSkipTrainingWork();
            });
        }
        else
        {
            EndSkipTrainingWork();
        }
    }
    /// <summary>
    /// Same flow as EndSkipTraining, but it finishes with EndPlayerTrainingWork, which leaves the
    /// scene loaded.
    /// </summary>
    public void EndPlayerTraining()
    {
        if (trainingPanel.GetComponentInChildren<BoxCollider>() != null)
        {
            trainingPanel.GetComponentInChildren<BoxCollider>().enabled = false;
        }
        var lessonIds = CommonData.Instance.LessonTable[Group].Select(lesson => lesson.id).ToList();
        if (lessonIds.Count > 0)
        {
            // Complete lesson.
            MessageHandler.CompleteLesson(lessonIds, (bool ok, string msg) =>
            {
                EndPlayerTrainingWork();
            });
        }
        else
        {
            EndPlayerTrainingWork();
        }
    }
    /// <summary>
    /// Hides the dialog model, destroys the panel, turns training off, re-enables buttons, clears
    /// and saves the step, then quits the fight or reloads the current scene.
    /// </summary>
    public void EndSkipTrainingWork()
    {
        if (trainingPanel != null)
        {
            if (avgManager != null)
                avgManager.HideAVGModel();
            Destroy(trainingPanel);
        }
        trainingPanel = null;

        _trainingEnable = false;
        stepData = null;
        EnableAllCurrentButton(true);
        Step = string.Empty;
        PlayerPrefs.Save();
        if (TELRIRELMainController.Instance)
        {
            TELRIRELMainController.Instance.QuitFighting(false);
        }
        else
        {
            Application.LoadLevel(Application.loadedLevel);
        }
        Debug.Log("<size=20><b>\nYou're not a rookie anymore!!!\n</b></size>");
    }

    /// <summary>
    /// Same teardown as EndSkipTrainingWork, but it leaves saved prefs and the scene untouched and
    /// does not clear Step itself.
    /// </summary>
    public void EndPlayerTrainingWork()
    {
        if (trainingPanel != null)
        {
            if (avgManager != null)
                avgManager.HideAVGModel();
            Destroy(trainingPanel);
        }
        trainingPanel = null;

        _trainingEnable = false;
        stepData = null;
        EnableAllCurrentButton(true);
        
    }
    /// <summary>
    /// Searches the transform root of the first registered component, including inactive objects,
    /// so it also reaches buttons and scroll panels that are not in the map. Does nothing when the
    /// map is empty.
    /// </summary>
    void EnableAllCurrentButton(bool enable)
    {
        if (ccMap.Count > 0)
        {
            var btns = (ccMap.First().Value as CourseButton).transform.root.GetComponentsInChildren<CourseButton>(true);
            foreach (var btn in btns)
            {
                btn.Enable(enable);
            }
            var scrollPanels = (ccMap.First().Value as CourseButton).transform.root.GetComponentsInChildren<CourseScrollPanel>(true);
            foreach (var scrollPanel in scrollPanels)
            {
                scrollPanel.Enable(enable);
            }
        }
    }

    /// <summary>
    /// Reapplies the current step's enable state to every registered component.
    /// </summary>
    void UpdateCCMapButtons()
    {
        foreach (var component in ccMap.Values)
        {
            CourseButtonEnable(component);
        }
    }
    /// <summary>
    /// Shows the step's dialog and schedules collider adjustments one second later.
    /// </summary>
    void DisplayTrainingAVG()
    {
        avgManager.DisplayTrainingAVG(stepData.m_AVGType, stepData.m_AVGTipID, stepData.m_Icon, stepData);
        StartCoroutine(CheckCardButtonBoxCollider(1f));
    }

    /// <summary>
    /// After the delay it checks stepData again, since training may have ended, then adjusts
    /// colliders in the scroll list for a few hard-coded steps. Each branch acts only if the named
    /// object is found.
    /// </summary>
    IEnumerator CheckCardButtonBoxCollider(float wt)
    {
        yield return new WaitForSeconds(wt);
        if (stepData != null && stepData.m_Step != string.Empty)
        {
            Debug.Log("stepData.m_Step:" + stepData.m_Step);

            // For these steps, the card button collider of every item in the first group is
            // disabled.
            if (stepData.m_Step == "Step1_2" ||
                 stepData.m_Step == "Step2_2" ||
                  stepData.m_Step == "Step5_2")
            {
                GameObject findGo = GameObject.Find("SimpleScrollPanel(Clone)");
                if (findGo != null)
                {
                    GameObject[] goArray = findGo.GetComponent<TouchScrollPanel>().GetItemGroupFirst();
                    for (int n = 0; n < goArray.Length; ++n)
                    {
                        GameObject item = goArray[n].GetComponentsInChildren<SurpassItems>()[0].cardButton;
                        item.GetComponent<BoxCollider>().enabled = false;
                    }
                }
            }
            else if (stepData.m_Step == "Step9_3")
            {
                // Moves the finger effect to local y -30, keeping its x and z.
                GameObject findGo = GameObject.Find("sfx_guide_finger_down(Clone)");
                if (findGo != null)
                {
                    findGo.transform.localPosition = new Vector3(findGo.transform.localPosition.x, -30, findGo.transform.localPosition.z);
                }
            }
            else if (stepData.m_Step == "Step9_6")
            {
                GameObject findGo = GameObject.Find("SimpleScrollPanel(Clone)");
                if (findGo != null)
                {
                    GameObject[] goArray = findGo.GetComponent<TouchScrollPanel>().GetItemGroupFirst();
                    // Starts at index 1, so the first item keeps its collider.
                    for (int n = 1; n < goArray.Length; ++n)
                    {
                        GameObject item = goArray[n].GetComponentsInChildren<BattlePageItem>()[0].button.gameObject;
                        item.GetComponent<BoxCollider>().enabled = false;
                    }
                }
            }
            else if (stepData.m_Step == "Step21_4")
            {
                GameObject findGo = GameObject.Find("SimpleScrollPanel(Clone)");
                if (findGo != null)
                {
                    GameObject[] goArray = findGo.GetComponent<TouchScrollPanel>().GetItemGroupFirst();
                    for (int n = 0; n < goArray.Length; ++n)
                    {
                        // Only items whose first child is active are changed.
                        GameObject childItem = goArray[n].transform.GetChild(0).gameObject;
                        if (childItem.activeSelf == true)
                        {
                            // find show 
                            FriendSelectItem showItem = goArray[n].GetComponentsInChildren<FriendSelectItem>()[0];
                            if (showItem != null)
                            {
                                GameObject item = showItem.button.gameObject;
                                // Resizes the button collider to 325x90, centred 40 units right,
                                // and disables the head icon's collider.
                                item.GetComponent<BoxCollider>().size = new Vector3(325, 90, 0);
                                item.GetComponent<BoxCollider>().center = new Vector3(40, 0f, 0f);
                                GameObject hideItem = showItem.headIcon.gameObject;
                                hideItem.GetComponent<BoxCollider>().enabled = false;
                            }
                        }
                    }
                }
            }
            else if (stepData.m_Step == "Step22_6")
            {
                GameObject findGo = GameObject.Find("SimpleScrollPanel(Clone)");
                if (findGo != null)
                {
                    GameObject[] goArray = findGo.GetComponent<TouchScrollPanel>().GetItemGroupFirst();
                    for (int n = 0; n < goArray.Length; ++n)
                    {
                        GameObject childItem = goArray[n].transform.GetChild(0).gameObject;
                        if (childItem.activeSelf == true)
                        {
                            // find show 
                            SurpassItems showItem = goArray[n].GetComponentsInChildren<SurpassItems>()[0];
                            if (showItem != null)
                            {
                                GameObject item = showItem.cardButton;
                                item.GetComponent<BoxCollider>().enabled = false;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Saves the step name and its index in the main-step list; when the name is not listed, the
    /// old index stays. Example: with steps [A, B, C], C stores index 2. The album card count is
    /// saved too, or -1 when the name is empty.
    /// </summary>
    void RecordStepProcess(string stepName)
    {
        StepRecord = stepName;
        List<string> steps = CommonData.Instance.GameSettings.GetTrainingMainSteps(GameApp.Instance.PlayerTrainingDataKey);
        if (steps.Contains(stepName))
        {
            MainStepIndex = steps.IndexOf(stepName);
        }
        int cardCount = GameApp.Instance.SelfData.CardAlbum.Count;
        if (stepName == string.Empty)
            cardCount = -1;
        StepCardCount = cardCount;
    }
    /// <summary>
    /// Resumes from the saved step. If that step's quest is already rewarded, the saved step is
    /// first replaced by its m_PushStep. With enterBack, the back step is loaded instead, and the
    /// method returns without starting when the back step is not in the table. _trainingBack makes
    /// the first advance display this record.
    /// </summary>
    public void ContinuPlayerTraining(bool enterBack)
    {
        int stepCount = MainStepIndex;
        // 这个都是记录的是card number 
        int cardNumCout = StepCardCount;
        if (TrainingData[StepRecord].m_QuestID != 0 && CommonData.Instance.QuestTable[TrainingData[StepRecord].m_QuestID].status == Quest.Status.Rewarded)
        {
            StepRecord = TrainingData[StepRecord].m_PushStep;
        }
        if (enterBack)
        {
            if (!TrainingData.ContainsKey(TrainingData[StepRecord].m_BackStep))
            {
                return;
            }
            stepData = TrainingData[TrainingData[StepRecord].m_BackStep];
        }
        else
        {
            stepData = TrainingData[StepRecord];
        }
        _trainingBack = true;

        //运行到指定的step上
        StartPlayerTraining();
    }
    /// <summary>
    /// Checks the name against the table, saves it, resets the main-step index and resumes without
    /// going back. Unknown names are only logged and return false.
    /// </summary>
    public static bool StartLesson(string step)
    {
        if (TrainingData.ContainsKey(step))
        {
            Step = step;
            MainStepIndex = -1;
            PlayerPrefs.Save();
            Instance.ContinuPlayerTraining(false);
            return true;
        }
        Debug.Log(string.Format("There are no traning steps named \"{0}\".", step));
        return false;
    }
    /// <summary>
    /// Clears the singleton only if this instance holds it, so destroying a rejected duplicate
    /// leaves the live one in place.
    /// </summary>
    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
