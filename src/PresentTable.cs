/*
 * Loads present rows into PresentEntry records keyed by integer, each holding an ID, a present
 * type and three reward IDs read by position.
 */
using System.Collections.Generic;

//赠品Table
public class PresentEntry : GUtEntry {
    public int m_ID;

    public int m_PresentType;

    public int m_RewardID_1;

    public int m_RewardID_2;

    public int m_RewardID_3;

    public override void Serialize(string[] sRow) {
        int bn = -1;
        m_ID = _ToInt32(sRow, ++bn);
        m_PresentType = _ToInt32(sRow, ++bn);
        m_RewardID_1 = _ToInt32(sRow, ++bn);
        m_RewardID_2 = _ToInt32(sRow, ++bn);
        m_RewardID_3 = _ToInt32(sRow, ++bn);
    }
}

public class PresentTable : GUtTable {

    public Dictionary<int, PresentEntry> m_mapEntry = new Dictionary<int, PresentEntry>();

    public PresentTable( string fn ) : base( fn ){}

    protected override GUtEntry _MakeEntry( int iKey ) {
        // A repeated key returns null instead of replacing the stored entry, so the first row with
        // that key stays in the map.
        if( m_mapEntry.ContainsKey( iKey ) )
            return null;

        PresentEntry entry = new PresentEntry();
        m_mapEntry.Add( iKey, entry );
        return entry;
    }

    public Dictionary<int, PresentEntry> Data { get { return m_mapEntry; } }
}
