/*
 * Builds a lookup from motion ID and pose ID to a pose name. The header row is marked by 0 in the
 * first column and lists pose IDs across the columns. Each later row fills one motion's names and
 * skips empty cells.
 */
using System.Linq;
using System.Collections.Generic;
using GLib;

public class CPoseTable : GUtTable
{
    private List<int> poseIds = new List<int>();
    private Dictionary<int, Dictionary<int, string>> poseMap = new Dictionary<int, Dictionary<int, string>>();
    public CPoseTable(string fileName) : base(fileName)
    {
        OnEntryUpdate = (rows) =>
        {
            int motionId = int.Parse(rows[0]);
            if (motionId == 0)
            {
                poseIds = rows.Skip( 1 ).Select( column => int.Parse( column ) ).ToList();
            }
            else
            {
                // Cells map to poseIds by position: header 0,10,20 and row 5,Idle, give
                // poseMap[5][10] = Idle and nothing for pose 20. Each row needs a column for every
                // pose ID, or rows[++index] throws.
                int index = 0;
                poseMap[ motionId ] = new Dictionary<int, string>();
                foreach ( var poseId in poseIds )
                {
                    if (string.IsNullOrEmpty(rows[++index]))
                    {
                        continue;
                    }
                    poseMap[ motionId ][ poseId ] = rows[index];
                }
            }

            return true;
        };
    }

    public string GetPoseName( int poseId, int motionId )
    {
        return (poseMap.ContainsKey(motionId) && poseMap[motionId].ContainsKey(poseId)) 
            ? poseMap[motionId][poseId] : string.Empty;
    }

    public List<string> GetPoseList( int motionId )
    {
        return poseMap.ContainsKey( motionId ) ? poseMap[ motionId ].Values.ToList() : null;
    }
}
