/*
 * Uses the same header-then-rows grid as the pose table but with integer cells, giving a shield
 * damage value per motion ID and pose ID. GetShiedlDamage returns 0 when either ID is absent.
 */
using System.Linq;
using System.Collections.Generic;
using GLib;

public class CShieldTable : GUtTable
{
    private List<int> poseIds = new List<int>();
    private Dictionary<int, Dictionary<int, int>> shieldMap = new Dictionary<int, Dictionary<int, int>>();
    public CShieldTable(string fileName)
        : base(fileName)
    {
        OnEntryUpdate = (rows) =>
        {
            int motionId = int.Parse( rows[0] );
            // A row starting with 0 redefines the pose ID columns for every motion row read after
            // it. Re-reading a motion ID replaces its whole map.
            if ( motionId == 0 )
            {
                poseIds = rows.Skip( 1 ).Select( column => int.Parse( column ) ).ToList();
            }
            else
            {
                int index = 0;
                shieldMap[ motionId ] = new Dictionary<int, int>();
                foreach ( var poseId in poseIds )
                {
                    if ( string.IsNullOrEmpty( rows[ ++index ] ) )
                    {
                        continue;
                    }
                    shieldMap[ motionId ][ poseId ] = int.Parse( rows[ index ] );
                }
            }

            return true;
        };
    }

    public int GetShiedlDamage( int poseId, int motionId )
    {
        return (shieldMap.ContainsKey( motionId ) && shieldMap[ motionId ].ContainsKey( poseId )) 
            ? shieldMap[ motionId ][ poseId ] : 0;
    }

    /// <summary>
    /// A motion ID with no row gets null, not an empty list.
    /// </summary>
    public List<int> GethiedlDamageList( int motionId )
    {
        return shieldMap.ContainsKey( motionId ) ? shieldMap[ motionId ].Values.ToList() : null;
    }
}
