/*
 * Reads monster art rows into MonsterArt objects keyed by a string. MonsterArtTable's _MakeEntry
 * registers a new MonsterArt for each unseen key and returns it, and Serialize reads five columns
 * into that object.
 */
using System.Collections.Generic;

namespace Game
{
    public sealed class MonsterArt : GUtEntry
    {
        public string m_ModelName = string.Empty;
        public string m_TextureName = string.Empty;
        public float m_DeadTime = 2.0f;
        public float m_BaseMoveSpeed = 0.3f;
        public float m_EmoMoveSpeed = 0.15f;

        public MonsterArt()
        {
        }

        public override void Serialize(string[] row)
        {
            int col = -1;

            m_ModelName = row[++col];
            m_TextureName = row[++col];
            // The value passed here is 1.0f, unlike the 2.0f initializer. Serialize assigns every
            // field, so the initializers only matter for an object that is never serialized.
            m_DeadTime = _ToFloat(row, ++col, 1.0f);
            m_BaseMoveSpeed = _ToFloat(row, ++col, 0.3f);
            m_EmoMoveSpeed = _ToFloat(row, ++col, 0.15f);
        }

    }

    public class MonsterArtTable : GUtTable
    {

        public Dictionary<string, MonsterArt> m_MonsterArts = new Dictionary<string, MonsterArt>();

        public MonsterArtTable(string fileName) : base(fileName)
        {
        }

        protected override GUtEntry _MakeEntry(string sKey)
        {
            // A repeated key returns null and leaves the first MonsterArt in place.
            if (m_MonsterArts.ContainsKey(sKey))
                return null;

            MonsterArt art = new MonsterArt();
            m_MonsterArts.Add(sKey, art);

            return art;
        }

        public Dictionary<string, MonsterArt> Data
        {
            get { return m_MonsterArts; }
        }
    }
}
