/*
 * Reads scene special rows into SceneSpecial objects keyed by a string. SceneSpecialTable's
 * _MakeEntry creates and registers a new SceneSpecial for each unseen key and returns it.
 * Serialize fills all ten fields of that object from the row, in declaration order.
 */
using System.Collections.Generic;

namespace Game
{

    public sealed class SceneSpecial : GUtEntry
    {
        public string m_ModelName = string.Empty;

        public int m_iHPBar;

        public int m_iHitSFX;

        public int m_iHitSound;

        public float m_fOffsetY;

        public float m_fColliderX;

        public float m_fColliderY;

        public float m_fColliderZ;

        public string m_sDestroySound = string.Empty;

        public int m_iDestroy;

        public SceneSpecial()
        {
        }

        public override void Serialize(string[] row)
        {

            // Columns 0 and 8 are indexed directly, so a row shorter than nine columns throws. The
            // three collider values are read with 1.0f, and the integer columns with 1, except
            // m_iDestroy, which uses 0.
            int col = -1;

            m_ModelName = row[++col];
            m_iHPBar = _ToInt32(row, ++col, 1);
            m_iHitSFX = _ToInt32(row, ++col, 1);
            m_iHitSound = _ToInt32(row, ++col, 1);
            m_fOffsetY = _ToFloat(row, ++col, 0.0f);
            m_fColliderX = _ToFloat(row, ++col, 1.0f);
            m_fColliderY = _ToFloat(row, ++col, 1.0f);
            m_fColliderZ = _ToFloat(row, ++col, 1.0f);
            m_sDestroySound = row[++col];
            m_iDestroy = _ToInt32(row, ++col, 0);
        }


    }

    public class SceneSpecialTable : GUtTable
    {

        public Dictionary<string, SceneSpecial> m_SceneSpecials = new Dictionary<string, SceneSpecial>();

        public SceneSpecialTable(string fileName) : base(fileName) { }

        protected override GUtEntry _MakeEntry(string sKey)
        {
            // A repeated key returns null, keeping the first SceneSpecial.
            if (m_SceneSpecials.ContainsKey(sKey))
                return null;

            SceneSpecial art = new SceneSpecial();
            m_SceneSpecials.Add(sKey, art);

            return art;
        }

        public Dictionary<string, SceneSpecial> Data
        {
            get { return m_SceneSpecials; }
        }
    }

}
