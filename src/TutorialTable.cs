/*
 * Parses tutorial step rows into TutorialInfo records and groups each key's rows into one
 * TutorialEntry. The records resemble the dialogue rows but add arrow, clickable texture, mark
 * offset and next-state columns. In normal loading, _MakeEntry returns the stored entry for a
 * repeated key, so each row appends a record. When GameSettings.FastLoadTable is set, _MakeEntry
 * only hands the key to fastParseRowKey along with the container and m_DataEnd. The container then
 * builds entries through _makeEntryOne, which cuts the key's text span out of the table asset and
 * serializes each line.
 */
using UnityEngine;
using System.Collections.Generic;
using GLib;

public class TutorialEntry : GUtEntry
{
    public class TutorialInfo
    {
        public int m_iTutorialID;//引导的ID
        public int m_iCameraWork;//镜头，0不移动任何镜头，1移动到2号摄像机
        public int m_iLookTarget;//需要凸显角色
        public int m_iDelTarget;//需要隐藏角色
        public int m_iTalkCharacter;//说话的人
        public int m_iHeroPosition;//角色位置
        public float m_fHeroFace;//Hero朝向
        public int m_iAVGMsgID;//AVG对话ID
        public int m_iBoardSide;//对话框显示在哪一边
        public int m_iArrowTargetID;//是否显示指引箭头
        public int m_iArrowSide;//指引箭头指向哪里 0左边，1右边，2上面，3下面
        public string m_iHUDState;//当前显示
        public string m_iNextHUDState;//下一个显示
        public string m_sTexture;//UI需要点击区域
        public Vector2 m_vMarkShift;//UI引导标记坐标偏移
        public int m_MarkLabel;//UI引导标记文本索引
        public bool m_bBlurBackground;//是否进行模糊处理
        public string m_iLeftModelName;//左边模型名
        public string m_iLeftMotionName;//左边动作名
        public string m_iRightModelName;//右边模型名
        public string m_iRightMotionName;//右边动作名
        public int m_iNextState;  //第一关特有，其他关卡使用填0
        public int m_iNextStateID; //第一关特有，其他关卡使用填0
        public int m_iLeftTID;
        public int m_iRightTID;
        public string m_sLeftSfxName; //左边特效名
        public string m_sRightSfxName; //右边特效名
        public string m_sLeftModelSound; //左边语音
        public string m_sRightModelSound; //右边语音
        public string m_sBackgroundSound; //背景音效
        public string m_sLeftMotionFace;//左边表情
        public string m_sRightMotionFace;//右边表情
    }

    public List<TutorialInfo> m_liTutorialInfos = new List<TutorialInfo>();

    /// <summary>
    /// Reads 33 columns in fixed order. Arrow target, arrow side, both mark offsets and the mark
    /// label in columns 9, 10, 14, 15 and 16 become 0 when the cell is empty; the other numeric
    /// cells go straight to _ToInt32 or _ToFloat.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int index = -1;
        TutorialInfo avgInfo = new TutorialInfo();
        avgInfo.m_iTutorialID = _ToInt32(sRow, ++index, 0);                  //tutorialID
        avgInfo.m_iCameraWork = _ToInt32(sRow, ++index, 0);             //镜头
        avgInfo.m_iLookTarget = _ToInt32(sRow, ++index, 0);				//需要凸显角色
        avgInfo.m_iDelTarget = _ToInt32(sRow, ++index, 0);				//需要隐藏角色
        avgInfo.m_iTalkCharacter = _ToInt32(sRow, ++index, 0);          //说话的人
        avgInfo.m_iHeroPosition = _ToInt32(sRow, ++index, 0);           //角色位置
        avgInfo.m_fHeroFace = _ToFloat(sRow, ++index, 0.0f);            //角色朝向
        avgInfo.m_iAVGMsgID = _ToInt32(sRow, ++index, 0);               //对话ID
        avgInfo.m_iBoardSide = _ToInt32(sRow, ++index, 0);              //对话框显示在哪一边
        ++index;
        avgInfo.m_iArrowTargetID = sRow[index] == string.Empty ? 0 : _ToInt32(sRow, index, 0);   //是否显示指引箭头
        ++index;
        avgInfo.m_iArrowSide = sRow[index] == string.Empty ? 0 : _ToInt32(sRow, index, 0);        //指引箭头指向哪里 0左边，1右边，2上面，3下面
        avgInfo.m_iHUDState = sRow[++index];                            //当前显示
		avgInfo.m_iNextHUDState = sRow[++index];						//下一个显示
        avgInfo.m_sTexture = sRow[++index];                             //UI需要点击区域
        ++index;
        // Each offset component is written straight into the struct, which works because
        // m_vMarkShift is a field, not a property.
        avgInfo.m_vMarkShift.x = sRow[index] == string.Empty ? 0.0f : _ToFloat(sRow, index, 0.0f);  //UI引导标记坐标偏移
        ++index;
        avgInfo.m_vMarkShift.y = sRow[index] == string.Empty ? 0.0f : _ToFloat(sRow, index, 0.0f);  //UI引导标记坐标偏移
        ++index;
        avgInfo.m_MarkLabel = sRow[index] == string.Empty ? 0 : _ToInt32(sRow, index, 0);         //UI引导标记文本索引
        // Only a value of exactly 1 turns blur on.
        avgInfo.m_bBlurBackground = _ToInt32(sRow, ++index, 0) == 1;                              //是否进行模糊处理
        avgInfo.m_iLeftModelName = sRow[++index];                       //左边模型名
        avgInfo.m_iLeftMotionName = sRow[++index];                      //左边动作名
        avgInfo.m_iRightModelName = sRow[++index];                      //右边模型名
        avgInfo.m_iRightMotionName = sRow[++index];                     //右边动作名
        avgInfo.m_iNextState = _ToInt32(sRow, ++index, 0);
        avgInfo.m_iNextStateID = _ToInt32(sRow, ++index, 0);
        avgInfo.m_iLeftTID = _ToInt32(sRow, ++index, 0);
        avgInfo.m_iRightTID = _ToInt32(sRow, ++index, 0);
        avgInfo.m_sLeftSfxName = sRow[++index];                         //左边特效名
        avgInfo.m_sRightSfxName = sRow[++index];                        //右边特效名
        avgInfo.m_sLeftModelSound = sRow[++index];                      //左边语音
        avgInfo.m_sRightModelSound = sRow[++index];                     //右边语音
        avgInfo.m_sBackgroundSound = sRow[++index];                     //背景音效
        avgInfo.m_sLeftMotionFace = sRow[++index];                      //左边表情
        avgInfo.m_sRightMotionFace = sRow[++index];                     //右边表情
        m_liTutorialInfos.Add(avgInfo);
    }
}

public class TutorialTable : GUtTable
{
    private TableContainer<int, TutorialEntry> m_mapEntry = new TableContainer<int, TutorialEntry>();
    /// <summary>
    /// Per-key arrays passed to fastParseRowKey and read by _makeEntryOne, where index 2 serves as
    /// the end offset of the key's text span.
    /// </summary>
    private Dictionary<int, int[]> m_DataEnd = new Dictionary<int, int[]>();

    public TutorialTable(string fn)
        : base(fn)
    {
        // The setting is read only here, when the table is built.
        if (GameSettings.FastLoadTable) 
        {
            _fastLoad = true;
            m_mapEntry.MakeEntryFun = _makeEntryOne;
        }
    }


    /// <summary>
    /// Slices the asset text from offset lineno[1] up to offset [2] of the key's m_DataEnd array,
    /// or of lineno itself when the key has none. For example, lineno[1] of 100 with
    /// m_DataEnd[key][2] of 260 reads 160 characters starting at 100.
    /// </summary>
    TutorialEntry _makeEntryOne(int key, int[] lineno)
    {
        string txt = CommonData.Instance.tabelAsset(FileName);

        int[] fakeend = lineno;
        // A missing key throws KeyNotFoundException, and the empty catch swallows it, so fakeend
        // stays lineno and only lineno's own span is read.
        try
        {
            fakeend = m_DataEnd[key];
        }
        catch
        {

        }

        string allrow = txt.Substring(lineno[1], fakeend[2] - lineno[1]);
        
        System.IO.StringReader re = new System.IO.StringReader(allrow);

        TutorialEntry entry = new TutorialEntry();
        string line = string.Empty;
        while ((line = re.ReadLine()) != null)
        {        
            string[] sRow = GLib.Utility.StringSplit(line, ',');
            // Every line in the span must start with the requested key; each line appends one
            // TutorialInfo to the same entry.
            Assert.Test(int.Parse(sRow[0]) == key, string.Empty);
            entry.Serialize(sRow);
        }

        re.Close();

        return entry;

    }



    protected override GUtEntry _MakeEntry(int iKey)
    {
        // Fast mode returns null in every case, whether or not the key is already in the
        // container.
        if (_fastLoad)
        {
			this.fastParseRowKey<TutorialEntry>(iKey, m_mapEntry, m_DataEnd);
            return null;
        }

        if (m_mapEntry.ContainsKey(iKey))
        {
            return m_mapEntry[iKey];
        }
		TutorialEntry avg = new TutorialEntry();
        m_mapEntry.Add(iKey, avg);
        return avg;
    }

    /// <summary>
    /// Returns the container itself, not a copy.
    /// </summary>
    public TableContainer<int, TutorialEntry> Data
    {
        get { return m_mapEntry; }
    }
}
