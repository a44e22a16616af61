/*
 * Holds the game's tuning settings as a table of named JSON values and offers typed accessors over
 * them. ParseText reads text made of lines shaped as a quoted key, a comma and a JSON value into
 * m_Data, and most accessors then read that table through Get, which returns null for an unknown
 * key. Scalar properties convert the stored number on every call. List and map accessors instead
 * rebuild the stored JSON with MiniJSON once, on first use, and keep the result in a private
 * field. Nothing here clears those fields, so text parsed after a cached accessor's first read
 * does not change what it returns; the static members at the end are process-wide switches shared
 * by every instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using GLib;
using Game;

/// <summary>
/// Built from a file name handed straight to GUtTable; the settings themselves arrive later through
/// ParseText or ParseTextAsync.
/// </summary>
public class GameSettings : GUtTable
{
    /// <summary>
    /// Maps each key to its parsed JSON value, one entry per accepted line; a later line with the
    /// same key replaces the earlier value after an error is logged.
    /// </summary>
    private Dictionary<string, JSONObject> m_Data = new Dictionary<string, JSONObject>();

    public GameSettings( string fn ) : base(fn)
    {
    }

    /// <summary>
    /// Shared lookup behind most accessors. It returns null for a key that is not in the table, so
    /// any caller that goes on to read .n, .list or .str needs that key to exist.
    /// </summary>
    public JSONObject Get(string key)
    {
        JSONObject value = null;
        return (m_Data.TryGetValue(key, out value)) ? value : null;
    }

    /// <summary>
    /// Turns the whole settings text into m_Data entries in one pass, then marks the table as
    /// loaded.
    /// </summary>
    public override bool ParseText(string text)
    {
        // Empty input is the only case that returns false, and it leaves isDone untouched.
        if (text.Length == 0)
        {
            return false;
        }

        // Splits only on CRLF pairs, so text that uses bare LF line ends stays a single line;
        // RemoveEmptyEntries drops blank lines.
        string[] contents = text.Split(new string[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in contents)
        {
            // Only lines that start with a double quote are read as entries; every other line is
            // skipped without any message.
            if (line.Length == 0 || line[0] != '"')
            {
                continue;
            }
            // A count of 2 splits at the first comma only, so commas inside the JSON value
            // survive: "ReviveFee",[10,20,30] gives the parts "ReviveFee" (quotes still on) and
            // [10,20,30].
            string[] pair = line.Split(new char[] { ',' }, 2);
            // A line with no comma gives one part and adds nothing.
            if (pair.Length > 1)
            {
                for (int i = 0; i < pair.Length; ++i)
                {
                    // Trim strips quotes and commas from both ends of each part:
                    // "SurpassLevel",5,, becomes key SurpassLevel and value 5. A value that is a
                    // quoted JSON string loses its quotes here as well.
                    pair[i] = pair[i].Trim(new char[] { ',', '"' });
                }

                // Duplicates are only reported, not rejected; the assignment below still
                // overwrites the earlier entry.
                if (m_Data.ContainsKey(pair[0]))
                {
                    GUtDebug.Print(string.Format("Duplicate Game Setting ID:{0}", pair[0]), DebugLevel.Error);
                }

                JSONObject j = new JSONObject(pair[1], true);
                m_Data[pair[0]] = j;
            }
        }

        // Set whenever the text was non-empty, even if no line matched.
        isDone = true;
        return true;
    }

    /// <summary>
    /// Parses at once on the calling thread; nothing is deferred.
    /// </summary>
    public override void ParseTextAsync(string data)
    {
        ParseText(data);
    }

    /// <summary>
    /// Reads PlayerInitialData.card, an array of number arrays, into one int list per inner array:
    /// [[101,102],[201]] gives a list of two lists, holding two values and one. The int cast
    /// truncates any fraction.
    /// </summary>
    public List<List<int>> GetCreatPlayerCards()
    {
        List<List<int>> ret = new List<List<int>>();
        JSONObject PID = Get("PlayerInitialData");
        JSONObject j = PID.GetField("card");
        foreach (JSONObject item in j.list)
        {
            List<int> team = new List<int>();
            foreach (JSONObject c in item.list)
            {
                team.Add((int)c.n);
            }
            ret.Add(team);
        }
        return ret;
    }

    /// <summary>
    /// Returns three values: a fixed 1 first, then element 1 of the Good and Excellent arrays under
    /// FeedingExpBonusChance, each divided by 100. With Good = [30,150] the second value is 1.5.
    /// Both arrays need at least two elements.
    /// </summary>
    public List<float> GetFeedCardRatio()
    {
        List<float> ret = new List<float>();
        ret.Add(1f);
        JSONObject FEBIN = Get("FeedingExpBonusChance");
        JSONObject good = FEBIN.GetField("Good");
        JSONObject j = good.list[1];
        ret.Add(j.n / 100f);

        JSONObject Excellent = FEBIN.GetField("Excellent");
        j = Excellent.list[1];
        ret.Add(j.n / 100f);
        return ret;
    }

    /// <summary>
    /// Returns the teacherIcon string of the entry named by the caller's dataKey; that entry must
    /// exist, since Get's null is not checked.
    /// </summary>
    public string GetTrainingTeacherIconName(string dataKey)
    {
        string ret;
        JSONObject tout = Get(dataKey);
        JSONObject j = tout.GetField("teacherIcon");
        ret = j.str;
        return ret;
    }
    
    /// <summary>
    /// Collects the trainingCards numbers of the dataKey entry as truncated ints. Unlike
    /// GetTrainingLevelGroupID there is no null check, so dataKey must name an existing entry.
    /// </summary>
    public List<int> GetTrainingFightCardData(string dataKey)
    {
        List<int> ret = new List<int>();
        JSONObject tout = Get(dataKey);
        JSONObject j = tout.GetField("trainingCards");
        foreach (JSONObject item in j.list)
        {
            ret.Add((int)item.n);
        }
        return ret;
    }

    /// <summary>
    /// Same shape as GetTrainingFightCardData, but reads the friendCards array.
    /// </summary>
    public List<int> GetTrainingFriendCardData(string dataKey)
    {
        List<int> ret = new List<int>();
        JSONObject tout = Get(dataKey);
        JSONObject j = tout.GetField("friendCards");
        foreach (JSONObject item in j.list)
        {
            ret.Add((int)item.n);
        }
        return ret;
    }

    /// <summary>
    /// Truncates the trainingLevelID number toward zero.
    /// </summary>
    public int GetTrainingLevelID(string dataKey)
    {
        int ret;
        JSONObject tout = Get(dataKey);
        JSONObject j = tout.GetField("trainingLevelID");
        ret = (int)j.n;
        return ret;
    }

    private List<int> _infiniteSPRound;
    /// <summary>
    /// Built from the SkillInfinite array on first read and kept after that. AsReadOnly wraps the
    /// cached list so callers cannot change it, and each read hands out a new wrapper over the same
    /// list.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<int> GetInfiniteSPRound
    {
        get {
            if (_infiniteSPRound == null)
            {
                _infiniteSPRound = Get("SkillInfinite").list.ToArray().Select(i => (int)i.n).ToList();
            }
            return _infiniteSPRound.AsReadOnly();
        }
    }

    /// <summary>
    /// Returns an empty list when dataKey has no entry, so IsTrainingLevelID answers false in that
    /// case. An entry that does exist must still carry trainingLevelGroupID.
    /// </summary>
    public List<int> GetTrainingLevelGroupID(string dataKey)
    {
        List<int> ret = new List<int>();
        JSONObject tout = Get(dataKey);
        if (tout == null)
        {
            return ret;
        }
        JSONObject j = tout.GetField("trainingLevelGroupID");
        foreach (JSONObject item in j.list)
        {
            ret.Add((int)item.n);
        }
        return ret;
    }

    public bool IsTrainingLevelID(int id)
    {
        // Integer division drops the last two digits to get the group: 12345 becomes 123. That
        // group is then looked up among the group IDs for the player's current training key from
        // GameApp, and the list is rebuilt on every call.
        id /= 100;
        return GetTrainingLevelGroupID(GameApp.Instance.PlayerTrainingDataKey).Contains(id);
    }
    
    /// <summary>
    /// Returns the MainSteps strings of the dataKey entry in their stored order.
    /// </summary>
    public List<string> GetTrainingMainSteps(string dataKey)
    {
        List<string> ret = new List<string>();
        JSONObject tout = Get(dataKey);
        JSONObject j = tout.GetField("MainSteps");
        foreach (JSONObject item in j.list)
        {
            ret.Add(item.str);
        }
        return ret;
    }

    private List<string> trainingLevelSteps;
    /// <summary>
    /// Writes the stored JSONObject back to text and reads it again with MiniJSON, turning each
    /// element into its ToString form. When the key is missing it returns null, and because the
    /// cache then stays null, the lookup repeats on the next call.
    /// </summary>
    public List<string> GetTrainingLevelSteps()
    {
        if (trainingLevelSteps == null && Get("TrainingLevelSteps") != null)
        {
            trainingLevelSteps = (Json.Deserialize(Get("TrainingLevelSteps").ToString()) as List<object>).Select(i => i.ToString()).ToList();
        }
        return trainingLevelSteps;
    }
    
    private List<string> mainpagemap;
    /// <summary>
    /// Same lazy pattern as GetTrainingLevelSteps over MainPageMap. The returned list is the cached
    /// one, so a caller's changes are seen by later callers.
    /// </summary>
    public List<string> GetMainPageMap()
    {
        if (mainpagemap == null && Get("MainPageMap") != null)
        {
            mainpagemap = (Json.Deserialize(Get("MainPageMap").ToString()) as List<object>).Select(i => i.ToString()).ToList();
        }
        return mainpagemap;
    }

    private List<string> equipEnhanceItemPic;
    /// <summary>
    /// Same lazy string-list pattern, reading EquipEnhanceItemPic.
    /// </summary>
    public List<string> EquipEnhanceItemPic()
    {
        if (equipEnhanceItemPic == null && Get("EquipEnhanceItemPic") != null)
        {
            equipEnhanceItemPic = (Json.Deserialize(Get("EquipEnhanceItemPic").ToString()) as List<object>).Select(i => i.ToString()).ToList();
        }
        return equipEnhanceItemPic;
    }
    
    /// <summary>
    /// Reads m_Data directly instead of going through Get. A missing URL section gives an empty
    /// string, but once the section exists it must contain key.
    /// </summary>
    public string URL(string key)
    {
        JSONObject value = null;
        if (!m_Data.TryGetValue("URL", out value))
        {
            return string.Empty;
        }
        JSONObject j = value.GetField(key);
        return j.str;
    }
    
    /// <summary>
    /// Convert.ToInt32 rounds to the nearest integer with halves going to even, where (int) would
    /// truncate: 2.7 gives 3, 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    public int GetAssistReward(string assistType)
    {
        int coin = 0;
        JSONObject Reward = Get("AssistReward");
        JSONObject j = Reward.GetField(assistType);
        coin = System.Convert.ToInt32(j.n);
        return coin;
    }
    
    /// <summary>
    /// Looks up OperatorPayments, then the operator's enum name, then the platform's enum name, and
    /// parses each string into PaymentKind ignoring case. A missing section or operator gives an
    /// empty list, while a name that matches no PaymentKind makes Enum.Parse throw.
    /// </summary>
    public List<PaymentKind> OperatorPayments(OperatorKind op, PlatformKind pl)
    {
        List<PaymentKind> ret = new List<PaymentKind>();
        JSONObject j = Get("OperatorPayments");
        if(null != j)
        {
            JSONObject jop = j.GetField(op.ToString());
            if(null != jop)
            {
                JSONObject jpl = jop.GetField(pl.ToString());
                foreach(JSONObject item in jpl.list)
                {
                    ret.Add((PaymentKind)System.Enum.Parse(typeof(PaymentKind), item.str, true));
                }
            }
        }
        return ret;
    }
    
    private List<float> _overcomingRate;
    /// <summary>
    /// Stored values are percentages turned into fractions: 35 becomes 0.35. The division is done
    /// in double before narrowing to float, and the list is cached read-only after the first read.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<float> overcomingRate {
        get {
            if (_overcomingRate == null)
            {
                _overcomingRate = Get("OvercomingRate").list.ToArray().Select(i => (float)(i.n / 100.0)).ToList();
            }
            return _overcomingRate.AsReadOnly();
        }
    }
    
    private List<long> reviveFee;
    /// <summary>
    /// Each fee number is truncated to long, and the list is cached on first read and exposed
    /// read-only.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<long> ReviveFee
    {
        get
        {
            if (reviveFee == null)
            {
                reviveFee = Get("ReviveFee").list.ToArray().Select(i => (long)i.n).ToList();
            }
            return reviveFee.AsReadOnly();
        }
    }
    
    /// <summary>
    /// Returns 0 when SurpassLevel is absent. Like GetAssistReward it rounds, so 4.5 gives 4.
    /// </summary>
    public int GetSurpassLevelPerTimes()
    {
        JSONObject j = Get("SurpassLevel");
        return j != null ? System.Convert.ToInt32(j.n) : 0;
    }
    
    private List<float> _pvpOvercomingRate;
    /// <summary>
    /// Same percent-to-fraction conversion as overcomingRate, over PVPOvercomingRate.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<float> pvpOvercomingRate {
        get {
            if (_pvpOvercomingRate == null)
            {
                _pvpOvercomingRate = Get("PVPOvercomingRate").list.ToArray().Select(i => (float)(i.n / 100.0)).ToList();
            }
            return _pvpOvercomingRate.AsReadOnly();
        }
    }

    private List<float> _shieldovercomingRate;
    /// <summary>
    /// Same percent-to-fraction conversion, over ShieldOvercomingRate.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<float> shieldovercomingRate {
        get {
            if (_shieldovercomingRate == null)
            {
                _shieldovercomingRate = Get("ShieldOvercomingRate").list.ToArray().Select(i => (float)(i.n / 100.0)).ToList();
            }
            return _shieldovercomingRate.AsReadOnly();
        }
    }
    
    private List<float> _pvpShieldovercomingRate;
    /// <summary>
    /// Same percent-to-fraction conversion, over PVPShieldOvercomingRate.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<float> pvpShieldovercomingRate {
        get {
            if (_pvpShieldovercomingRate == null)
            {
                _pvpShieldovercomingRate = Get("PVPShieldOvercomingRate").list.ToArray().Select(i => (float)(i.n / 100.0)).ToList();
            }
            return _pvpShieldovercomingRate.AsReadOnly();
        }
    }
    
    /// <summary>
    /// MiniJSON yields whole numbers as long, so each entry is unboxed as long before the cast to
    /// int; an entry written with a fraction would fail that unbox.
    /// </summary>
    public int SurpassFragment(int star)
    {
        if (surpassFragment == null)
        {
            surpassFragment = (Json.Deserialize(Get("SurpassFragment").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        // The list starts at star 2: star 2 reads element 0 and star 5 reads element 3. Star 1 or
        // below, or a star past the list, gives Int32.MaxValue.
        int idx = star - 1 - 1;
        return idx >= 0 && idx < surpassFragment.Count ? surpassFragment[idx] : System.Int32.MaxValue;
    }
    
    private List<int> surpassFragment;
    
    /// <summary>
    /// Unlike SurpassFragment the index is star minus 1, so star 1 reads element 0. Out-of-range
    /// stars again give Int32.MaxValue.
    /// </summary>
    public int SummonFragment(int star)
    {
        if (summonFragment == null)
        {
            summonFragment = (Json.Deserialize(Get("SummonFragment").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        int idx = star - 1;
        return idx >= 0 && idx < summonFragment.Count ? summonFragment[idx] : System.Int32.MaxValue;
    }
    
    private List<int> summonFragment;
    
    /// <summary>
    /// (t − b) / b + 1 equals t / b. With percentages [100,150,225], base 1 and target 3 give (225
    /// − 100) / 100 + 1 = 2.25. Entries must be whole numbers because of the long unbox.
    /// </summary>
    public float SurpassRatio(int baseStar, int targetStar)
    {
        if (surpassPercentage == null)
        {
            surpassPercentage = (Json.Deserialize(Get("SurpassPercentage").ToString()) as List<object>).Select(i => (float)(long)i).ToList();
        }
        
        // error param
        if (baseStar >= targetStar || baseStar < 1 || targetStar < 1 || baseStar > surpassPercentage.Count || targetStar > surpassPercentage.Count)
        {
            return 1f;
        }
        
        float baseRatio = surpassPercentage[baseStar - 1];
        float targetRatio = surpassPercentage[targetStar - 1];
        
        return (targetRatio - baseRatio) / baseRatio + 1f;
    }
    
    /// <summary>
    /// Same formula and same guards as SurpassRatio, but over the separate EquipSurpassPercentage
    /// list, which has its own cache.
    /// </summary>
    public float EquipSurpassRatio(int baseStar, int targetStar)
    {
        if (equipsurpassPercentage == null)
        {
            equipsurpassPercentage = (Json.Deserialize(Get("EquipSurpassPercentage").ToString()) as List<object>).Select(i => (float)(long)i).ToList();
        }
        
        // error param
        if (baseStar >= targetStar || baseStar < 1 || targetStar < 1 || baseStar > equipsurpassPercentage.Count || targetStar > equipsurpassPercentage.Count)
        {
            return 1f;
        }
        
        float baseRatio = equipsurpassPercentage[baseStar - 1];
        float targetRatio = equipsurpassPercentage[targetStar - 1];
        
        return (targetRatio - baseRatio) / baseRatio + 1f;
    }
    
    private List<float> surpassPercentage;
    private List<float> equipsurpassPercentage;
    
    public string WeaponTypeIcon(int weaponType)
    {
        if (weaponTypeIcon == null)
        {
            // Object keys are parsed as ints while the map is built, so a key that is not numeric
            // makes int.Parse throw on first use; values keep their ToString form.
            weaponTypeIcon = (Json.Deserialize(Get("WeaponType").ToString()) as IDictionary<string, object>).ToDictionary(i => int.Parse(i.Key), i => i.Value.ToString());
        }
        // An unknown weapon type gives an empty string.
        return weaponTypeIcon.ContainsKey(weaponType) ? weaponTypeIcon[weaponType] : string.Empty;
    }
    
    private Dictionary<int, string> weaponTypeIcon;
    
    public int QualityName(int qualityValue)
    {
        if (qualityName == null)
        {
            // Both keys and values go through int.Parse, so every value must be a whole number.
            qualityName = (Json.Deserialize(Get("QualityName").ToString()) as IDictionary<string, object>).ToDictionary(i => int.Parse(i.Key), i => int.Parse(i.Value.ToString()));
        }
        // An unknown quality gives 0.
        return qualityName.ContainsKey(qualityValue) ? qualityName[qualityValue] : 0;
    }
    
    private Dictionary<int, int> qualityName;
    
    /// <summary>
    /// Same int-keyed string map pattern over QualityFrame; an unknown quality gives an empty
    /// string.
    /// </summary>
    public string QualityFrameIcon(int qualityValue)
    {
        if (qualityFrame == null)
        {
            qualityFrame = (Json.Deserialize(Get("QualityFrame").ToString()) as IDictionary<string, object>).ToDictionary(i => int.Parse(i.Key), i => i.Value.ToString());
        }
        return qualityFrame.ContainsKey(qualityValue) ? qualityFrame[qualityValue] : string.Empty;
    }
    
    private Dictionary<int, string> qualityFrame;
    
    /// <summary>
    /// Same pattern over QualityBackground.
    /// </summary>
    public string QualityBackground(int qualityValue)
    {
        if (qualityBackground == null)
        {
            qualityBackground = (Json.Deserialize(Get("QualityBackground").ToString()) as IDictionary<string, object>).ToDictionary(i => int.Parse(i.Key), i => i.Value.ToString());
        }
        return qualityBackground.ContainsKey(qualityValue) ? qualityBackground[qualityValue] : string.Empty;
    }
    
    private Dictionary<int, string> qualityBackground;
    
    /// <summary>
    /// Same pattern over HeroQualityShow, with an empty string for unknown values.
    /// </summary>
    public string HeroQualityLabel(int qualityValue)
    {
        if (heroQualityShow == null)
        {
            heroQualityShow = (Json.Deserialize(Get("HeroQualityShow").ToString()) as IDictionary<string, object>).ToDictionary(i => int.Parse(i.Key), i => i.Value.ToString());
        }
        return heroQualityShow.ContainsKey(qualityValue) ? heroQualityShow[qualityValue] : string.Empty;
    }
    private Dictionary<int, string> heroQualityShow;
    
    /// <summary>
    /// The presence check runs on every call, so a missing CoolTime section gives 0 without
    /// building the cache; an unknown type also gives 0.
    /// </summary>
    public int CDTime(string cdType)
    {
        if (Get("CoolTime") == null)
        {
            return 0;
        }
        if (cdTime == null)
        {
            // Values go through ToString and then int.Parse, so they must be whole numbers: 1.5
            // would print as "1.5" and fail to parse.
            cdTime = (Json.Deserialize(Get("CoolTime").ToString()) as IDictionary<string, object>).ToDictionary(i => i.Key, i => int.Parse(i.Value.ToString()));
        }
        return cdTime.ContainsKey(cdType) ? cdTime[cdType] : 0;
    }
    
    private Dictionary<string, int> cdTime;

    
    /// <summary>
    /// Same checked string-to-int map pattern as CDTime, over DefenseShield.
    /// </summary>
    public int DefenseShield(string dsType)
    {
        if (Get("DefenseShield") == null)
        {
            return 0;
        }
        if (defenseShield == null)
        {
            defenseShield = (Json.Deserialize(Get("DefenseShield").ToString()) as IDictionary<string, object>).ToDictionary(i => i.Key, i => int.Parse(i.Value.ToString()));
        }
        return defenseShield.ContainsKey(dsType) ? defenseShield[dsType] : 0;
    }
    
    private Dictionary<string, int> defenseShield;
    
    /// <summary>
    /// Same pattern over FirstNightPresent.
    /// </summary>
    public int FirstNightPresent(string dsType)
    {
        if (Get("FirstNightPresent") == null)
        {
            return 0;
        }
        if (firstNightPresent == null)
        {
            firstNightPresent = (Json.Deserialize(Get("FirstNightPresent").ToString()) as IDictionary<string, object>).ToDictionary(i => i.Key, i => int.Parse(i.Value.ToString()));
        }
        return firstNightPresent.ContainsKey(dsType) ? firstNightPresent[dsType] : 0;
    }
    
    private Dictionary<string, int> firstNightPresent;
    
    /// <summary>
    /// Same pattern, but the table key is OneYuan10; OneYuan1 to OneYuan3 further down are plain
    /// numbers instead.
    /// </summary>
    public int IAPGiftBagPresent(string dsType)
    {
        if (Get("OneYuan10") == null)
        {
            return 0;
        }
        if (iAPGiftBagPresent == null)
        {
            iAPGiftBagPresent = (Json.Deserialize(Get("OneYuan10").ToString()) as IDictionary<string, object>).ToDictionary(i => i.Key, i => int.Parse(i.Value.ToString()));
        }
        return iAPGiftBagPresent.ContainsKey(dsType) ? iAPGiftBagPresent[dsType] : 0;
    }
    
    private Dictionary<string, int> iAPGiftBagPresent;
    
    /// <summary>
    /// Unlike CDTime there is no presence check first, so TalkShowDialog must exist before the
    /// first call; an unknown lang gives 0.
    /// </summary>
    public int TalkShowDialog(string lang)
    {
        if (talkShowDialog == null)
        {
            talkShowDialog = (Json.Deserialize(Get("TalkShowDialog").ToString()) as IDictionary<string, object>).ToDictionary(i => i.Key, i => int.Parse(i.Value.ToString()));
        }
        return talkShowDialog.ContainsKey(lang) ? talkShowDialog[lang] : 0;
    }
    
    private Dictionary<string, int> talkShowDialog;
    
    private List<int> randLoadingTexture;
    /// <summary>
    /// Returns the cached whole-number list, or null when LoadingTexture is absent; callers share
    /// the same list object.
    /// </summary>
    public List<int> RandLoadingTexture()
    {
        if (randLoadingTexture == null && Get("LoadingTexture") != null)
        {
            randLoadingTexture = (Json.Deserialize(Get("LoadingTexture").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return randLoadingTexture;
    }
    /// <summary>
    /// Static switch with a starting value of true, shared by every instance and not read from the
    /// table.
    /// </summary>
    public static bool SkipFightingLoadingBtn = true;
    
    private List<int> randLoadingTextureAB;
    /// <summary>
    /// Same lazy list pattern over the LoadingTexture_AB key.
    /// </summary>
    public List<int> RandLoadingTextureAB()
    {
        if (randLoadingTextureAB == null && Get("LoadingTexture_AB") != null)
        {
            randLoadingTextureAB = (Json.Deserialize(Get("LoadingTexture_AB").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return randLoadingTextureAB;
    }
    
    private List<int> randTutorialTexture;
    /// <summary>
    /// Same lazy list pattern over TutorialTexture.
    /// </summary>
    public List<int> RandTutorialTexture()
    {
        if (randTutorialTexture == null && Get("TutorialTexture") != null)
        {
            randTutorialTexture = (Json.Deserialize(Get("TutorialTexture").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return randTutorialTexture;
    }
    
    private List<int> randTutorialTextureAB;
    /// <summary>
    /// Same lazy list pattern over TutorialTexture_AB.
    /// </summary>
    public List<int> RandTutorialTextureAB()
    {
        if (randTutorialTextureAB == null && Get("TutorialTexture_AB") != null)
        {
            randTutorialTextureAB = (Json.Deserialize(Get("TutorialTexture_AB").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return randTutorialTextureAB;
    }
    
    private List<int> equipDurable;
    /// <summary>
    /// Indexed getters like this one have no fallback value: EquipDurable must exist and idx must
    /// lie within 0..Count − 1.
    /// </summary>
    public int EquipDurable(int idx)
    {
        if (equipDurable == null && Get("EquipDurable") != null)
        {
            equipDurable = (Json.Deserialize(Get("EquipDurable").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return equipDurable[idx];
    }
    
    private List<int> equipRefine;
    /// <summary>
    /// Same indexed pattern over EquipRefineLVlimit.
    /// </summary>
    public int EquipRefineLVlimit(int idx)
    {
        if (equipRefine == null && Get("EquipRefineLVlimit") != null)
        {
            equipRefine = (Json.Deserialize(Get("EquipRefineLVlimit").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return equipRefine[idx];
    }
    
    private List<int> hpProbability_1;
    /// <summary>
    /// HPProbability_1, _2 and _3 are three separate arrays, each with its own cache.
    /// </summary>
    public int HPProbability_1(int idx)
    {
        if (hpProbability_1 == null && Get("HPProbability_1") != null)
        {
            hpProbability_1 = (Json.Deserialize(Get("HPProbability_1").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return hpProbability_1[idx];
    }

    private List<int> hpProbability_2;
    public int HPProbability_2(int idx)
    {
        if (hpProbability_2 == null && Get("HPProbability_2") != null)
        {
            hpProbability_2 = (Json.Deserialize(Get("HPProbability_2").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return hpProbability_2[idx];
    }

    private List<int> hpProbability_3;
    public int HPProbability_3(int idx)
    {
        if (hpProbability_3 == null && Get("HPProbability_3") != null)
        {
            hpProbability_3 = (Json.Deserialize(Get("HPProbability_3").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return hpProbability_3[idx];
    }

    private List<int> normalProbability;
    /// <summary>
    /// Same indexed whole-number pattern over NormalProbability.
    /// </summary>
    public int NormalProbability(int idx)
    {
        if (normalProbability == null && Get("NormalProbability") != null)
        {
            normalProbability = (Json.Deserialize(Get("NormalProbability").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return normalProbability[idx];
    }
    
    private List<int> downProbability;
    /// <summary>
    /// Same pattern over DownProbability.
    /// </summary>
    public int DownProbability(int idx)
    {
        if (downProbability == null && Get("DownProbability") != null)
        {
            downProbability = (Json.Deserialize(Get("DownProbability").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return downProbability[idx];
    }
    
    private List<int> skillProbability;
    /// <summary>
    /// Same pattern over SkillProbability.
    /// </summary>
    public int SkillProbability(int idx)
    {
        if (skillProbability == null && Get("SkillProbability") != null)
        {
            skillProbability = (Json.Deserialize(Get("SkillProbability").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return skillProbability[idx];
    }

    private List<int> dailyBounty;
    /// <summary>
    /// Same pattern over DailyBounty.
    /// </summary>
    public int DailyBounty(int idx)
    {
        if (dailyBounty == null && Get("DailyBounty") != null)
        {
            dailyBounty = (Json.Deserialize(Get("DailyBounty").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return dailyBounty[idx];
    }

    private List<int> helpWay;
    /// <summary>
    /// Same pattern over HelpWay.
    /// </summary>
    public int HelpWay(int idx)
    {
        if (helpWay == null && Get("HelpWay") != null)
        {
            helpWay = (Json.Deserialize(Get("HelpWay").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return helpWay[idx];
    }

    private List<int> helpCDtime;
    /// <summary>
    /// Same pattern over HelpCDtime.
    /// </summary>
    public int HelpCDtime(int idx)
    {
        if (helpCDtime == null && Get("HelpCDtime") != null)
        {
            helpCDtime = (Json.Deserialize(Get("HelpCDtime").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return helpCDtime[idx];
    }

    private List<float> pvpSpeed;
    /// <summary>
    /// Returns float, but the values are unboxed as long first, so the stored numbers must be
    /// whole.
    /// </summary>
    public float PVPSpeed(int idx)
    {
        if (pvpSpeed == null && Get("PVPSpeed") != null)
        {
            pvpSpeed = (Json.Deserialize(Get("PVPSpeed").ToString()) as List<object>).Select(i => (float)(long)i).ToList();
        }
        return pvpSpeed[idx];
    }
    
    private List<List<int>> equipUpMoney;
    /// <summary>
    /// Reads an array of arrays and caches one int list per inner array. The list returned is the
    /// cached one, so changes made by a caller persist.
    /// </summary>
    public List<int> EquipUpMoney(int idx)
    {
        if (equipUpMoney == null && Get("EquipUpMoney") != null)
        {
            equipUpMoney = new List<List<int>>();
            List<object> j = Json.Deserialize(Get("EquipUpMoney").ToString()) as List<object>;
            foreach (object o in j)
            {
                equipUpMoney.Add((o as List<object>).Select(i => (int)(long)i).ToList());
            }
        }
        return equipUpMoney[idx];
    }
    
    private List<List<int>> equipEnhanceMoney;
    /// <summary>
    /// Same nested pattern over EquipEnhanceMoney.
    /// </summary>
    public List<int> EquipEnhanceMoney(int idx)
    {
        if (equipEnhanceMoney == null && Get("EquipEnhanceMoney") != null)
        {
            equipEnhanceMoney = new List<List<int>>();
            List<object> j = Json.Deserialize(Get("EquipEnhanceMoney").ToString()) as List<object>;
            foreach (object o in j)
            {
                equipEnhanceMoney.Add((o as List<object>).Select(i => (int)(long)i).ToList());
            }
        }
        return equipEnhanceMoney[idx];
    }
    
    private List<List<int>> carGodPresent;
    /// <summary>
    /// Same nested pattern over CarGodPresent.
    /// </summary>
    public List<int> CarGodPresent(int idx)
    {
        if (carGodPresent == null && Get("CarGodPresent") != null)
        {
            carGodPresent = new List<List<int>>();
            List<object> j = Json.Deserialize(Get("CarGodPresent").ToString()) as List<object>;
            foreach (object o in j)
            {
                carGodPresent.Add((o as List<object>).Select(i => (int)(long)i).ToList());
            }
        }
        return carGodPresent[idx];
    }
    
    private List<List<int>> starSkillLvLimit;
    /// <summary>
    /// Stars below 6 never touch the table. From star 6 up the index is star minus 6, so 6 reads
    /// element 0 and 8 reads element 2.
    /// </summary>
    public List<int> StarSkillLvLimit(int star)
    {
        if (star >= 6)
        {
            if (starSkillLvLimit == null && Get("StarSkillLvLimit") != null)
            {
                starSkillLvLimit = new List<List<int>>();
                List<object> j = Json.Deserialize(Get("StarSkillLvLimit").ToString()) as List<object>;
                foreach (object o in j)
                {
                    starSkillLvLimit.Add((o as List<object>).Select(i => (int)(long)i).ToList());
                }
            }
            return starSkillLvLimit[star - 6];
        }
        // A fresh list of five zeros on each call, so callers may change it freely.
        return new List<int>(new int[5]);
    }
    
    private List<int> equipEnhanceBack;
    /// <summary>
    /// Same indexed whole-number pattern over EquipEnhanceBack.
    /// </summary>
    public int EquipEnhanceBack(int idx)
    {
        if (equipEnhanceBack == null && Get("EquipEnhanceBack") != null)
        {
            equipEnhanceBack = (Json.Deserialize(Get("EquipEnhanceBack").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return equipEnhanceBack[idx];
    }
    
    private List<int> growParameters;
    /// <summary>
    /// Same pattern over GrowParameters.
    /// </summary>
    public int GrowParameters(int idx)
    {
        if (growParameters == null && Get("GrowParameters") != null)
        {
            growParameters = (Json.Deserialize(Get("GrowParameters").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return growParameters[idx];
    }

    private List<int> breakMP;
    /// <summary>
    /// Returns the whole cached list, or null if BreakMP is absent.
    /// </summary>
    public List<int> BreakMP()
    {
        if (breakMP == null && Get("BreakMP") != null)
        {
            breakMP = (Json.Deserialize(Get("BreakMP").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return breakMP;
    }

    private List<int> gemResonanceMoney;
    /// <summary>
    /// Same indexed pattern over GemResonanceMoney.
    /// </summary>
    public int GemResonanceMoney(int idx)
    {
        if (gemResonanceMoney == null && Get("GemResonanceMoney") != null)
        {
            gemResonanceMoney = (Json.Deserialize(Get("GemResonanceMoney").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return gemResonanceMoney[idx];
    }

    private List<List<int>> gemScore;
    /// <summary>
    /// Same nested array-of-arrays pattern over GemScore.
    /// </summary>
    public List<int> GemScore(int idx)
    {
        if (gemScore == null && Get("GemScore") != null)
        {
            gemScore = new List<List<int>>();
            List<object> j = Json.Deserialize(Get("GemScore").ToString()) as List<object>;
            foreach (object o in j)
            {
                gemScore.Add((o as List<object>).Select(i => (int)(long)i).ToList());
            }
        }
        return gemScore[idx];
    }

    private List<int> resonanceScore;
    /// <summary>
    /// Same indexed pattern over ResonanceScore.
    /// </summary>
    public int ResonanceScore(int idx)
    {
        if (resonanceScore == null && Get("ResonanceScore") != null)
        {
            resonanceScore = (Json.Deserialize(Get("ResonanceScore").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return resonanceScore[idx];
    }
    
    private List<int> gemOpenLevel;
    /// <summary>
    /// Same indexed pattern over GemOpenLevel.
    /// </summary>
    public int GemOpenLevel(int idx)
    {
        if (gemOpenLevel == null && Get("GemOpenLevel") != null)
        {
            gemOpenLevel = (Json.Deserialize(Get("GemOpenLevel").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return gemOpenLevel[idx];
    }
    
    private List<float> battlePoint;
    /// <summary>
    /// Float result, but the stored numbers must be whole because of the long unbox.
    /// </summary>
    public float BattlePoint(int idx)
    {
        if (battlePoint == null && Get("BattlePoint") != null)
        {
            battlePoint = (Json.Deserialize(Get("BattlePoint").ToString()) as List<object>).Select(i => (float)(long)i).ToList();
        }
        return battlePoint[idx];
    }
    
    private List<int> gemUpMoney;
    /// <summary>
    /// Same indexed pattern over GemUpMoney.
    /// </summary>
    public int GemUpMoney(int idx)
    {
        if (gemUpMoney == null && Get("GemUpMoney") != null)
        {
            gemUpMoney = (Json.Deserialize(Get("GemUpMoney").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return gemUpMoney[idx];
    }
    
    private List<int> heroEvolutionSwitch;
    /// <summary>
    /// Same indexed pattern over HeroEvolutionSwitch.
    /// </summary>
    public int HeroEvolutionSwitch(int idx)
    {
        if (heroEvolutionSwitch == null && Get("HeroEvolutionSwitch") != null)
        {
            heroEvolutionSwitch = (Json.Deserialize(Get("HeroEvolutionSwitch").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return heroEvolutionSwitch[idx];
    }
    
    private List<int> carRewardHP;
    /// <summary>
    /// Same indexed pattern over CarRewardHP.
    /// </summary>
    public int CarRewardHP(int idx)
    {
        if (carRewardHP == null && Get("CarRewardHP") != null)
        {
            carRewardHP = (Json.Deserialize(Get("CarRewardHP").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return carRewardHP[idx];
    }
    
    private List<int> breakToFragment;
    /// <summary>
    /// Same indexed pattern over BreakToFragment.
    /// </summary>
    public int BreakToFragment(int idx)
    {
        if (breakToFragment == null && Get("BreakToFragment") != null)
        {
            breakToFragment = (Json.Deserialize(Get("BreakToFragment").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return breakToFragment[idx];
    }
    
    private List<int> equipSurpassSwitch;
    /// <summary>
    /// Same indexed pattern over EquipSurpassSwitch.
    /// </summary>
    public int EquipSurpassSwitch(int idx)
    {
        if (equipSurpassSwitch == null && Get("EquipSurpassSwitch") != null)
        {
            equipSurpassSwitch = (Json.Deserialize(Get("EquipSurpassSwitch").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return equipSurpassSwitch[idx];
    }
    
    private List<int> pvePowerBonus;
    /// <summary>
    /// Same indexed pattern over PVEPowerBonus.
    /// </summary>
    public int PVEPowerBonus(int idx)
    {
        if (pvePowerBonus == null && Get("PVEPowerBonus") != null)
        {
            pvePowerBonus = (Json.Deserialize(Get("PVEPowerBonus").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return pvePowerBonus[idx];
    }
    
    /// <summary>
    /// Scalar getters from here on share one shape. Each looks the key up on every call, keeps no
    /// cache, needs the key to exist, and casts the number to int, which truncates toward zero: 3.9
    /// gives 3 and −3.9 gives −3.
    /// </summary>
    public int PVEPowerBonusLimit {
        get {
            JSONObject o = Get("PVEPowerBonusLimit");
            return (int)o.n;
        }
    }
    
    private List<int> attackEnergyAdd;
    public int AttackEnergyAdd(bool isSkill)
    {
        // false reads element 0 and true reads element 1, so the array needs at least two entries.
        int idx = isSkill ? 1 : 0;
        if (attackEnergyAdd == null && Get("AttackEnergyAdd") != null)
        {
            attackEnergyAdd = (Json.Deserialize(Get("AttackEnergyAdd").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return attackEnergyAdd[idx];
    }
    
    private List<int> carMoney;
    /// <summary>
    /// Same indexed pattern over CarMoney.
    /// </summary>
    public int CarMoney(int idx)
    {
        if (carMoney == null && Get("CarMoney") != null)
        {
            carMoney = (Json.Deserialize(Get("CarMoney").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return carMoney[idx];
    }
    
    private List<int> carAttackLimit;
    /// <summary>
    /// Same indexed pattern over CarAttackLimit.
    /// </summary>
    public int CarAttackLimit(int idx)
    {
        if (carAttackLimit == null && Get("CarAttackLimit") != null)
        {
            carAttackLimit = (Json.Deserialize(Get("CarAttackLimit").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return carAttackLimit[idx];
    }
    
    private List<List<string>> carGuardPeriod;
    /// <summary>
    /// Shares the carGuardPeriod cache with CarGuardPeriod, so whichever of the two runs first
    /// builds it. The result is the number of inner arrays.
    /// </summary>
    public int carGuardPeriodCount()
    {
        if (carGuardPeriod == null && Get("CarGuardPeriod") != null)
        {
            carGuardPeriod = new List<List<string>>();
            List<object> j = Json.Deserialize(Get("CarGuardPeriod").ToString()) as List<object>;
            foreach (object o in j)
            {
                // The (string) cast needs every inner element to be a JSON string; a number there
                // would throw InvalidCastException.
                carGuardPeriod.Add((o as List<object>).Select(i => (string)i).ToList());
            }
        }
        return carGuardPeriod.Count;
    }
    
    /// <summary>
    /// Same build code as carGuardPeriodCount; it then returns the inner string list at idx.
    /// </summary>
    public List<string> CarGuardPeriod(int idx)
    {
        if (carGuardPeriod == null && Get("CarGuardPeriod") != null)
        {
            carGuardPeriod = new List<List<string>>();
            List<object> j = Json.Deserialize(Get("CarGuardPeriod").ToString()) as List<object>;
            foreach (object o in j)
            {
                carGuardPeriod.Add((o as List<object>).Select(i => (string)i).ToList());
            }
        }
        return carGuardPeriod[idx];
    }
    
    private List<List<string>> carApplyPeriod;
    /// <summary>
    /// Shares the carApplyPeriod cache with CarApplyPeriod in the same way as the guard-period
    /// pair.
    /// </summary>
    public int CarApplyPeriodCount()
    {
        if (carApplyPeriod == null && Get("CarApplyPeriod") != null)
        {
            carApplyPeriod = new List<List<string>>();
            List<object> j = Json.Deserialize(Get("CarApplyPeriod").ToString()) as List<object>;
            foreach (object o in j)
            {
                carApplyPeriod.Add((o as List<object>).Select(i => (string)i).ToList());
            }
        }
        return carApplyPeriod.Count;
    }
    
    /// <summary>
    /// Returns the inner string list at idx, after building the shared cache if needed.
    /// </summary>
    public List<string> CarApplyPeriod(int idx)
    {
        if (carApplyPeriod == null && Get("CarApplyPeriod") != null)
        {
            carApplyPeriod = new List<List<string>>();
            List<object> j = Json.Deserialize(Get("CarApplyPeriod").ToString()) as List<object>;
            foreach (object o in j)
            {
                carApplyPeriod.Add((o as List<object>).Select(i => (string)i).ToList());
            }
        }
        return carApplyPeriod[idx];
    }

    private List<int> guildSilverDonate;
    /// <summary>
    /// Same indexed whole-number pattern over GuildSilverDonate.
    /// </summary>
    public int GuildSilverDonate(int idx)
    {
        if (guildSilverDonate == null && Get("GuildSilverDonate") != null)
        {
            guildSilverDonate = (Json.Deserialize(Get("GuildSilverDonate").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return guildSilverDonate[idx];
    }

    private List<int> guildGoldDonate;
    /// <summary>
    /// Same pattern over GuildGoldDonate.
    /// </summary>
    public int GuildGoldDonate(int idx)
    {
        if (guildGoldDonate == null && Get("GuildGoldDonate") != null)
        {
            guildGoldDonate = (Json.Deserialize(Get("GuildGoldDonate").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return guildGoldDonate[idx];
    }

    private List<int> guildRichDonate;
    /// <summary>
    /// Same pattern over GuildRichDonate.
    /// </summary>
    public int GuildRichDonate(int idx)
    {
        if (guildRichDonate == null && Get("GuildRichDonate") != null)
        {
            guildRichDonate = (Json.Deserialize(Get("GuildRichDonate").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return guildRichDonate[idx];
    }

    private List<int> bgCarStarBG;
    /// <summary>
    /// Same pattern over BGCarStarBG.
    /// </summary>
    public int BGCarStarBG(int idx)
    {
        if (bgCarStarBG == null && Get("BGCarStarBG") != null)
        {
            bgCarStarBG = (Json.Deserialize(Get("BGCarStarBG").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return bgCarStarBG[idx];
    }
    
    private List<int> bgStarSilver;
    /// <summary>
    /// Same pattern over BGStarSilver.
    /// </summary>
    public int BGStarSilver(int idx)
    {
        if (bgStarSilver == null && Get("BGStarSilver") != null)
        {
            bgStarSilver = (Json.Deserialize(Get("BGStarSilver").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return bgStarSilver[idx];
    }
    
    private List<int> freeGiftSet;
    /// <summary>
    /// Same pattern over FreeGiftSet.
    /// </summary>
    public int FreeGiftSet(int idx)
    {
        if (freeGiftSet == null && Get("FreeGiftSet") != null)
        {
            freeGiftSet = (Json.Deserialize(Get("FreeGiftSet").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return freeGiftSet[idx];
    }
    
    /// <summary>
    /// Truncated int read of GuildDonateTimes on each access.
    /// </summary>
    public int GuildDonateTimes {
        get {
            JSONObject o = Get("GuildDonateTimes");
            return (int)o.n;
        }
    }
    
    public int GuildStagePlayturns {
        get {
            JSONObject o = Get("GuildStagePlayturns");
            return (int)o.n;
        }
    }

    public int GenerateGuild {
        get {
            JSONObject o = Get("GenerateGuild");
            return (int)o.n;
        }
    }
    
    public int GuildActivityAllLimit {
        get {
            JSONObject o = Get("GuildActivityAllLimit");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// var still infers JSONObject; same truncating read.
    /// </summary>
    public int DailyMissionTip
    {
        get
        {
            var o = Get("DailyMissionTip");
            return (int)o.n;
        }
    }
    

    private List<string> pvpFightSort;
    /// <summary>
    /// Lazy string-list pattern; returns null when PvpFightSort is absent.
    /// </summary>
    public List<string> PvpFightSort()
    {
        if (pvpFightSort == null && Get("PvpFightSort") != null)
        {
            pvpFightSort = (Json.Deserialize(Get("PvpFightSort").ToString()) as List<object>).Select(i => i.ToString()).ToList();
        }
        return pvpFightSort;
    }

    /// <summary>
    /// The property name and the table key differ: this reads Kfking.
    /// </summary>
    public int SpecialTimeBossSwitch
    {
        get {
            JSONObject o = Get("Kfking");
            return (int)o.n;
        }
    }

    /// <summary>
    /// Reads the KfkingPlay key.
    /// </summary>
    public int SpecialTimeBossMaxTimes
    {
        get {
            JSONObject o = Get("KfkingPlay");
            return (int)o.n;
        }
    }

    public int KfkingPlaymore
    {
        get
        {
            var o = Get("KfkingPlaymore");
            return (int)o.n;
        }
    }

    
    /// <summary>
    /// Reads the GachaShowSwitch key.
    /// </summary>
    public int ShowBrokenCardModelSwitch
    {
        get
        {
            JSONObject o = Get("GachaShowSwitch");
            return (int)o.n;
        }
    }
    
    public int FragmentTransformCost
    {
        get {
            JSONObject o = Get("FragmentTransformCost");
            return (int)o.n;
        }
    }
    
    public int WipeoutCost
    {
        get {
            JSONObject o = Get("WipeoutCost");
            return (int)o.n;
        }
    }
    
    public int MainpageBuyStamina
    {
        get {
            JSONObject o = Get("MainpageBuyStamina");
            return (int)o.n;
        }
    }
    
    public int MainpageBuyCoin
    {
        get {
            JSONObject o = Get("MainpageBuyCoin");
            return (int)o.n;
        }
    }
    
    public int ActivityOpenStage
    {
        get {
            JSONObject o = Get("ActivityOpenStage");
            return (int)o.n;
        }
    }
    
    public int PVPOpenLevel
    {
        get {
            JSONObject o = Get("PVPOpenLevel");
            return (int)o.n;
        }
    }
    
    public int Package
    {
        get {
            JSONObject o = Get("Package");
            return (int)o.n;
        }
    }
    
    public int LegendOpenStage
    {
        get {
            JSONObject o = Get("LegendOpenStage");
            return (int)o.n;
        }
    }
    
    public int LegendOpenLevel
    {
        get {
            JSONObject o = Get("LegendOpenLevel");
            return (int)o.n;
        }
    }
    
    public int HardOpenStage
    {
        get {
            JSONObject o = Get("HardOpenStage");
            return (int)o.n;
        }
    }
    
    public int ShopOpenLevel
    {
        get {
            JSONObject o = Get("ShopOpenLevel");
            return (int)o.n;
        }
    }
    
    public int SuperPVPOpenLevel
    {
        get {
            JSONObject o = Get("SuperPVPOpenLevel");
            return (int)o.n;
        }
    }
    
    public int DailyMissionLevel
    {
        get {
            JSONObject o = Get("DailyMissionLevel");
            return (int)o.n;
        }
    }
    
    public int ActivityOpenLevel
    {
        get {
            JSONObject o = Get("ActivityOpenLevel");
            return (int)o.n;
        }
    }
    
    public int CarOpenLevel
    {
        get {
            JSONObject o = Get("CarOpenLevel");
            return (int)o.n;
        }
    }
    
    public int TooManyLevelUP
    {
        get {
            JSONObject o = Get("TooManyLevelUP");
            return (int)o.n;
        }
    }
    
    public int GachaOpen
    {
        get {
            JSONObject o = Get("GachaOpen");
            return (int)o.n;
        }
    }
    
    public int OpenEnglish
    {
        get {
            JSONObject o = Get("OpenEnglish");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Always false; this property does not read the table.
    /// </summary>
    public static bool WeiboLogin
    {
        get {
            return false;
        }
    }
    
    public int GoldenSoaden
    {
        get {
            JSONObject o = Get("GoldenSoaden");
            return (int)o.n;
        }
    }
    
    public int ContinueSoaden
    {
        get {
            JSONObject o = Get("ContinueSoaden");
            return (int)o.n;
        }
    }
    
    public int SpecialGachaLook
    {
        get {
            JSONObject o = Get("SpecialGachaLook");
            return (int)o.n;
        }
    }
    
    public int SpecialGachaOpen
    {
        get {
            JSONObject o = Get("SpecialGachaOpen");
            return (int)o.n;
        }
    }
    
    public int SpecialRankUp
    {
        get {
            JSONObject o = Get("SpecialRankUp");
            return (int)o.n;
        }
    }
    
    public int SkillOpenLevel
    {
        get {
            JSONObject o = Get("SkillOpenLevel");
            return (int)o.n;
        }
    }
    
    public int NextDayGift
    {
        get {
            JSONObject o = Get("NextDayGift");
            return (int)o.n;
        }
    }
    
    public int TowerOpenLevel
    {
        get {
            JSONObject o = Get("TowerOpenLevel");
            return (int)o.n;
        }
    }
    
    public int MoneymoneyOpenLevel
    {
        get {
            JSONObject o = Get("MoneymoneyOpenLevel");
            return (int)o.n;
        }
    }
    
    public int CompanyOpenLevel
    {
        get {
            JSONObject o = Get("CompanyOpenLevel");
            return (int)o.n;
        }
    }
    
    public int FriendgiftCount
    {
        get {
            JSONObject o = Get("FriendgiftCount");
            return (int)o.n;
        }
    }
    
    public int BasicMP
    {
        get {
            JSONObject o = Get("BasicMP");
            return (int)o.n;
        }
    }
    
    public int CarRunTime
    {
        get {
            JSONObject o = Get("CarRunTime");
            return (int)o.n;
        }
    }
    
    public int EquipEnhanceLV
    {
        get {
            JSONObject o = Get("EquipEnhanceLV");
            return (int)o.n;
        }
    }
    
    public int GemSpecialUp
    {
        get {
            JSONObject o = Get("GemSpecialUp");
            return (int)o.n;
        }
    }
    
    public int EquipRefineLV
    {
        get {
            JSONObject o = Get("EquipRefineLV");
            return (int)o.n;
        }
    }
    
    public int EquipEnhance10timesOpen
    {
        get {
            JSONObject o = Get("EquipEnhance10timesOpen");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Reads the AutoOpenLevel key, not a key with the property's name.
    /// </summary>
    public int AutoFightingLevelID
    {
        get {
            JSONObject o = Get("AutoOpenLevel");
            return (int)o.n;
        }
    }
    
    public int EquipOpenLevel
    {
        get {
            JSONObject o = Get("EquipOpenLevel");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Reads the EquipUpLV key.
    /// </summary>
    public int EquipUpLevel
    {
        get {
            JSONObject o = Get("EquipUpLV");
            return (int)o.n;
        }
    }
    
    public int EquipUpBack
    {
        get {
            JSONObject o = Get("EquipUpBack");
            return (int)o.n;
        }
    }
    
    public int AutoOpen2X
    {
        get {
            JSONObject o = Get("AutoOpen2X");
            return (int)o.n;
        }
    }
    
    public int PlayerLvLimit
    {
        get {
            JSONObject o = Get("PlayerLvLimit");
            return (int)o.n;
        }
    }

    public int PlayerStarSkillLimit
    {
        get
        {
            JSONObject o = Get("PlayerStarSkillLimit");
            return (int)o.n;
        }
    }

    public int StarLimit
    {
        get {
            JSONObject o = Get("StarLimit");
            return (int)o.n;
        }
    }
    
    public int HeroHpUp
    {
        get {
            JSONObject o = Get("HeroHpUp");
            return (int)o.n;
        }
    }
    
    public int VipShop
    {
        get {
            JSONObject o = Get("VipShop");
            return (int)o.n;
        }
    }
    
    public int TimeShop
    {
        get {
            JSONObject o = Get("TimeShop");
            return (int)o.n;
        }
    }
    
    public int RareShop
    {
        get {
            JSONObject o = Get("RareShop");
            return (int)o.n;
        }
    }
    
    public int EquipEvolutionRankLimit
    {
        get {
            JSONObject o = Get("EquipEvolutionRankLimit");
            return (int)o.n;
        }
    }
    
    public int EquipEnhanceItem
    {
        get {
            JSONObject o = Get("EquipEnhanceItem");
            return (int)o.n;
        }
    }
    
    public int FightTipLevel
    {
        get {
            JSONObject o = Get("FightTipLevel");
            return (int)o.n;
        }
    }
    
    public int LinkPVPLv
    {
        get {
            JSONObject o = Get("LinkPVPLv");
            return (int)o.n;
        }
    }
    
    public int LinkPVPTime
    {
        get {
            JSONObject o = Get("LinkPVPTime");
            return (int)o.n;
        }
    }
    
    public int EquipSurpassRankLimit
    {
        get {
            JSONObject o = Get("EquipSurpassRankLimit");
            return (int)o.n;
        }
    }
    
    public int GrowthFund1
    {
        get {
            JSONObject o = Get("GrowthFund1");
            return (int)o.n;
        }
    }
    
    public int GrowthFund2
    {
        get {
            JSONObject o = Get("GrowthFund2");
            return (int)o.n;
        }
    }
    
    public int GrowthFund3
    {
        get {
            JSONObject o = Get("GrowthFund3");
            return (int)o.n;
        }
    }
    
    public int GrowthFund4
    {
        get {
            JSONObject o = Get("GrowthFund4");
            return (int)o.n;
        }
    }
    
    public int GrowthFund5
    {
        get {
            JSONObject o = Get("GrowthFund5");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// OneYuan1 to OneYuan3 are plain numbers here, unlike OneYuan10, which IAPGiftBagPresent reads
    /// as a map.
    /// </summary>
    public int OneYuan1
    {
        get {
            JSONObject o = Get("OneYuan1");
            return (int)o.n;
        }
    }
    
    public int OneYuan2
    {
        get {
            JSONObject o = Get("OneYuan2");
            return (int)o.n;
        }
    }
    
    public int OneYuan3
    {
        get {
            JSONObject o = Get("OneYuan3");
            return (int)o.n;
        }
    }
    
    public int EquipStarLimit
    {
        get {
            JSONObject o = Get("EquipStarLimit");
            return (int)o.n;
        }
    }
    
    public int PVPAuto
    {
        get {
            JSONObject o = Get("PVPAuto");
            return (int)o.n;
        }
    }
    
    public int TowerAuto
    {
        get {
            JSONObject o = Get("TowerAuto");
            return (int)o.n;
        }
    }
    
    public int MoneymoneyAuto
    {
        get {
            JSONObject o = Get("MoneymoneyAuto");
            return (int)o.n;
        }
    }
    
    public int BIGPVPAuto
    {
        get {
            JSONObject o = Get("BIGPVPAuto");
            return (int)o.n;
        }
    }
    
    public int PVPPowerCompensate
    {
        get {
            JSONObject o = Get("PVPPowerCompensate");
            return (int)o.n;
        }
    }
    
    public int AllHeroOpenLevel
    {
        get {
            JSONObject o = Get("AllHeroOpenLevel");
            return (int)o.n;
        }
    }
    
    public int AutoHowOpen
    {
        get {
            JSONObject o = Get("AutoHowOpen");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Stored in PlayerPrefs rather than the table, so it lasts across sessions. Only a stored 1
    /// reads as true, and the default of 0 means false until it is set.
    /// </summary>
    public static bool CheatAuto
    {
        get {
            return PlayerPrefs.GetInt("CheatAuto", 0) == 1;
        }
        set {
            PlayerPrefs.SetInt("CheatAuto", value ? 1 : 0);
        }
    }
    
    public int SkipTraning
    {
        get {
            JSONObject o = Get("SkipTraning");
            return (int)o.n;
        }
    }
    
    public int LeaderSPGive
    {
        get {
            JSONObject o = Get("LeaderSPGive");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Float getters like this return the stored number unchanged, keeping any fraction.
    /// </summary>
    public float PVPAddSPAttack {
        get {
            JSONObject o = Get("PVPAddSPAttack");
            return o.n;
        }
    }
    
    public float PVPAddSPDefense {
        get {
            JSONObject o = Get("PVPAddSPDefense");
            return o.n;
        }
    }
    
    public int GiftHeroOriented {
        get {
            JSONObject o = Get("GiftHeroOriented");
            return (int)o.n;
        }
    }
    
    public int GemOpen {
        get {
            JSONObject o = Get("GemOpen");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Declared as float, but the value passes through an int cast, so 2.7 comes back as 2.0.
    /// </summary>
    public float PVPPowerCompensateNum
    {
        get {
            JSONObject o = Get("PVPPowerCompensateNum");
            return (int)o.n;
        }
    }
    
    public int RedBox01 {
        get {
            JSONObject o = Get("RedBox01");
            return (int)o.n;
        }
    }
    
    public int RedBox02 {
        get {
            JSONObject o = Get("RedBox02");
            return (int)o.n;
        }
    }
    
    public int RedBoxOpen {
        get {
            JSONObject o = Get("RedBoxOpen");
            return (int)o.n;
        }
    }
    
    public int FightingRecord {
        get {
            JSONObject o = Get("FightingRecord");
            return (int)o.n;
        }
    }
    
    public int CarGuardTime {
        get {
            JSONObject o = Get("CarGuardTime");
            return (int)o.n;
        }
    }
    
    public int CarHPLoseLimit {
        get {
            JSONObject o = Get("CarHPLoseLimit");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Returns the stored number with its fraction kept.
    /// </summary>
    public float CarGodBonus {
        get {
            JSONObject o = Get("CarGodBonus");
            return o.n;
        }
    }
    
    public float CarGodLimit {
        get {
            JSONObject o = Get("CarGodLimit");
            return o.n;
        }
    }
    
    public int KfkingCombo01 {
        get {
            JSONObject o = Get("KfkingCombo01");
            return (int)o.n;
        }
    }
    
    public int KfkingCombo02 {
        get {
            JSONObject o = Get("KfkingCombo02");
            return (int)o.n;
        }
    }

    public int ActQuickFightRK
    {
        get {
            JSONObject o = Get("ActQuickFightRK");
            return (int)o.n;
        }
    }

    public int ActQuickFightVIP
    {
        get {
            JSONObject o = Get("ActQuickFightVIP");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Float read of KfkingCombo03, unlike the int reads of KfkingCombo01 and KfkingCombo02.
    /// </summary>
    public float KfkingCombo03 {
        get {
            JSONObject o = Get("KfkingCombo03");
            return o.n;
        }
    }
    
    public int NewMilkTime {
        get {
            JSONObject o = Get("NewMilkTime");
            return (int)o.n;
        }
    }
    
    public int NewMilkStamina {
        get {
            JSONObject o = Get("NewMilkStamina");
            return (int)o.n;
        }
    }
    
    public int NewMilkType {
        get {
            JSONObject o = Get("NewMilkType");
            return (int)o.n;
        }
    }
    
    public int FBfriendLV {
        get {
            JSONObject o = Get("FBfriendLV");
            return (int)o.n;
        }
    }
    
    public int BGLVupSilver {
        get {
            JSONObject o = Get("BGLVupSilver");
            return (int)o.n;
        }
    }
    
    public int KeySoadenVIP {
        get {
            // The table key starts with 1, which the property name leaves out.
            JSONObject o = Get("1KeySoadenVIP");
            return (int)o.n;
        }
    }
    
    public int KeySoadenLV {
        get {
            JSONObject o = Get("1KeySoadenLV");
            return (int)o.n;
        }
    }

    public int MasteriesReset
    {
        get {
            JSONObject o = Get("MasteriesReset");
            return (int)o.n;
        }
    }
    
    public int MasteriesLevel {
        get {
            JSONObject o = Get("MasteriesLevel");
            return (int)o.n;
        }
    }

    public int LegendLevel {
        get {
            JSONObject o = Get("LegendLevel");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Returns 0 when InviteCodeSwitch is absent instead of needing the key.
    /// </summary>
    public int InviteCodeSwitch {
        get {
            JSONObject o = Get("InviteCodeSwitch");
            if (o != null) {
                return (int)o.n;
            }
            return 0;
        }
    }
    
    public int HeroRecovery {
        get {
            JSONObject o = Get("HeroRecovery");
            return (int)o.n;
        }
    }
    
    private List<int> dPVPRecordFloor;
    /// <summary>
    /// Same indexed whole-number pattern over DPVPRecordFloor.
    /// </summary>
    public int DPVPRecordFloor(int idx)
    {
        if (dPVPRecordFloor == null && Get("DPVPRecordFloor") != null)
        {
            dPVPRecordFloor = (Json.Deserialize(Get("DPVPRecordFloor").ToString()) as List<object>).Select(i => (int)(long)i).ToList();
        }
        return dPVPRecordFloor[idx];
    }
    
    public int SilverGachaSwitch {
        get {
            JSONObject o = Get("SilverGachaSwitch");
            return (int)o.n;
        }
    }
    
    public int PVPTeamViewSwitch {
        get {
            JSONObject o = Get("PVPTeamViewSwitch");
            return (int)o.n;
        }
    }
    
    public int PVPRankBattleRefreshTime {
        get {
            JSONObject o = Get("PVPRankBattleRefreshTime");
            return (int)o.n;
        }
    }
    
    public int PVPCountdown {
        get {
            JSONObject o = Get("PVPCountdown");
            return (int)o.n;
        }
    }
    
    public int AccountConnectedLevel {
        get {
            JSONObject o = Get("AccountConnectedLevel");
            return (int)o.n;
        }
    }
    
    public int AccountConnectedGold {
        get {
            JSONObject o = Get("AccountConnectedGold");
            return (int)o.n;
        }
    }
    
    private List<int> gachaBnusItem;
    /// <summary>
    /// Returns null while GachaBonusItem is absent and does not cache that result, so it checks
    /// again on each read. Once built, the list is wrapped read-only.
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<int> GachaBonusItem
    {
        get
        {
            if (gachaBnusItem == null)
            {
                if (Get("GachaBonusItem") != null)
                {
                    gachaBnusItem = Get("GachaBonusItem").list.ToArray().Select(i => (int)i.n).ToList();
                    return gachaBnusItem.AsReadOnly();
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return gachaBnusItem.AsReadOnly();
            }
        }
    }

    public int GachaBonusSet {
        get {
            JSONObject o = Get("GachaBonusSet");
            return (int)o.n;
        }
    }

    public int DPVPRecordGold {
        get {
            JSONObject o = Get("DPVPRecordGold");
            return (int)o.n;
        }
    }
    
    /// <summary>
    /// Reads the GuildID01 key; GuildLevelEndID below reads GuildID02.
    /// </summary>
    public int GuildLevelStartID {
        get {
            JSONObject o = Get("GuildID01");
            return (int)o.n;
        }
    }
    
    public int GuildLevelEndID {
        get {
            JSONObject o = Get("GuildID02");
            return (int)o.n;
        }
    }

    /// <summary>
    /// Keeps no instance of its own; it returns whatever settings object CommonData.Instance holds
    /// at the time.
    /// </summary>
    public static GameSettings Instance
    {
        get {
            return CommonData.Instance.GameSettings;
        }
    }
    
    /// <summary>
    /// Derived from AsyncLoadCount: any nonzero count, negative included, reads as true.
    /// </summary>
    public static bool AsyncLoad
    {
        get {
            return AsyncLoadCount != 0;
        }
    }
    /// <summary>
    /// These switches are plain static fields with fixed starting values. A change made anywhere is
    /// seen through every instance, and none of them comes from the parsed table.
    /// </summary>
    public static bool UnLoad = true;
    public static bool ShowSFX = true;
    public static bool UseRagdoll = true;
    public static bool PreCreate = true;
    public static bool CombineMeshToSkinned = true;
    public static bool CardPose = false;
    public static int AsyncLoadCount = 0;
    public static int AsyncLoadNum = 15;
    /// <summary>
    /// Static int with no initializer, so it starts at 0.
    /// </summary>
    public static int AsyncType;
    
    public static bool LoadingStateModel = false;
    public static bool UseFastJson = true;
    public static bool CombineSubMesh = false;
    protected static bool _FastLoadTable = true;
    /// <summary>
    /// Every assignment calls CommonData.Instance.ResetCacheTables, even when the value does not
    /// change, so CommonData.Instance must exist before it is set.
    /// </summary>
    public static bool FastLoadTable
    {
        get {
            return _FastLoadTable;
        }
        set {
            _FastLoadTable = value;
            CommonData.Instance.ResetCacheTables();
        }
    }
    
    public static bool LowMemoryMode = false;
    /// <summary>
    /// IsDemoMode, SkipParseBsc and NewSkillTable have no initializer and start as false.
    /// </summary>
    public static bool IsDemoMode;
    public static bool DisableLightMap = false;
    public static bool SkipParseBsc;
    public static bool NewSkillTable;
}
