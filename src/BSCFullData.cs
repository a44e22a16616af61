/*
 * Groups the per-type frame lists of one named action. TakeName returns SP1 of the first frame of
 * the first Take-type entry, so it needs at least one such entry with a frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BscData 
{
	public BscDataType mDataType;
	public List<BscFrameData> mFrameDataList = new List<BscFrameData>();
	public List<AnimationEvent> animationEventList = new List<AnimationEvent>();
}

public class BscFullData
{
	public string STakeName
	{
		get { return mActionName; }
	}

	public string TakeName { get
		{
			// Get Take data animation id.
			string TakeName = mDataList.Where (o => o.mDataType == BscDataType.Take).ToList().FirstOrDefault().mFrameDataList [0].SP1;
			
			return TakeName;
		}
	}

	// Boy action data.
	public string mActionName;
	public List<BscData> mDataList = new List<BscData>();
}
