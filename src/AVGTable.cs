/*
 * Parses dialogue rows into AVGMsgInfo records. Each record covers camera work, highlighted and
 * hidden characters, the speaker, left and right models and motions, effects, voices, expressions
 * and background sound. AVGTable hands back the existing AVGEntry when a key repeats, and each row
 * serialized into that entry appends one record, so a key gathers its rows as an ordered list.
 * Data exposes the live dictionary, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;
using GLib;

public class AVGEntry : GUtEntry
{
    public class AVGMsgInfo
    {
        public int m_iAVGID;//AVG的ID
        public int m_iCameraWork;//镜头，0不移动任何镜头，1移动到2号摄像机
        public int m_iLookTarget;//需要凸显角色
        public int m_iDelTarget;//需要隐藏角色
        public int m_iTalkCharacter;//说话的人
        public int m_iHeroPosition;//角色位置
        public float m_fHeroFace;//Hero朝向
        public int m_iAVGMsgID;//AVG对话ID
        public int m_iBoardSide;//对话框显示在哪一边
        public string m_iHUDState;//当前显示
        public string m_iNextHUDState;//下一个显示
        public bool m_bBlurBackground;//是否进行模糊处理
        public string m_iLeftModelName;//左边模型名
        public string m_iLeftMotionName;//左边动作名
        public string m_iRightModelName;//右边模型名
        public string m_iRightMotionName;//右边动作名
        public int m_iLeftTID;//左边模型tid
        public int m_iRightTID;//右边模型tid
        public string m_sLeftSfxName; //左边特效名
        public string m_sRightSfxName; //右边特效名
        public string m_sLeftModelSound; //左边语音
        public string m_sRightModelSound; //右边语音
        public string m_sBackgroundSound; //背景音效
        public string m_sLeftMotionFace;//左边表情
        public string m_sRightMotionFace;//右边表情
    }

    /// <summary>
    /// Holds one record per serialized row, in the order the rows are serialized.
    /// </summary>
    public List<AVGMsgInfo> m_liAVGMsgs = new List<AVGMsgInfo>();

    /// <summary>
    /// Reads 25 columns in fixed order, ending with the right-side expression in column 24. String
    /// cells are indexed directly, so a row with fewer columns throws IndexOutOfRangeException.
    /// </summary>
    public override void Serialize(string[] sRow)
    {
        int index = -1;
        AVGMsgInfo avgInfo = new AVGMsgInfo();
        avgInfo.m_iAVGID = _ToInt32(sRow, ++index, 0);                  //avgID
        avgInfo.m_iCameraWork = _ToInt32(sRow, ++index, 0);             //镜头
        avgInfo.m_iLookTarget = _ToInt32(sRow,++index,0);				//需要凸显角色
        avgInfo.m_iDelTarget  = _ToInt32(sRow,++index,0);				//需要隐藏角色
        avgInfo.m_iTalkCharacter = _ToInt32(sRow, ++index, 0);          //说话的人
        avgInfo.m_iHeroPosition = _ToInt32(sRow, ++index, 0);           //角色位置
        avgInfo.m_fHeroFace = _ToFloat(sRow, ++index, 0.0f);            //角色朝向
        avgInfo.m_iAVGMsgID = _ToInt32(sRow, ++index, 0);               //对话ID
        avgInfo.m_iBoardSide = _ToInt32(sRow, ++index, 0);              //对话框显示在哪一边
        // HUD state cells are kept as raw strings, including empty ones.
        avgInfo.m_iHUDState = sRow[++index];                            //当前显示
        avgInfo.m_iNextHUDState = sRow[++index];						//下一个显示
        // Only a cell equal to 1 turns blur on; 0, 2 or any other number leaves it off.
        avgInfo.m_bBlurBackground = _ToInt32(sRow, ++index, 0) == 1;    //是否进行模糊处理
        avgInfo.m_iLeftModelName = sRow[++index];                       //左边模型名
        avgInfo.m_iLeftMotionName = sRow[++index];                      //左边动作名
        avgInfo.m_iRightModelName = sRow[++index];                      //右边模型名
        avgInfo.m_iRightMotionName = sRow[++index];                     //右边动作名
        avgInfo.m_iLeftTID = _ToInt32(sRow, ++index, 0);
        avgInfo.m_iRightTID = _ToInt32(sRow, ++index, 0);
        avgInfo.m_sLeftSfxName = sRow[++index];
        avgInfo.m_sRightSfxName = sRow[++index];
        avgInfo.m_sLeftModelSound = sRow[++index];                     //左边语音
        avgInfo.m_sRightModelSound = sRow[++index];                    //右边语音
        avgInfo.m_sBackgroundSound = sRow[++index];                    //背景音效
        avgInfo.m_sLeftMotionFace = sRow[++index];                     //左边表情
        avgInfo.m_sRightMotionFace = sRow[++index];                    //右边表情
        m_liAVGMsgs.Add(avgInfo);
    }
}

public class AVGTable : GUtTable
{
    private Dictionary<int, AVGEntry> m_mapEntry = new Dictionary<int, AVGEntry>();

    public AVGTable(string fn)
        : base(fn)
    {
    }

    /// <summary>
    /// A key seen before returns its stored entry; a new key gets a fresh entry added before it is
    /// returned.
    /// </summary>
    protected override GUtEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
        {
            return m_mapEntry[iKey];
        }
        AVGEntry avg = new AVGEntry();
        m_mapEntry.Add(iKey, avg);
        return avg;
    }

    public Dictionary<int, AVGEntry> Data
    {
        get { return m_mapEntry; }
    }
}
