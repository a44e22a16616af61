/*
 * Parses step rows into PlayerTrainingData records and stores them in a dictionary under the
 * string key that the base table passes to _MakeEntry. Serialize reads columns by position with a
 * running index, so each field's place in the row is fixed by its order in the method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerTrainingData : GUtEntry {
    public string m_Step;
    public string m_NextStep;
    string[] m_EnableBtns;
    public string[] EnableBtns { get { return m_EnableBtns; } }//按钮
    /// <summary>
    /// Returns the first element of the semicolon-split list. Split returns at least one element,
    /// so this works once Serialize has run; before that the array is null.
    /// </summary>
    public string ActiveventBtn { get { return m_EnableBtns[0]; } }//被点击的按钮

    public TrainingAVGManager.AVGType m_AVGType;
    public int m_AVGTipID;

    public string[] m_MarkBtns;
    public TrainingMarkManager.MarkTpye m_MarkType;
    public string m_BackStep;
    public string group;
    public Vector2 m_vMarkShift;
    public int m_MarkLabel;

	public string m_Icon;
	public int m_specialEvent;
    public bool m_modifyItemsName;
    /// <summary>
    /// The default true is overwritten by Serialize from its column on every row.
    /// </summary>
    public bool m_bBlurBackground = true;

    //战前对话支持
    public string m_iLeftModelName;
    public string m_iLeftMotionName;
    public string m_iRightModelName;
    public string m_iRightMotionName;
    public int m_iLeftTID;
    public int m_iRightTID;
    public string m_sLeftSfxName;
    public string m_sRightSfxName;
    public string m_sLeftModelSound;
    public string m_sRightModelSound;
    public string m_sLeftMotionFace;
    public string m_sRightMotionFace;

    //任务Step引导
    public int m_QuestID;
    public string m_PushStep;

    public override void Serialize(string[] row) {
        int sn = -1;
        m_Step        = row[ ++sn ];
        m_NextStep    = row[ ++sn ];
        // Buttons are separated by ';', so "a;b" gives two entries and an empty cell gives one
        // empty string.
        m_EnableBtns  = row[ ++sn ].Split(';');
        m_AVGType     = (TrainingAVGManager.AVGType)Convert.ToInt32( row[ ++sn ] );
        m_AVGTipID    = Convert.ToInt32( row[ ++sn ] );

        // Only one mark button is read, and it is stored as a one-element array.
        m_MarkBtns    = new string[1];
        m_MarkBtns[0] = row[ ++sn ];
        m_MarkType    = (TrainingMarkManager.MarkTpye)Convert.ToInt32( row[ ++sn ] );
        m_BackStep    = row[ ++sn ];
        // Group and the two mark shift values are read only when present, but sn advances past
        // each of them either way. The columns after them are read without a length check, so the
        // row must still contain them.
        if( ++sn < row.Length )
            group         = row[sn];
        
        if( ++sn < row.Length )
            m_vMarkShift.x      = _ToFloat( row, sn);
        if( ++sn < row.Length )
            m_vMarkShift.y      = _ToFloat( row, sn);

        m_MarkLabel   = Convert.ToInt32( row[ ++sn ] );

        m_Icon = row[++sn];

        m_specialEvent = Convert.ToInt32(row[++sn]);
        // A 0 in this column sets m_modifyItemsName true and any other number sets it false, while
        // the blur flag below is true only for 1.
        m_modifyItemsName = Convert.ToInt32(row[++sn]) == 0 ? true : false;
        m_bBlurBackground = Convert.ToInt32(row[++sn]) == 1 ? true : false;

        m_iLeftModelName = row[++sn];
        m_iLeftMotionName = row[++sn];
        m_iRightModelName = row[++sn];
        m_iRightMotionName = row[++sn];
        m_iLeftTID = Convert.ToInt32(row[++sn]);
        m_iRightTID = Convert.ToInt32(row[++sn]);
        m_sLeftSfxName = row[++sn];
        m_sRightSfxName = row[++sn];
        m_sLeftModelSound = row[++sn];
        m_sRightModelSound = row[++sn];
        m_sLeftMotionFace = row[++sn];
        m_sRightMotionFace = row[++sn];

        m_QuestID = Convert.ToInt32(row[++sn]);
        m_PushStep = row[++sn];
    }

}

public class PlayerTrainingDataTable : GUtTable {

    Dictionary<string, PlayerTrainingData> m_Data = new Dictionary<string, PlayerTrainingData>();

    public PlayerTrainingDataTable(string fn) : base(fn){}

    protected override GUtEntry _MakeEntry(string key) {
        PlayerTrainingData entry = new PlayerTrainingData();
        // Indexer assignment means a repeated key replaces the earlier entry instead of throwing.
        m_Data[key] = entry;
        return entry;
    }

    public Dictionary<string,PlayerTrainingData> Data { get { return m_Data; } }
}
